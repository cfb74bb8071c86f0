/*
 * An Image that draws nothing. It reports no texture and no materials, ignores assignments to
 * material, and sends no geometry or material updates. The raycastTarget it inherits is what
 * DorsaVelEmpty forwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    [AddComponentMenu("UI/Empty", 12)]
    public class GUIEmpty : Image
    {
        public override Texture mainTexture
        {
            get
            {
                return null;
            }
        }

        public override Material defaultMaterial
        {
            get
            {
                return null;
            }
        }

        public override Material material
        {
            get
            {
                return null;
            }
            set
            {
            }

        }

        public override Material materialForRendering
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// These three overrides are left empty, so this graphic never builds a mesh and never
        /// pushes a material.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {

        }

        protected override void UpdateMaterial()
        {

        }

        protected override void UpdateGeometry()
        {
            
        }

    }
}
