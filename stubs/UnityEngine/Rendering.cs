// A plain stand-in for Unity's rendering components, not Unity itself: they keep their values and
// draw nothing. Canvas.ForceUpdateCanvases rebuilds the UI graphics' meshes, as Unity's does.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Draws nothing and leaves targetTexture as it was, unlike Unity's Render, which renders
        /// the camera's view into its target.
        /// </summary>
        public void Render() { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [System.Flags]
    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    public class Canvas : Behaviour
    {
        static readonly Material s_DefaultMaterial = new Material { name = "Default UI Material" };
        static readonly Material s_ETC1Material = new Material { name = "Default UI ETC1 Material" };

        [field: SerializeField] public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public int cachedSortingLayerValue { get { return 0; } }
        [field: SerializeField] public float normalizedSortingGridSize { get; set; } = 0.1f;
        [field: SerializeField] public bool overridePixelPerfect { get; set; }
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public bool pixelPerfect { get; set; }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        [field: SerializeField] public float planeDistance { get; set; } = 100;
        [field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100;
        [field: SerializeField] public RenderMode renderMode { get; set; }
        public int renderOrder { get { return 0; } }
        [field: SerializeField] public float scaleFactor { get; set; } = 1;
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public int targetDisplay { get; set; }

        public static void ForceUpdateCanvases()
        {
            foreach (var graphic in Scene.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<Graphic>()).ToList())
                graphic.Rebuild();
        }

        public static Material GetDefaultCanvasMaterial() { return s_DefaultMaterial; }
        public static Material GetETC1SupportedCanvasMaterial() { return s_ETC1Material; }
    }

    public class CanvasGroup : Behaviour { }

    public class Renderer : Component
    {
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5, m_StartDelay, m_StartLifetime = 5;

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true here until Stop. In Unity it turns false once a non-looping system
        /// has finished, and Play also starts the child systems.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        /// <summary>Writes through to its system, as Unity's module does.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public float startDelayMultiplier { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
            public float startLifetimeMultiplier { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
        }
    }
}
