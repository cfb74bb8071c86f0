/*
 * Holds the list of DorsaVelRect widgets of one UI module prefab and looks them up by name. Make
 * runs on the prefab: it gathers every widget in the subtree and gives each a unique name, which
 * the serialized array keeps. Init runs on each clone: it rebuilds the lookup from those names and
 * gives the clone's canvases consecutive sorting orders. Get needs Make or Init to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorsaVel {
	public class DorsaVelMoudle : MonoBehaviour {

		[SerializeField] DorsaVelRect[] m_Widgets;

		/// <summary>
		/// Name-to-widget lookup. It is not serialized, so Make or Init must rebuild it on every
		/// instance.
		/// </summary>
		Dictionary<string, DorsaVelRect> m_Cached;

		[NonSerialized]
		int m_CanvasIndex = 0;
		[NonSerialized]
		string m_SortLayerName = "Default";
		[NonSerialized]
		DorsaVelRect m_SelfRect;

		public DorsaVelRect SelfRect {
			get {
				if (m_SelfRect == null)
					m_SelfRect = GetComponent<DorsaVelRect>();
				return m_SelfRect;
			}
		}

		/// <summary>
		/// After Init this is one past the last sorting order given to a canvas. Example: Init with
		/// canvasIndex 10 and two canvases gives them orders 10 and 11, and this returns 12.
		/// </summary>
		public int SortingOrder {
			get {
				return m_CanvasIndex;
			}
		}

		public void Make(bool isNeedToMoudle, bool isResources) {
			m_Widgets = gameObject.GetComponentsInChildren<DorsaVelRect>(true);
			if (m_Widgets != null) {
				m_Cached = new Dictionary<string, DorsaVelRect>(m_Widgets.Length);
				Dictionary<string, int> nameRepet = new Dictionary<string, int>();
				for (int i = 0, imax = m_Widgets.Length; i < imax; i++) {
					var rect = m_Widgets[i];
					if (isNeedToMoudle) {
						if (isResources) {
							rect.OnToMoudleResources();
						}
						else {
							rect.OnToMoudleEditor();
						}
					}
					// Spaces become underscores and parentheses are removed, so "Btn (1)" becomes
					// "Btn_1".
					var name = rect.Name.Replace(" ", "_").Replace("(", "").Replace(")", "");
					var _name = name;
					// Repeated names get a counter suffix. Example: three widgets named "Btn"
					// become "Btn", "Btn_1" and "Btn_2". If "Btn_1" is already taken, that name
					// goes through the same loop and becomes "Btn_1_1".
					while (m_Cached.ContainsKey(name)) {
						int num;
						nameRepet.TryGetValue(name, out num);
						num++;
						_name = name + "_" + num;
						nameRepet[name] = num;
						name = _name;
					}

					m_Cached.Add(_name, rect);
					// The unique name is written back to the widget, so Init can rebuild the
					// lookup from rect.Name alone.
					rect.Name = _name;
				}
			}
		}

		public void Init(string sortLayerName, int canvasIndex) {
			m_SortLayerName = sortLayerName;
			m_CanvasIndex = canvasIndex;

			m_Cached = new Dictionary<string, DorsaVelRect>(m_Widgets.Length);
			for (int i = 0, imax = m_Widgets.Length; i < imax; i++) {
				var rect = m_Widgets[i];
				m_Cached[rect.Name] = rect;
				rect.OnMoudleInit();
				if (rect.IsCanvas) {
					var canvas = (rect as DorsaVelCanvas);
					canvas.SortingLayerName = m_SortLayerName;
					canvas.SortingOrder = m_CanvasIndex;
					m_CanvasIndex++;
				}
			}
		}

		public DorsaVelRect Get(string name) {
			DorsaVelRect rect = null;
			m_Cached.TryGetValue(name, out rect);
			return rect;
		}

		/// <summary>
		/// DestroyImmediate removes the module object at once rather than at the end of the frame.
		/// </summary>
		public void Destroy() {
			DestroyImmediate(gameObject);
		}
	}
}
