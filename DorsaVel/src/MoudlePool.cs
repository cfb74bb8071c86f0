/*
 * Caches each module prefab by name and hands out initialized clones of it. A loaded prefab is
 * parked under the root's CachedMoudles. A failed load is cached as null, so each later request
 * only logs an error.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorsaVel {
	public static class MoudlePool {

		static Dictionary<string, GameObject> m_Moudles = new Dictionary<string, GameObject>();

		public static DorsaVelMoudle GetMoudle(Transform parent, string name, string sortLayerName, int canvasIndex) {
			GameObject obj = null;
			if (!m_Moudles.TryGetValue(name, out obj)) {
				obj = DorsaVelManager.Operator.LoadGuiMoudle(name);
				if (obj != null)
					DorsaVelManager.ChangeParent(obj.transform, DorsaVelManager.GuiRoot.CachedMoudles.CachedTran);
				m_Moudles[name] = obj;
			}

			if (obj != null) {
				obj = GameObject.Instantiate(obj);
				obj.name = name;

				DorsaVelManager.ChangeParent(obj.transform, parent);
				var moudle = obj.GetComponent<DorsaVelMoudle>();

				// Init rebuilds the clone's widget lookup and numbers its canvases from
				// canvasIndex on the given sorting layer.
				moudle.Init(sortLayerName, canvasIndex);

				return moudle;
			}
			else {
				Debug.LogError("cont find guiMoudle: " + name);
				return null;
			}
		}
	}
}
