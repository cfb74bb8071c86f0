/*
 * Wraps a serialized Unity Canvas, m_Widget, as a DorsaVelRect and passes most Canvas properties
 * straight through to it. It adds CanvasGroup add and remove helpers and a full-size rule that
 * differs between play mode and edit mode, and it reports itself as a canvas through IsCanvas.
 * RootCanvas and WorldCamera do not read the wrapped canvas; they come from the shared
 * DorsaVelRoot instance. DorsaVelActor reads SortingLayerName and SortingOrder from the nearest
 * instance above it to sort its effects.
 */
using DG.Tweening;
using LitJson;

using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class DorsaVelCanvas : DorsaVelRect
    {
		/// <summary>
		/// Must be assigned, because every pass-through property dereferences it without a null
		/// check.
		/// </summary>
		[SerializeField]
		Canvas m_Widget;

        internal Canvas _Canvas
        {
            get
            {
                return m_Widget;
            }
        }

        public override void SetNativeSize()
        {
            SetFullSize(0);
        }

        /// <summary>
        /// DestroyImmediate removes the group at once, so a GetComponent call right afterwards no
        /// longer finds it.
        /// </summary>
        public void DelCanvasGroup()
        {
            CanvasGroup tmp = CachedObj.GetComponent<CanvasGroup>();
            if (tmp != null)
            {
                GameObject.DestroyImmediate(tmp);
            }
        }

        /// <summary>
        /// Returns an existing group instead of adding a second one, so repeated calls are
        /// harmless.
        /// </summary>
        public CanvasGroup AddCanvasGroup()
        {
            CanvasGroup tmp = CachedObj.GetComponent<CanvasGroup>();
            if (tmp == null)
            {
                tmp = CachedObj.AddComponent<CanvasGroup>();
            }
            return tmp;
        }

        /// <summary>
        /// The addSize argument is ignored. In play mode the base handles sizing with 2; in edit
        /// mode the size is copied from DorsaVelRoot.Inst.Size.
        /// </summary>
        public override void SetFullSize(int addSize = 0)
        {
            if (Application.isPlaying)
            {
                base.SetFullSize(2);
            }
            else
            {
                SizeDelta = DorsaVelRoot.Inst.Size;
            }
        }

        /// <summary>
        /// Always true for this type.
        /// </summary>
        internal override bool IsCanvas
        {
            get
            {
                return true;
            }
        }

        public AdditionalCanvasShaderChannels AdditionalShaderChannels
        {
            get
            {
                return m_Widget.additionalShaderChannels;
            }
            set
            {
                m_Widget.additionalShaderChannels = value;
            }
        }

        public int CachedSortingLayerValue
        {
            get
            {
                return m_Widget.cachedSortingLayerValue;
            }
        }

        public float NormalizedSortingGridSize
        {
            get
            {
                return m_Widget.normalizedSortingGridSize;
            }
            set
            {
                m_Widget.normalizedSortingGridSize = value;
            }
        }

        public bool OverridePixelPerfect
        {
            get
            {
                return m_Widget.overridePixelPerfect;
            }
            set
            {
                m_Widget.overridePixelPerfect = value;
            }
        }

        public bool OverrideSorting
        {
            get
            {
                return m_Widget.overrideSorting;
            }
            set
            {
                m_Widget.overrideSorting = value;
            }
        }

        public bool PixelPerfect
        {
            get
            {
                return m_Widget.pixelPerfect;
            }
            set
            {
                m_Widget.pixelPerfect = value;
            }
        }

        public Rect PixelRect
        {
            get
            {
                return m_Widget.pixelRect;
            }
        }

        public float PlaneDistance
        {
            get
            {
                return m_Widget.planeDistance;
            }
            set
            {
                m_Widget.planeDistance = value;
            }
        }

        public float ReferencePixelsPerUnit
        {
            get
            {
                return m_Widget.referencePixelsPerUnit;
            }
            set
            {
                m_Widget.referencePixelsPerUnit = value;
            }
        }

        public RenderMode RenderMode
        {
            get
            {
                return m_Widget.renderMode;
            }
            set
            {
                m_Widget.renderMode = value;
            }
        }

        public int RenderOrder
        {
            get
            {
                return m_Widget.renderOrder;
            }
        }

        /// <summary>
        /// Every instance returns the same root canvas, not the rootCanvas of its own wrapped
        /// Canvas.
        /// </summary>
        public DorsaVelCanvas RootCanvas
        {
            get
            {
                return DorsaVelRoot.Inst.RootCanvas;
            }
        }

        public float ScaleFactor
        {
            get
            {
                return m_Widget.scaleFactor;
            }
            set
            {
                m_Widget.scaleFactor = value;
            }
        }

        public int SortingLayerID
        {
            get
            {
                return m_Widget.sortingLayerID;
            }
            set
            {
                m_Widget.sortingLayerID = value;
            }
        }

        public string SortingLayerName
        {
            get
            {
                return m_Widget.sortingLayerName;
            }
            set
            {
                m_Widget.sortingLayerName = value;
            }
        }

        public int SortingOrder
        {
            get
            {
                return m_Widget.sortingOrder;
            }
            set
            {
                m_Widget.sortingOrder = value;
            }
        }

        public int TargetDisplay
        {
            get
            {
                return m_Widget.targetDisplay;
            }
            set
            {
                m_Widget.targetDisplay = value;
            }
        }
        
        /// <summary>
        /// Taken from DorsaVelRoot rather than from m_Widget.worldCamera, and it has no setter.
        /// </summary>
        public Camera WorldCamera
        {
            get
            {
                return DorsaVelRoot.Inst.Camera;
            }
        }

        /// <summary>
        /// These static pass-throughs act on Unity's canvas system as a whole, not on this
        /// instance.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
            Canvas.ForceUpdateCanvases();
        }

        public static Material GetDefaultCanvasMaterial()
        {
            return Canvas.GetDefaultCanvasMaterial();
        }

        public static Material GetETC1SupportedCanvasMaterial()
        {
            return Canvas.GetETC1SupportedCanvasMaterial();
        }
    }
}
