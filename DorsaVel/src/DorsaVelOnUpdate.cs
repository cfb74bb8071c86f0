/*
 * Repeating timer: it fires whenever m_Param seconds have passed and passes on the real elapsed
 * time. A zero m_Param fires on every Update.
 */
using UnityEngine;


namespace DorsaVel {
	public class DorsaVelOnUpdate : DorsaVelEvent {
		private float m_last_time = 0;

		public override void Destroy() {
			base.Destroy();

			m_last_time = 0;
		}

		protected override void Init() {
			m_last_time = Time.time;
		}

		public override void Update() {
			if (m_Widget != null) {
				var delta_time = Time.time - m_last_time;
				if (delta_time >= m_Param) {
					m_last_time = Time.time;
					Call(new DorsaVelUpdateData(delta_time));
				}
			}
		}
	}
}
