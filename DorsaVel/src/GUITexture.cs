/*
 * A RawImage variant that reports no main texture and no rendering material while texture is null,
 * instead of the base-class fallbacks. GUICameraTexture derives from it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class GUITexture : RawImage
    {
        public override Texture mainTexture
        {
            get
            {
                if (texture == null)
                    return null;
                return base.mainTexture;
            }
        }

        public override Material materialForRendering
        {
            get
            {
                if (texture == null)
                    return null;
                return base.materialForRendering;
            }
        }
    }
}
