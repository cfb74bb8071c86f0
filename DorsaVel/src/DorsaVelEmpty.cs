/*
 * Wraps a GUIEmpty, an Image that draws nothing, as a DorsaVelRect. Raycast-target and
 * dirty-marking calls are forwarded to that widget.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class DorsaVelEmpty : DorsaVelRect
    {
        [SerializeField]
        GUIEmpty m_Widget;

        internal GUIEmpty _Empty
        {
            get
            {
                return m_Widget;
            }
        }

        public override void SetNativeSize()
        {
            // Same as full size, since there is no sprite to take a size from.
            SetFullSize(0);
        }

        public override bool RaycastTarget
        {
            get
            {
                return m_Widget.raycastTarget;
            }
            set
            {
                m_Widget.raycastTarget = value;
            }
        }

        public override void SetAllDirty()
        {
            m_Widget.SetAllDirty();
        }
    }
}
