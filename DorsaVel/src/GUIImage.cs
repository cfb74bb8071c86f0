/*
 * An Image whose sprite is chosen by name through DorsaVelManager.LoadImage. It reports no texture
 * or rendering material while no sprite is set. m_IsDynamic is serialized and exposed read-only.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class GUIImage : Image
    {
        [SerializeField]
        string m_SpriteName = null;

        [SerializeField]
        bool m_IsDynamic = true;

        public string SpriteName
        {
            get
            {
                return m_SpriteName;
            }
            set
            {
                // Stores whatever name LoadImage returns. A null or empty result also clears the
                // sprite, so the previous picture does not stay on screen.
                m_SpriteName = DorsaVelManager.LoadImage(this, value);
                if (string.IsNullOrEmpty(m_SpriteName)) sprite = null;
            }
        }

        public bool IsDynamic
        {
            get
            {
                return m_IsDynamic;
            }
        }

        /// <summary>
        /// Returns null instead of the base fallback while no sprite is set.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                if (sprite == null)
                    return null;
                return base.mainTexture;
            }
        }

        public override Material materialForRendering
        {
            get
            {
                if (sprite == null)
                    return null;
                return base.materialForRendering;
            }
        }
    }
}
