/*
 * Hands the GUIImage in m_Widget to the DorsaVel base class as both its maskable graphic and its
 * graphic. SpriteName is read and written straight through to that widget, so the wrapper keeps no
 * sprite of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Wraps a GUIImage, so m_Widget must be assigned.
    /// </summary>
    public class DorsaVelImage : DorsaVelMaskableGraphic
    {
        [SerializeField]
        GUIImage m_Widget;

        protected override MaskableGraphic MaskableGraphicComp
        {
            get
            {
                return m_Widget;
            }
        }

        protected override Graphic GraphicsComp
        {
            get
            {
                return m_Widget;
            }
        }

        public string SpriteName
        {
            get
            {
                return m_Widget.SpriteName;
            }
            set
            {
                m_Widget.SpriteName = value;
            }
        }
    }
}
