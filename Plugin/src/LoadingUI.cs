using System.IO;
using UnityEngine;
namespace Plugin {
    /// <summary>
    /// The startup's one loading screen: the built-in LoadingAlertUI from Resources, or the newer
    /// one that a patch left in the cache, which takes over from it.
    /// </summary>
    public static class LoadingUI {
        public enum ProgressType {
            None,
            Version,
            Checker,
            DownLoad,
            Loading
        }

        /// <summary>
        /// The loading UI's path under Resources, in the cache and in res.timesnap.
        /// </summary>
        public static readonly string PREFAB_PATH = "Loading/LoadingAlertUI";

        private static LoadingAlertUI m_Current;

        /// <summary>
        /// Does nothing while a loading UI is up, so there is only ever one.
        /// </summary>
        public static void Show () {
            if (m_Current != null)
                return;
            m_Current = Put(Resources.Load<GameObject>(PREFAB_PATH));
        }

        private static LoadingAlertUI Put (GameObject prefab) {
            GameObject go = GameObject.Instantiate(prefab);
            GameObject.DontDestroyOnLoad(go);
            return go.GetComponent<LoadingAlertUI>();
        }

        /// <summary>
        /// isCheckOver is false when the cache holds a newer loading UI: its bundle at
        /// persistentDataPath/PREFAB_PATH is put up with the current UI's alert and progress, and
        /// the current one goes. A missing bundle is logged and the current UI stays.
        /// </summary>
        public static void LoadUI (string persistentDataPath, bool isCheckOver) {
            if (isCheckOver)
                return;
            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(persistentDataPath, PREFAB_PATH));
            if (bundle == null) {
                Debug.LogError("LoadUI error!! cont find " + PREFAB_PATH);
                return;
            }
            LoadingAlertUI newUI = Put(bundle.LoadAsset<GameObject>(Path.GetFileName(PREFAB_PATH)));
            m_Current.CopyToNewAlertUI(newUI);
            GameObject.Destroy(m_Current.gameObject);
            m_Current = newUI;
        }

        public static void RefreshProgress (ProgressType type, float progress) {
            m_Current.RefreshProgress(type, progress);
        }

        /// <summary>
        /// The plugin's word that loading is over; the UI hides once its progress has caught up.
        /// </summary>
        public static void SetDone () {
            m_Current.isDone = true;
        }

        /// <summary>
        /// The UI goes after fadeTime and delayTime; there is no fade. A later Show puts up a new
        /// one.
        /// </summary>
        public static void Hide (float fadeTime, float delayTime) {
            GameObject.Destroy(m_Current.gameObject, fadeTime + delayTime);
            m_Current = null;
        }
    }
}
