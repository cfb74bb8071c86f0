/*
 * Loads icon sprites by name for GUIImage components, driven by a JSON icon config fetched through
 * DorsaVelManager.Operator. Each config entry maps an icon to an asset, either an atlas prefab
 * carrying DorsaVelAtlas or a standalone sprite, and all icons of one atlas share a single
 * AssetInfo that is loaded at most once until unloaded. Images requested during a load are queued
 * and given their sprites in the load callback. Images showing a sprite are tracked so their asset
 * is not released. UsingSize sums the pixel area of loaded assets, and CheckUnLoad evicts the
 * least recently used releasable assets once that total passes the limit.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
namespace DorsaVel
{
    public static class ImagePool
    {
        /// <summary>
        /// Lifecycle: LoadSprite moves NOTLOAD to LOADING, OnLoaded moves LOADING to LOADED or
        /// LOAD_ERROR, and UnLoad returns to NOTLOAD. LOAD_ERROR therefore persists until Clean
        /// unloads everything.
        /// </summary>
        private enum LoadState
        {
            NOTLOAD = 1,
            LOADING = 2,
            LOADED = 3,
            LOAD_ERROR = 4,
        }

        /// <summary>
        /// One per asset name, shared by every icon that maps to that atlas or sprite.
        /// </summary>
        private class AssetInfo
        {
            public string assetName;
            public string assetPath;
            public LoadState state;
            public bool isNoDelete;
            public bool isAtlas;

            /// <summary>
            /// size is the summed pixel area of its icons; UseTime is the Time.time of the last
            /// LoadSprite call and orders eviction.
            /// </summary>
            public int size;
            public float UseTime;
            public bool isDynamic;
            //正在等待加载的图片
            private Dictionary<GUIImage, string> m_Waiting = new Dictionary<GUIImage, string>();
            //正在使用的图片
            private Dictionary<GUIImage, string> m_Using = new Dictionary<GUIImage, string>();
            private DorsaVelAtlas m_Atlas = null;
            private Sprite m_Sprite = null;
          
            public AssetInfo(string _assetName,string _assetPath,bool _isAtlas)
            {
                assetName = _assetName;
                assetPath = _assetPath;
                isNoDelete = false;
                isDynamic = false;
                isAtlas = _isAtlas;
                state = LoadState.NOTLOAD;
                size = 0;
                UseTime = 0;
            }

            /// <summary>
            /// Called before an image switches sprites, so an asset no longer shown anywhere can
            /// become releasable.
            /// </summary>
            public void RemoveUsing(GUIImage image)
            {
                m_Waiting.Remove(image);
                m_Using.Remove(image);
            }
            private void OnLoaded(string name,object obj)
            {
                // A callback arriving after UnLoad has reset the state, such as an async load
                // finishing after Clean, is dropped.
                if (state == LoadState.NOTLOAD) {
                    return;
                }
                state = LoadState.LOADED;
                if (obj == null)
                {
                    Debug.LogError("Load image error!!! assetName:"+assetName);
                    state = LoadState.LOAD_ERROR;
                    m_Waiting.Clear();
                    return;
                }
                if (isAtlas)
                {
                    // The atlas prefab is cloned, hidden from the hierarchy and, in play mode,
                    // kept alive across scene loads.
                    GameObject go = GameObject.Instantiate(obj as GameObject);
                    go.hideFlags = HideFlags.HideInHierarchy;
                    if (Application.isPlaying)
                    {
                        GameObject.DontDestroyOnLoad(go);
                    }
                    m_Atlas = go.GetComponent<DorsaVelAtlas>();
                    if (m_Atlas == null)
                    {
                        GameObject.DestroyImmediate(go);
                        Debug.LogError("Load image not have DorsaVelAtlas Compement error!!! assetName:" + assetName);
                        state = LoadState.LOAD_ERROR;
                        m_Waiting.Clear();
                        return;
                    }
                    // size is the summed pixel area of every icon the config maps to this asset,
                    // added once per successful load and subtracted in UnLoad or before a reload.
                    UsingSize += size;
                    //回调
                    foreach (var item in m_Waiting)
                    {
                        if (item.Key != null)
                        {
                           // Each waiting image is looked up by its own sprite name; a missing
                           // sprite clears the image and leaves it out of m_Using.
                           var spr =  m_Atlas.Get(item.Value);
                            if(spr == null)
                            {
                                Debug.LogError("cont find sprite in atlas!!! "+ item.Value + ", assetName:" + assetName);
                                item.Key.sprite = null;
                            }
                            else
                            {
                                item.Key.sprite = spr;
                                m_Using[item.Key] = item.Value;
                            } 
                        }
                    }
                }
                else
                {
                    UsingSize += size;
                    // In play mode the image shows an instantiated copy named after the asset;
                    // outside play mode it uses the loaded object directly.
                    if (Application.isPlaying)
                        m_Sprite = GameObject.Instantiate(obj as Sprite);
                    else
                        m_Sprite = obj as Sprite;
                    m_Sprite.name = assetName;
                    //回调
                    foreach (var item in m_Waiting)
                    {
                        if (item.Key != null)
                        {
                            item.Key.sprite = m_Sprite;
                            m_Using[item.Key] = item.Value;
                        }
                    }
                }

              
                // Every waiting image has now either received its sprite or been dropped, so the
                // queue is emptied.
                m_Waiting.Clear();
            }


            //返回spriteName
            public string LoadSprite(GUIImage image, string spName,string defaultIcon = null)
            {
                UseTime = Time.time;
               

                switch (state)
                {
                    case LoadState.NOTLOAD:
                        //异步加载
                        state = LoadState.LOADING;
                        if (image != null)
                        {
                            m_Waiting[image] = spName;
                            // Dynamic assets show the defaultIcon sprite while loading, which
                            // requires defaultIcon to be a key of the config. That placeholder
                            // registers the image with the placeholder's own asset.
                            if (isDynamic && !string.IsNullOrEmpty(defaultIcon)) m_Icons[defaultIcon].LoadSprite(image);
                        }   
                        if(isDynamic)
                        {
                       
                            // Atlases are requested as GameObject and standalone icons as Sprite;
                            // dynamic assets go through the async operator call.
                            DorsaVelManager.Operator.LoadAssetAsyn(assetName, assetPath, isAtlas ? GameObjectType : SpriteType, OnLoaded);
                        }
                        else
                        {
                            DorsaVelManager.Operator.LoadAsset(assetName, assetPath, isAtlas ? GameObjectType : SpriteType, OnLoaded);
                        }
                        break;
                    //加载中
                    case LoadState.LOADING:
                        if (image != null)
                        {
                            m_Waiting[image] = spName;
                            if (isDynamic && !string.IsNullOrEmpty(defaultIcon)) m_Icons[defaultIcon].LoadSprite(image);
                        }
                        break;
                    //已加载
                    case LoadState.LOADED:
                        // LOADED with neither object present means the loaded objects no longer
                        // exist, so the asset is reloaded. size is subtracted first because
                        // OnLoaded adds it back.
                        if (m_Atlas != null || m_Sprite != null)
                        {
                            if (isAtlas)
                            {
                                if (m_Atlas != null)
                                {
                                    var spr = m_Atlas.Get(spName);
                                    if (spr == null)
                                    {
                                        Debug.LogError("cont find sprite in atlas!!! " + spName + ", assetName:" + assetName);
                                        // A missing sprite leaves the image's current sprite
                                        // untouched and reports "" to the caller.
                                        spName = "";
                                    }
                                    else
                                    {
                                        if (image != null)
                                        {
                                            image.sprite = spr;
                                            m_Using[image] = spName;
                                        }
                                    }
                                }
                                else
                                {
                                    Debug.LogError("Load Image has delete error!!! " + spName + ", assetName:" + assetName);
                                }
                            }
                            else
                            {
                                if (m_Sprite != null)
                                {
                                    if (image != null)
                                    {
                                        image.sprite = m_Sprite;
                                        m_Using[image] = spName;
                                    }
                                }
                                else
                                {
                                    Debug.LogError("Load Image has delete error!!! " + spName + ", assetName:" + assetName);
                                }
                            }
                        }
                        else
                        {
                            //重新加载
                            state = LoadState.LOADING;
                            UsingSize -= size;
                            if (image != null)
                            {
                                m_Waiting[image] = spName;
                                if (isDynamic && !string.IsNullOrEmpty(defaultIcon)) m_Icons[defaultIcon].LoadSprite(image);
                            }
                            if (isDynamic)
                            {
                                DorsaVelManager.Operator.LoadAssetAsyn(assetName, assetPath, isAtlas ? GameObjectType : SpriteType, OnLoaded);
                            }
                            else
                            {
                                DorsaVelManager.Operator.LoadAsset(assetName, assetPath, isAtlas ? GameObjectType : SpriteType, OnLoaded);
                            }
                        }
                        
                        break;
                    //加载失败
                    case LoadState.LOAD_ERROR:
                        // Failed assets are not retried here; every request just reports "".
                        Debug.LogError("Load Image error!!! " + spName + ", assetName:" + assetName);
                        spName = "";
                        break;
                }
                return spName;
            }
            /// <summary>
            /// Only a loaded asset that is not pinned by noDelete, and whose waiting and using
            /// entries all compare equal to null, may be released.
            /// </summary>
            public bool IsCanUnLoad()
            {
                if (state != LoadState.LOADED) return false;
                if (isNoDelete) return false;
                foreach (var item in m_Waiting)
                {
                    if (item.Key != null)
                    {
                        //当前正在等待加载，不可以释放
                        return false;
                    }
                }
                foreach (var item in m_Using)
                {
                    if (item.Key != null)
                    {
                        //正在使用，不可以释放
                        return false;
                    }
                }

                return true;
            }
            /// <summary>
            /// size is subtracted only for an object that still exists, and both queues are emptied
            /// so stale images cannot pin the asset.
            /// </summary>
            public void UnLoad()
            {
                state = LoadState.NOTLOAD;
                if (m_Atlas != null)
                {
                    UsingSize -= size;
                    m_Atlas.Clear();
                    GameObject.DestroyImmediate(m_Atlas.gameObject);
                }
                if (m_Sprite != null)
                {
                    UsingSize -= size;
                    GameObject.DestroyImmediate(m_Sprite);
                }
                m_Atlas = null;
                m_Sprite = null;
                m_Waiting.Clear();
                m_Using.Clear();
            }
            static System.Type GameObjectType = typeof(GameObject);
            static System.Type SpriteType = typeof(Sprite);
        }

        /// <summary>
        /// One per config entry, read from the keys isA, dir, w, h and nD, with isD defaulting to
        /// false and dF to null when absent.
        /// </summary>
        private class IconInfo
        {
            public string name;
            public bool isAtlas;
            public string atlas;
            public int width;
            public int height;
            public bool noDelete;
            public bool isDynamic;
            public string defaultIcon;


            public AssetInfo asset;

            /// <summary>
            /// Atlas icons share the asset named by dir; standalone icons use their own name.
            /// </summary>
            public string assetName
            {
                get
                {
                    if (isAtlas) return atlas;
                    else return name;
                }
            }
            public IconInfo(string _name, JsonData _json)
            {
                name = _name;
                isAtlas = _json["isA"].ToBool();
                atlas = _json["dir"].ToString();
                width = _json["w"].ToInt32();
                height = _json["h"].ToInt32();
                noDelete = _json["nD"].ToBool();
                isDynamic = _json.Contains("isD")?_json["isD"].ToBool() : false;
                defaultIcon = _json.Contains("dF") ?  _json["dF"].ToString() : null;
               
            }

            public string LoadSprite(GUIImage image)
            {
                return asset.LoadSprite(image, name,defaultIcon);
            }
        }
        static Dictionary<string, IconInfo> m_Icons;//spName , iconinfo
        static Dictionary<string, AssetInfo> m_Assets;//assetName,assetinfo
        /// <summary>
        /// Runs its body only while m_Icons is null. A missing config leaves an empty icon map, so
        /// every lookup logs not-found.
        /// </summary>
        static void Init()
        {
            if (m_Icons == null)
            {
                UsingSize = 0;
                //加载图标配置
                JsonData json = DorsaVelManager.Operator.LoadIconConfig();
                if (json == null)
                {
                    m_Icons = new Dictionary<string, IconInfo>(1);
                    Debug.LogError("LoadIconConfig error!!");
                    return;
                }
                var map = json.Inst_Object;
                m_Icons = new Dictionary<string, IconInfo>(map.Count);
                m_Assets = new Dictionary<string, AssetInfo>();
                 
                foreach (var item in map)
                {
                   IconInfo iconInfo = new IconInfo(item.Key, item.Value);
                   m_Icons.Add(item.Key, iconInfo);

                    AssetInfo assetInfo;
                    // Only the icon that creates an AssetInfo sets its path and its noDelete and
                    // isDynamic flags; later icons of the same asset just add their size.
                    if (!m_Assets.TryGetValue(iconInfo.assetName, out assetInfo))
                    {
                        if (iconInfo.isAtlas)
                        {
                            // Example paths: atlas icons with dir "Common" load
                            // "Dev/Icons/Common", and a standalone icon "star" with dir "Items"
                            // loads "Dev/Icons/Items/star".
                            assetInfo = new AssetInfo(iconInfo.assetName, "Dev/Icons/" + iconInfo.assetName, iconInfo.isAtlas);
                        }
                        else
                        {
                            assetInfo = new AssetInfo(iconInfo.assetName, "Dev/Icons/" + iconInfo.atlas + '/' + iconInfo.assetName, iconInfo.isAtlas);
                        }
                        m_Assets[iconInfo.assetName] = assetInfo;
                        if (iconInfo.noDelete) assetInfo.isNoDelete = true;
                        if (iconInfo.isDynamic) assetInfo.isDynamic = true;
                    }
                    iconInfo.asset = assetInfo;
                    // Example: two 64x64 icons in one atlas give that asset a size of 8192.
                    assetInfo.size += iconInfo.width * iconInfo.height;
                }
            }
        }

      

        /// <summary>
        /// An empty name returns immediately without releasing the image's previous registration.
        /// </summary>
        public static string LoadImage(GUIImage image, string spName)
        {
            if (string.IsNullOrEmpty(spName))
            {
                return spName;
            }
            Init();
        
            // Releases the image from the asset of its current SpriteName first, so the old asset
            // can become releasable.
            OnDestroyImage(image);
            IconInfo info;
            if (m_Icons.TryGetValue(spName, out info))
            {
                spName = info.LoadSprite(image);
            }
            else
            {
                Debug.LogError("cont find icon::" + spName);
                spName = "";
            }
            return spName;
        }

        public static void OnDestroyImage(GUIImage image)
        {
            if (image == null) return;
            if (string.IsNullOrEmpty(image.SpriteName)) return;
            Init();
            IconInfo info;
            if (m_Icons.TryGetValue(image.SpriteName, out info))
            {
                info.asset.RemoveUsing(image);
            }
        }

        /// <summary>
        /// Unknown names report 100, as does GetImageHeight.
        /// </summary>
        public static float GetImageWidth(string spName)
        {
            Init();
            IconInfo info;
            if (m_Icons.TryGetValue(spName, out info))
            {
                return info.width;
            }
            return 100;
        }
        public static float GetImageHeight(string spName)
        {
            Init();
            IconInfo info;
            if (m_Icons.TryGetValue(spName, out info))
            {
                return info.height;
            }
            return 100;
        }

        /// <summary>
        /// Unloads every asset and nulls both maps, so the next call runs Init again and rereads
        /// the config.
        /// </summary>
        public static void Clean()
        {
            if(m_Icons!= null)
            {
                m_Icons.Clear();
                m_Icons = null;
            }
            if (m_Assets != null)
            {
                foreach (var item in m_Assets)
                {
                    item.Value.UnLoad();
                }

                m_Assets.Clear();
                m_Assets = null;
            }
            UsingSize = 0;
        }

        static int UsingSize = 0;
        //用于内存优化
         const int MAX_SIZE = 1024 * 1024 * 32;
        
        /// <summary>
        /// Example: with UsingSize at 34M and the oldest releasable asset at 4M, that asset is
        /// unloaded, the total drops to 30M and the loop stops. Assets that are in use, pinned or
        /// not loaded are never candidates.
        /// </summary>
        public static void CheckUnLoad()
        {
            if (UsingSize > MAX_SIZE)
            {
                //按照使用时间排序，优先释放最早使用的
                List<AssetInfo> list = new List<AssetInfo>();
                foreach (var item in m_Assets)
                {
                    var info = item.Value;
                    if(info.IsCanUnLoad())
                    {
                        list.Add(info);
                    }
                }
                list.Sort((AssetInfo a, AssetInfo b) => {
                    return a.UseTime.CompareTo(b.UseTime);
                });

                foreach (var item in list)
                {
                    item.UnLoad();
                    if (UsingSize <= MAX_SIZE) break;
                }
            }
        }
    }
}
