using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Wraps a GUITexture, or a GUICameraTexture for the root's camera snapshot, so m_Widget must
    /// be assigned.
    /// </summary>
    public class DorsaVelTexture : DorsaVelMaskableGraphic
    {
        [SerializeField]
        GUITexture m_Widget;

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

        public Texture Texture
        {
            get
            {
                return m_Widget.texture;
            }
            set
            {
                m_Widget.texture = value;
            }
        }
    }
}
