/*
 * One-shot timer: it fires once, m_Param seconds after Init, and then disables itself. A negative
 * time means it is not started.
 */
using UnityEngine;

namespace DorsaVel {
	public class DorsaVelOnTime : DorsaVelEvent {
		private float m_last_time = -1;

		public override void Destroy() {
			base.Destroy();

			m_last_time = -1;
		}

		protected override void Init() {
			m_last_time = Time.time;
		}

		public override void Update() {
			if (m_last_time >= 0 && m_Widget != null) {
				var delta_time = Time.time - m_last_time;
				if (delta_time >= m_Param) {
					Enabled = false;
					Call(new DorsaVelUpdateData(delta_time));
				}
			}
		}
	}
}
