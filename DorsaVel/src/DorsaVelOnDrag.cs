/*
 * Forwards a drag to Call while a widget is bound; its Init does nothing.
 */
using LitJson;
using UnityEngine;

namespace DorsaVel {
	public class DorsaVelOnDrag : DorsaVelEvent {
		protected override void Init() {

		}

		public override void OnDrag(DorsaVelDragData data) {
			if (m_Widget != null) {
				Call(data);
			}
		}
	}
}
