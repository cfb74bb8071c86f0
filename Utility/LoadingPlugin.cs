using LitJson;
using Plugin;
using UnityEngine;

namespace Utility {
    /// <summary>
    /// The loading that GameLogic hands over to. There is no server to check or download from, so
    /// the version check and the loading are reported finished at once; the loading UI runs its bar
    /// up over the next frames and then goes.
    /// </summary>
    public class LoadingPlugin : IGamePlugin {
        public void Start (GameObject gameObject, ref JsonData jsonData, ResVersionControlCollection collection, object param) {
            Debug.Log("LoadingPlugin.Start: " + jsonData["persistentDataPath"]);
            LoadingUI.RefreshProgress(LoadingUI.ProgressType.Checker, 1);
            LoadingUI.RefreshProgress(LoadingUI.ProgressType.Loading, 1);
            LoadingUI.SetDone();
        }
    }
}
