/*
 * Drives the startup path: the LoadingUI progress screen and its alerts, and GameLogic's boot,
 * which reads the cached Version.txt and res.timesnap, may swap in a patched loading UI bundle and
 * a Utility assembly from the cache, and writes log files. Each test instance points
 * Application.persistentDataPath at its own temporary folder and deletes it in Dispose. Helpers
 * read the screen through its Text and Button children by object name, and the Patched helpers
 * write the cache files that GameLogic and LoadingUI read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorsaVel;
using Host;
using Plugin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using PressType = Plugin.LoadingAlertUI.AlertWaiting.PressType;

public class StartupTests : PlayerTest, IDisposable
{
    readonly string m_Cache = Path.Combine(Path.GetTempPath(), "startup-" + Guid.NewGuid().ToString("N"));

    public StartupTests()
    {
        // Set in the constructor, before any test body runs, so every cache read and write below
        // lands in m_Cache.
        Application.persistentDataPath = m_Cache;
    }

    public void Dispose()
    {
        // Deletes recursively, and is skipped when a test never created the folder.
        if (Directory.Exists(m_Cache)) Directory.Delete(m_Cache, true);
    }

    static LoadingAlertUI CurrentUI { get { return Object.FindObjectOfType<LoadingAlertUI>(); } }

    static Dictionary<string, string> Shown(LoadingAlertUI ui)
    {
        // Maps each Text child, inactive ones included, from object name to text, and two children
        // with the same name would make ToDictionary throw.
        return ui.GetComponentsInChildren<Text>(true).ToDictionary(t => t.name, t => t.text);
    }

    static void Click(LoadingAlertUI ui, string button)
    {
        // Finds the button by name, inactive ones included, and fires it as a full press; First
        // throws if no button has that name.
        DorsaVelManager.CallEvent(ui.GetComponentsInChildren<Button>(true).First(b => b.name == button).gameObject, Vector2.zero);
    }

    static (bool, PressType) Answer(LoadingAlertUI.AlertWaiting waiting)
    {
        return (waiting.IsDone, waiting.pressType);
    }

    string CachePath(string path)
    {
        return Path.Combine(m_Cache, path);
    }

    /// <summary>
    /// A cache that a patch to asset version 3 left: Version.txt and res.timesnap with entries.
    /// </summary>
    void PatchedCache(params (string path, int version)[] entries)
    {
        Directory.CreateDirectory(m_Cache);
        File.WriteAllText(CachePath("Version.txt"), "{\"MainVersion\":1,\"AssetVersion\":3}");
        using (var writer = new BinaryWriter(File.Create(CachePath("res.timesnap"))))
        {
            // The layout is an int count, then for each entry a length-prefixed string path and an
            // int version, as BinaryWriter writes them.
            writer.Write(entries.Length);
            foreach (var entry in entries)
            {
                writer.Write(entry.path);
                writer.Write(entry.version);
            }
        }
    }

    void PatchedUIBundle()
    {
        Directory.CreateDirectory(CachePath("Loading"));
        // A file must exist at PREFAB_PATH, while the UI itself comes from the bundle asset
        // registered under LoadingAlertUI.
        File.WriteAllText(CachePath(LoadingUI.PREFAB_PATH), "bundle");
        var patched = Prefabs.LoadingAlertUI();
        patched.name = "PatchedLoadingUI";
        AssetBundle.Register("LoadingAlertUI", patched);
        patched.SetActive(true);
    }

    static int UtilityLoadedFromBytes()
    {
        // Assemblies loaded from a byte array have an empty Location, so this counts the Utility
        // copies loaded from bytes.
        return AppDomain.CurrentDomain.GetAssemblies().Count(a => a.GetName().Name == "Utility" && a.Location == "");
    }

    [Fact]
    public void Progress_MovesTheBarAndHidesOnceDoneAndDrained()
    {
        LoadingUI.Show();
        var ui = CurrentUI;
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 0.2f);
        Frames(5);
        // A Checker report of 0.2 shows as 20 on the bar and 20% as text.
        Assert.Equal((20f, "20%"), (ui.GetCurProgressNum(), Shown(ui)["Pro"]));

        LoadingUI.RefreshProgress(LoadingUI.ProgressType.DownLoad, 0.5f);
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.DownLoad, 0.6f);
        // Two download reports queued before any frame are shown one per frame, and the bar then
        // holds at the last one.
        var bar = new List<float>();
        for (int i = 0; i < 3; i++)
        {
            Frames(1);
            bar.Add(ui.GetCurProgressNum());
        }
        // The check is reached, so the download reports show in turn.
        Assert.Equal(new[] { 50f, 60f, 60f }, bar);

        // Done while the loading report is still being shown: the screen waits for it, then
        // goes half a second later.
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Loading, 2f);
        LoadingUI.SetDone();
        Frames(4);
        // SetDone takes the bar to 100 within four frames.
        Assert.Equal(100f, ui.GetCurProgressNum());
        Frames(20);
        Assert.NotNull(CurrentUI);
        Frames(20);
        Assert.Null(CurrentUI);
        LoadingUI.Show();
        Assert.NotNull(CurrentUI);

        // Only a check reported: once the bar reaches it and loading is done, the screen goes.
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 0.3f);
        Frames(10);
        LoadingUI.SetDone();
        Frames(40);
        Assert.Null(CurrentUI);
    }

    [Fact]
    public void Texts_ShowCheckerTextsInTurnThenLoadingTexts()
    {
        LoadingUI.Show();
        var ui = CurrentUI;
        Frames(1);
        // The first checker text shows at once, and Notice gets a tip.
        Assert.Equal("Checking the version...", Shown(ui)["Tips"]);
        Assert.StartsWith("Tip: ", Shown(ui)["Notice"]);
        // Each two-second frame moves on to the next checker text, and the last one stays.
        Frames(1, 2f);
        Assert.Equal("Checking resources...", Shown(ui)["Tips"]);
        Frames(1, 2f);
        Assert.Equal("Checking resources...", Shown(ui)["Tips"]);

        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Loading, 1f);
        Frames(1);
        // A Loading report switches Tips to one of the two loading texts.
        Assert.Contains(Shown(ui)["Tips"], new[] { "Loading resources...", "Preparing the world..." });
    }

    [Fact]
    public void Alerts_AnswerSureCancelOrNone()
    {
        LoadingUI.Show();
        var ui = CurrentUI;
        // The message and both button labels are looked up by key in the text table.
        var retry = ui.ShowAlert("alert_network_error", "btn_retry", "btn_cancel");
        var shown = Shown(ui);
        Assert.Equal(("The network is down. Please try again.", "Retry", "Cancel"), (shown["AlertContent"], shown["SureText"], shown["CancelText"]));
        Click(ui, "CancelBtn");
        // Cancel resolves the waiting with IsDone set and PressType.Cancel.
        Assert.Equal((true, PressType.Cancel), Answer(retry));

        // ShowError shows its message as given, and with one button label there is no Cancel
        // button.
        var error = ui.ShowError("Disk full", "btn_sure");
        Assert.Equal("Disk full", Shown(ui)["AlertContent"]);
        Assert.DoesNotContain(ui.GetComponentsInChildren<Button>(), b => b.name == "CancelBtn");
        Click(ui, "SureBtn");
        Assert.Equal((true, PressType.Sure), Answer(error));
        // After an answer the alert's buttons are gone.
        Assert.Empty(ui.GetComponentsInChildren<Button>());

        var download = ui.ShowDownLoadSize("alert_download_size", "12 MB", "btn_sure", "btn_cancel");
        Assert.Equal("An update of 12 MB is ready. Download it now?", Shown(ui)["AlertContent"]);
        // Opening a new alert resolves the open one with PressType.None.
        var unknown = ui.ShowAlert("no_such_key", "btn_sure");
        Assert.Equal((true, PressType.None), Answer(download));
        // An unknown key is shown as it stands and logs an error.
        Assert.Equal("no_such_key", Shown(ui)["AlertContent"]);
        Assert.Contains("GetText error!! no_such_key", Errors);
        // HideAlert also resolves the open alert with None.
        ui.HideAlert();
        Assert.Equal((true, PressType.None), Answer(unknown));
    }

    [Fact]
    public void LoadUI_MovesTheAlertAndProgressToThePatchedUI()
    {
        LoadingUI.Show();
        var old = CurrentUI;
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 0.2f);
        Frames(4);
        var answer = old.ShowAlert("alert_network_error", "btn_sure");
        // Without the prefab file in the cache, LoadUI logs this error and keeps the current
        // screen.
        LoadingUI.LoadUI(m_Cache, false);
        Assert.Contains("LoadUI error!! cont find Loading/LoadingAlertUI", Errors);
        PatchedUIBundle();
        // With the second argument true, the current screen stays even though the bundle is now
        // present.
        LoadingUI.LoadUI(m_Cache, true);
        Assert.Same(old, CurrentUI);

        // With false, the patched UI replaces the old one, which is destroyed.
        LoadingUI.LoadUI(m_Cache, false);
        Frames(1);
        var ui = CurrentUI;
        var shown = Shown(ui);
        Assert.True(old == null);
        Assert.Equal("PatchedLoadingUI(Clone)", ui.name);
        // Progress, alert text and tips carry over to the new screen, and so does the
        // single-button layout.
        Assert.Equal((20f, "20%", "The network is down. Please try again.", "Checking the version..."),
            (ui.GetCurProgressNum(), shown["Pro"], shown["AlertContent"], shown["Tips"]));
        Assert.DoesNotContain(ui.GetComponentsInChildren<Button>(), b => b.name == "CancelBtn");
        Click(ui, "SureBtn");
        // Answering on the new screen resolves the waiting that the old screen returned.
        Assert.Equal((true, PressType.Sure), Answer(answer));
    }

    [Fact]
    public void LoadingUI_SliderTexturesAndTexts()
    {
        LoadingUI.Show();
        var ui = CurrentUI;
        // Turning SliderActivity off leaves no active Slider under the screen.
        ui.SliderActivity = false;
        Assert.False(ui.SliderActivity);
        Assert.Empty(ui.GetComponentsInChildren<Slider>());
        var bg = new Sprite();
        var logo = new Sprite();
        ui.LoadingTexture = bg;
        ui.LogoTexture = logo;
        var images = ui.GetComponentsInChildren<Image>().ToDictionary(i => i.name, i => i.sprite);
        Assert.Equal((bg, logo), (images["Bg"], images["Logo"]));
        ui.SetTextData("Unpacking...");
        // A null text leaves the previous text in place.
        ui.SetTextData((string)null);
        Assert.Equal("Unpacking...", Shown(ui)["Tips"]);
        LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 0.1f);
        Frames(1);
        // After one frame a Checker report of 0.1 shows 5, not 10, so the bar does not reach its
        // target in a single frame.
        Assert.Equal(5f, ui.GetCurProgressNum());
    }

    [Fact]
    public void GameLogic_FreshCacheStartsTheBuiltInPluginAndClearsTheScreen()
    {
        // Adding the component runs its start-up at once, so the dark cover and the screen, frame
        // rate and sleep settings are in place before any frame.
        new GameObject("GameLogic").AddComponent<GameLogic>();
        Assert.NotNull(GameObject.Find("DarkCover(Clone)"));
        Assert.Equal((750, 1334, ScreenOrientation.AutoRotation), (Screen.width, Screen.height, Screen.orientation));
        Assert.Equal((false, false, true, true), (Screen.autorotateToLandscapeLeft, Screen.autorotateToLandscapeRight, Screen.autorotateToPortrait, Screen.autorotateToPortraitUpsideDown));
        Assert.Equal((60, SleepTimeout.NeverSleep, true), (Application.targetFrameRate, Screen.sleepTimeout, Application.runInBackground));

        Frames(1);
        // On an empty cache the first frame writes Version.txt with MainVersion 1 and AssetVersion
        // 1 and shows the built-in LoadingAlertUI.
        Assert.Equal("{ \"MainVersion\": 1, \"AssetVersion\": 1 }\n", File.ReadAllText(CachePath("Version.txt")));
        Assert.Equal("LoadingAlertUI(Clone)", CurrentUI.name);
        // Within 60 frames the loading screen and the cover are both gone, with no errors logged.
        Frames(60);
        Assert.Null(CurrentUI);
        Assert.Null(GameObject.Find("DarkCover(Clone)"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void GameLogic_AnotherMainVersionWipesTheCache()
    {
        Directory.CreateDirectory(CachePath("old"));
        // A cached MainVersion of 0 differs from 1, so the whole cache, folders and files alike,
        // is wiped and Version.txt is rewritten.
        File.WriteAllText(CachePath("Version.txt"), "{\"MainVersion\":0,\"AssetVersion\":9}");
        File.WriteAllText(CachePath("stale.bin"), "x");
        new GameObject("GameLogic").AddComponent<GameLogic>();
        Frames(1);
        Assert.False(Directory.Exists(CachePath("old")));
        Assert.False(File.Exists(CachePath("stale.bin")));
        Assert.Equal("{ \"MainVersion\": 1, \"AssetVersion\": 1 }\n", File.ReadAllText(CachePath("Version.txt")));
    }

    [Fact]
    public void GameLogic_NewerCacheSwapsInThePatchedUIAndPlugin()
    {
        // Both entries are above asset version 1, so the patched UI and the Utility.dll copied
        // into the cache are used.
        PatchedCache((LoadingUI.PREFAB_PATH, 2), (AssemblyManager.UtilityDllPath, 3));
        PatchedUIBundle();
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Utility.dll"), CachePath("Utility.dll"));
        int fromBytes = UtilityLoadedFromBytes();

        new GameObject("GameLogic").AddComponent<GameLogic>();
        // An alert raised on the built-in screen before the first frame must reach the patched
        // screen.
        CurrentUI.ShowAlert("alert_network_error", "btn_sure");
        Frames(1);
        Assert.Equal("PatchedLoadingUI(Clone)", CurrentUI.name);
        Assert.Equal("The network is down. Please try again.", Shown(CurrentUI)["AlertContent"]);
        // Exactly one more Utility assembly is loaded from bytes.
        Assert.Equal(fromBytes + 1, UtilityLoadedFromBytes());
        Frames(60);
        Assert.Null(CurrentUI);
        // The only error logged is the alert's own text.
        Assert.Equal(new[] { "ShowAlert: The network is down. Please try again." }, Errors);
    }

    [Fact]
    public void GameLogic_OlderTimesnapEntriesDoNotCount()
    {
        // Entries at version 1 do not count, so the built-in UI stays, no Utility is loaded and
        // Version.txt keeps its AssetVersion 3.
        PatchedCache((LoadingUI.PREFAB_PATH, 1), (AssemblyManager.UtilityDllPath, 1));
        PatchedUIBundle();
        int fromBytes = UtilityLoadedFromBytes();
        new GameObject("GameLogic").AddComponent<GameLogic>();
        Frames(1);
        Assert.Equal("LoadingAlertUI(Clone)", CurrentUI.name);
        Assert.Equal(fromBytes, UtilityLoadedFromBytes());
        Assert.Equal("{\"MainVersion\":1,\"AssetVersion\":3}", File.ReadAllText(CachePath("Version.txt")));
        Frames(60);
        Assert.Null(CurrentUI);

        // Of two entries for one path, the newest counts.
        PatchedCache(("a", 2), ("a", 1));
        // For a path the collection holds the version written last, here 1, and it answers false
        // for other versions and for unknown paths.
        var controler = new ResVersionControler();
        controler.loadFromBytes(File.ReadAllBytes(CachePath("res.timesnap")));
        var collection = controler.makeCollection();
        Assert.Equal(new[] { true, false, false }, new[] { collection.TryGetValue("a", 1, out _), collection.TryGetValue("a", 2, out _), collection.TryGetValue("b", 0, out _) });
    }

    [Fact]
    public void GameLogic_AMissingPluginIsLoggedAndStartupGoesOn()
    {
        // The timesnap names the Utility dll at version 2, but no such file is in the cache.
        PatchedCache((AssemblyManager.UtilityDllPath, 2));
        new GameObject("GameLogic").AddComponent<GameLogic>();
        Frames(15);
        // The failed load is logged, the cover still goes, and the loading screen stays up.
        Assert.Contains("Load Utility Dll error!!!!, m_IsUseDll: True", Errors);
        Assert.Null(GameObject.Find("DarkCover(Clone)"));
        Assert.NotNull(CurrentUI);
    }

    [Fact]
    public void GameLogic_WritesEachLogLineToItsTypesFile()
    {
        new GameObject("GameLogic").AddComponent<GameLogic>();
        Frames(1);
        Debug.LogWarning("low memory");
        Debug.LogError("no network");
        // Log files are named after the weekday and sorted into log, warning and error folders by
        // message type.
        string day = DateTime.Now.DayOfWeek + ".txt";
        // The plugin's start message, with the cache path, lands in the log file.
        Assert.Contains("LoadingPlugin.Start: " + m_Cache, File.ReadAllText(CachePath(Path.Combine("debug", "log", day))));
        // Each message is followed by two CRLF line breaks.
        Assert.Equal("low memory\r\n\r\n", File.ReadAllText(CachePath(Path.Combine("debug", "warning", day))));
        Assert.Equal("no network\r\n\r\n", File.ReadAllText(CachePath(Path.Combine("debug", "error", day))));
    }
}
