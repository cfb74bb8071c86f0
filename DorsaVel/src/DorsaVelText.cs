/*
 * Hands the Text in m_Widget to the DorsaVel base class as both its maskable graphic and its
 * graphic. Font is passed straight through to the widget's font, so the wrapper holds no font of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Wraps a Text, so m_Widget must be assigned.
    /// </summary>
    public class DorsaVelText : DorsaVelMaskableGraphic
    {
        [SerializeField]
        Text m_Widget;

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

        public Font Font
        {
            get
            {
                return m_Widget.font;
            }
            set
            {
                m_Widget.font = value;
            }
        }
    }
}
