/*
 * Forwards a click to the event's Call, but only while a widget is bound.
 */
using LitJson;
using UnityEngine;

namespace DorsaVel {
	public class DorsaVelOnClick : DorsaVelEvent {
		public override void OnClick(DorsaVelPressData data) {
			if (m_Widget != null) {
				Call(data);
			}
		}
	}
}
