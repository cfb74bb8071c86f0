using LitJson;
using UnityEngine;
namespace Plugin {
    /// <summary>
    /// What GameLogic starts once the startup is done: the object it lives on, the startup JSON
    /// (persistentDataPath, isUseDll, resVersion, cachedVersion) and the cache's res.timesnap.
    /// </summary>
    public interface IGamePlugin {
        void Start (GameObject gameObject, ref JsonData jsonData, ResVersionControlCollection collection, object param);
    }
}
