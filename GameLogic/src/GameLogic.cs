/*
 * Bootstraps the game when its object wakes: a dark cover and loading screen are shown, quality,
 * frame rate, resolution and rotation are set, and the object is kept across scene loads. Start
 * then compares the bundled Version resource with Version.txt in the persistent data folder,
 * clearing that folder when the main versions differ. It builds a resource collection from the
 * cached res.timesnap file and picks the source for the Utility assembly. It then starts the
 * loaded plugin with a shared JsonData of paths and versions. All later log messages are written
 * to day-of-week files under that folder.
 */
using UnityEngine;
using System;
using System.IO;
using Plugin;
using LitJson;

public class GameLogic:MonoBehaviour
{

    /// <summary>
    /// Set in Start before the log callback is registered, so LogInfo always has a folder to write
    /// into.
    /// </summary>
    private string m_PersistentDataPath;
    private bool m_IsUseDll;
    /// <summary>
    /// Filled in Start with paths and version data and passed by ref to the plugin.
    /// </summary>
    private JsonData m_JsonData=new JsonData();

    private GameObject m_Dark;

    [SerializeField]
    ExternCodeEntry m_CodeEntry;

    public ExternCodeEntry CodeEntry
    {
        get;
        set;
    }

    void checkResolution() 
    {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        // Fits the screen inside 750x1334; for 1080x1920 the scale is min(0.6944, 0.6948) =
        // 0.6944.
        float scale = Mathf.Min(750.0f / screenWidth, 1334.0f / screenHeight);

        // Only shrinks, never enlarges; in the example the width becomes 750 and the height
        // 1333.3, rounded to 1333.
        if (scale < 1)
        {
            screenWidth = Mathf.RoundToInt(screenWidth * scale);
            // Odd sizes are bumped up by one, so the example height ends as 1334.
            screenWidth = ((screenWidth % 2) != 0) ? screenWidth + 1 : screenWidth;
            screenHeight = Mathf.RoundToInt(screenHeight * scale);
            screenHeight = ((screenHeight % 2) != 0) ? screenHeight + 1 : screenHeight;
            Screen.SetResolution(screenWidth, screenHeight, true);
        }
    }

    void checkRotation()
    {
        // Auto rotation is kept, but only the two portrait orientations are allowed.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
    }

    void ShowDark()
    {
        m_Dark = GameObject.Instantiate(Resources.Load<GameObject>("Loading/DarkCover"));
    }

    void Awake()
    {
        ShowDark();

        LoadingUI.Show();

        // Keeps this object alive across scene loads, so the log callback and plugin live on.
        DontDestroyOnLoad(gameObject);

        QualitySettings.SetQualityLevel(0);

        Application.targetFrameRate = 60;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.runInBackground = true;

        checkResolution();

        checkRotation();

        m_IsUseDll = true;

        Debug.Log("GAME_LOAD_DLL");

        Debug.Log("****GameLogic.Awake: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"));
    }

    void savePersistentDataPath()
    {
        m_PersistentDataPath = Application.persistentDataPath;
        m_PersistentDataPath=m_PersistentDataPath.Replace("\\", "/");
        if (Directory.Exists(m_PersistentDataPath) == false)
        {
            Directory.CreateDirectory(m_PersistentDataPath);
        }
        Debug.Log(m_PersistentDataPath);
    }

    void Start()
    {
        savePersistentDataPath();

        // Messages logged before this line, such as those from Awake, are not written to the debug
        // files.
        Application.logMessageReceived+=LogCallBack;

        m_JsonData["persistentDataPath"] = m_PersistentDataPath;
        m_JsonData["isUseDll"] = m_IsUseDll;

        // The bundled Version text must exist and hold MainVersion and AssetVersion, or the lines
        // below throw.
        var asset = Resources.Load<TextAsset>("Version");
        var txt = asset.text;
        Resources.UnloadAsset(asset);

        var resVersionJson = JsonMapper.ToObject(txt);
        m_JsonData["resVersion"] = resVersionJson;
        int resMainVersion = resVersionJson["MainVersion"].ToInt32();
        int resAssetVersion = resVersionJson["AssetVersion"].ToInt32();


        string cachedMainVersionPath = Path.Combine(m_PersistentDataPath, "Version.txt");
        JsonData cachedMainVersionJson;
        bool needWrite = true;
        // A missing or empty Version.txt is treated as a first run: the bundled version is used
        // and written out.
        if (File.Exists(cachedMainVersionPath))
        {
            var cachedTxt = File.ReadAllText(cachedMainVersionPath);
            if (string.IsNullOrEmpty(cachedTxt) == false)
            {
                cachedMainVersionJson = JsonMapper.ToObject(cachedTxt);
                // A different main version wipes every file and folder in the persistent folder,
                // including Version.txt, res.timesnap and the debug logs. The bundled version is
                // then written back.
                if (resMainVersion != cachedMainVersionJson["MainVersion"].ToInt32())
                {
                    //delete old
                    cachedMainVersionJson = resVersionJson;
                    DirectoryInfo dir = new DirectoryInfo(m_PersistentDataPath);
                    var dirInfos = dir.GetDirectories();
                    if (dirInfos != null)
                    {
                        foreach (var dirInfo in dirInfos)
                        {
                            dirInfo.Delete(true);
                        }
                    }

                    var fileInfos = dir.GetFiles();
                    if (fileInfos != null)
                    {
                        foreach (var fileInfo in fileInfos)
                        {
                            fileInfo.Delete();
                        }
                    }
                }
                else 
                {
                    // Same main version: the cached file is kept as is, so its AssetVersion can be
                    // ahead of the bundled one.
                    needWrite = false;
                }
            
            }
            else 
            {
                cachedMainVersionJson = resVersionJson;
            }
        }
        else
        {
            cachedMainVersionJson = resVersionJson;
        }


        if (needWrite)
        {
            File.WriteAllText(cachedMainVersionPath, txt);
        }
          
        m_JsonData["cachedVersion"] = cachedMainVersionJson;

        int cachedMainVersion = cachedMainVersionJson["MainVersion"].ToInt32();
        int cachedAssetVersion = cachedMainVersionJson["AssetVersion"].ToInt32();

        // After a wipe there is no res.timesnap, so the collection is built from an empty
        // controller.
        var resCollection = this.readCachedCollection();

        bool isCheckOver = true;

        ResFileTimesnap fileTimeSnap;
        //first check hotpatch
        if (resMainVersion <= cachedMainVersion && resAssetVersion < cachedAssetVersion
            && resCollection.TryGetValue(Plugin.LoadingUI.PREFAB_PATH, resAssetVersion, out fileTimeSnap))
        {
            isCheckOver = false;
        }

        //loadui
        LoadingUI.LoadUI(m_PersistentDataPath, isCheckOver);

        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Version, 0);

        Type type=null;
        if (m_IsUseDll)
        {


            // Same version test as above; the Res assembly type is chosen only when the collection
            // also has an entry for the Utility dll.
            if (resMainVersion <= cachedMainVersion && resAssetVersion < cachedAssetVersion)
            {
                ResFileTimesnap timeSnap;
                if (resCollection.TryGetValue(Plugin.AssemblyManager.UtilityDllPath, resAssetVersion, out timeSnap))
                {
                    type = Plugin.AssemblyManager.Get(m_PersistentDataPath, "Utility", "Utility.LoadingPlugin", 
                        Plugin.AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Res);
                }
                else
                {
                    type = Plugin.AssemblyManager.Get(m_PersistentDataPath, "Utility", "Utility.LoadingPlugin",                        
                        Plugin.AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Pc);
                }
            }
            else
            {
                type = Plugin.AssemblyManager.Get(m_PersistentDataPath, "Utility", "Utility.LoadingPlugin",                    
                    Plugin.AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Pc);
            }

        }
        else
        {
            type = Plugin.AssemblyManager.Get(m_PersistentDataPath, "Utility", "Utility.LoadingPlugin",
                Plugin.AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Tmp);
        }


        if (type != null)
        {
            // The loaded type is assumed to implement IGamePlugin.
            var gamePlugin = Activator.CreateInstance(type) as IGamePlugin;
            gamePlugin.Start(this.gameObject, ref m_JsonData,resCollection,null);
        }
        else
        {
            Debug.LogError("Load Utility Dll error!!!!, m_IsUseDll: " + m_IsUseDll);
        }

        if (m_Dark != null)
        {
            // Delayed by 0.2 seconds, so the cover stays up briefly after the plugin has started.
            GameObject.Destroy(m_Dark, 0.2f);
        }

        Debug.Log("****GameLogic.Start: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"));
    }

    ResVersionControlCollection readCachedCollection()
    {
        var resVersionControler = new ResVersionControler();
        var cachedResTimeSnapPath = Path.Combine(m_PersistentDataPath, "res.timesnap");
        if (File.Exists(cachedResTimeSnapPath))
        {
            // When the file is absent, makeCollection runs on a controller that has loaded
            // nothing.
            byte[] bytes = File.ReadAllBytes(cachedResTimeSnapPath);
            resVersionControler.loadFromBytes(bytes);
        }

        return resVersionControler.makeCollection();
    }

    void LogCallBack(string str, string stack, LogType logType)
    {
        if (stack != null) 
        {
            // The stack trace is appended on its own line when Unity supplies one.
            str = str + "\r\n" + stack;
        }
        LogInfo(str, logType);
    }

    void LogInfo(string str,LogType logType)
    {
        string debugPath = Path.Combine(m_PersistentDataPath, "debug");
        if (Directory.Exists(debugPath) == false)
        {
            Directory.CreateDirectory(debugPath);
        }
        // Other log types, such as Assert, match no case and are written straight into the debug
        // folder.
        switch (logType)
        {
            case LogType.Log:
                debugPath = Path.Combine(debugPath, "log");
                break;
            case LogType.Warning:
                debugPath = Path.Combine(debugPath, "warning");
                break;
            case LogType.Exception:
            case LogType.Error:
                debugPath = Path.Combine(debugPath, "error");
                break;
        }
        if (Directory.Exists(debugPath) == false)
        {
            Directory.CreateDirectory(debugPath);
        }
        // One file per weekday, so each type of log keeps at most seven files, reused week after
        // week.
        debugPath = Path.Combine(debugPath, DateTime.Now.DayOfWeek.ToString()+".txt");
        if (File.Exists(debugPath))
        {
            var lastTime = File.GetLastWriteTime(debugPath);
            // TimeSpan.Days counts whole days, so a file last written at least two days ago is
            // overwritten, for example last week's Monday file. A file written within that window
            // is appended to.
            if ((DateTime.Now - lastTime).Days > 1)
            {
                File.WriteAllText(debugPath, str + "\r\n");
            }          
            else
            {
                File.AppendAllText(debugPath, str + "\r\n");
            }
        }
        else
        {
            File.AppendAllText(debugPath, str + "\r\n");
        }
    }

}
