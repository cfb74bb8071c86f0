/*
 * A GUITexture whose mesh override only calls the base, so it draws exactly like GUITexture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class GUICameraTexture : GUITexture
    {
        protected override void OnPopulateMesh(VertexHelper verterHelper)
        {
            base.OnPopulateMesh(verterHelper);
        }
    }
}
