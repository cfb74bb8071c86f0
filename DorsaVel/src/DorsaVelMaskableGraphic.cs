using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// A widget drawn by a graphic on the same object; raycast, dirty and material calls go to the
    /// graphic that the subclass returns.
    /// </summary>
    public abstract class DorsaVelMaskableGraphic : DorsaVelRect
    {
        protected abstract MaskableGraphic MaskableGraphicComp { get; }

        protected abstract Graphic GraphicsComp { get; }

        public override bool RaycastTarget
        {
            get
            {
                return GraphicsComp.raycastTarget;
            }
            set
            {
                GraphicsComp.raycastTarget = value;
            }
        }

        public override void SetAllDirty()
        {
            GraphicsComp.SetAllDirty();
        }

        public Material Material
        {
            get
            {
                return GraphicsComp.material;
            }
            set
            {
                GraphicsComp.material = value;
            }
        }
    }
}
