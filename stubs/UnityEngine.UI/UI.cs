// A plain stand-in for Unity's UI package, not Unity itself: graphics rebuild their geometry as
// Unity's do (OnPopulateMesh into a VertexHelper, then the mesh effects on the same object) and
// keep it where it can be read, but nothing is drawn. Text lays each glyph out as a plain square.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void Invoke() { foreach (var call in m_Calls.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Verts.Count; } }
        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        internal void FillMesh(List<UIVertex> verts, List<int> indices)
        {
            verts.Clear(); verts.AddRange(m_Verts);
            indices.Clear(); indices.AddRange(m_Indices);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [field: SerializeField] public bool raycastTarget { get; set; } = true;
        [NonSerialized] bool m_VertsDirty = true;

        /// <summary>The geometry of the last rebuild, in place of the mesh Unity hands its renderer.</summary>
        public List<UIVertex> BuiltVertices { get; } = new List<UIVertex>();
        public List<int> BuiltIndices { get; } = new List<int>();

        public Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual Material defaultMaterial { get { return Canvas.GetDefaultCanvasMaterial(); } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return Texture2D.whiteTexture; } }

        public virtual void SetAllDirty() { SetVerticesDirty(); }
        public virtual void SetVerticesDirty() { m_VertsDirty = true; }

        /// <summary>What Unity's canvas does before it draws a graphic that changed.</summary>
        public void Rebuild()
        {
            if (!m_VertsDirty) return;
            m_VertsDirty = false;
            UpdateGeometry();
            UpdateMaterial();
        }

        protected virtual void UpdateMaterial() { }

        protected virtual void UpdateGeometry()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var effect in gameObject.m_Components.OfType<BaseMeshEffect>()) effect.ModifyMesh(vh);
            vh.FillMesh(BuiltVertices, BuiltIndices);
        }

        // The rect as one quad in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var half = rectTransform.sizeDelta / 2;
            vh.AddVert(new Vector3(-half.x, -half.y, 0), color, new Vector2(0, 0));
            vh.AddVert(new Vector3(-half.x, half.y, 0), color, new Vector2(0, 1));
            vh.AddVert(new Vector3(half.x, half.y, 0), color, new Vector2(1, 1));
            vh.AddVert(new Vector3(half.x, -half.y, 0), color, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>
    /// Image keeps the base single quad with UVs 0 to 1, whatever its sprite or image type. Unity's
    /// Image takes its UVs from the sprite and can slice, tile or fill.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        public override Texture mainTexture { get { return m_Sprite == null ? base.mainTexture : m_Sprite.texture; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetAllDirty(); } }
        public override Texture mainTexture { get { return m_Texture == null ? base.mainTexture : m_Texture; } }
    }

    public class Text : MaskableGraphic
    {
        const float GlyphSize = 14;
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;

        public string text { get { return m_Text; } set { m_Text = value; SetVerticesDirty(); } }
        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }

        // One quad a visible glyph, corners in the order Unity's text generator gives them: top
        // left, top right, bottom right, bottom left.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Glyphs are laid out even when no font is set, and fontSize, alignment and wrapping
            // are ignored. Unity's Text builds no vertices when font is null.
            var half = rectTransform.sizeDelta / 2;
            var lines = (m_Text ?? "").Split('\n');
            for (int row = 0; row < lines.Length; row++)
            {
                for (int col = 0; col < lines[row].Length; col++)
                {
                    if (char.IsWhiteSpace(lines[row][col])) continue;
                    float x = -half.x + col * GlyphSize, y = half.y - row * GlyphSize;
                    int first = vh.currentVertCount;
                    vh.AddVert(new Vector3(x, y, 0), color, new Vector2(0, 1));
                    vh.AddVert(new Vector3(x + GlyphSize, y, 0), color, new Vector2(1, 1));
                    vh.AddVert(new Vector3(x + GlyphSize, y - GlyphSize, 0), color, new Vector2(1, 0));
                    vh.AddVert(new Vector3(x, y - GlyphSize, 0), color, new Vector2(0, 0));
                    vh.AddTriangle(first, first + 1, first + 2);
                    vh.AddTriangle(first + 2, first + 3, first);
                }
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Slider : UIBehaviour
    {
        [SerializeField] float m_MaxValue = 1, m_Value;
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        /// <summary>
        /// The lower bound is always 0, as there is no minValue, and no change event is raised.
        /// Unity's Slider clamps between minValue and maxValue and invokes onValueChanged.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, 0f, m_MaxValue); } }
    }

    public class Button : UIBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        [NonSerialized] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only IsActive is checked. Unity's Button also requires the left mouse button and an
            // interactable button.
            if (IsActive()) m_OnClick.Invoke();
        }
    }

    /// <summary>Moves its content by each drag's delta while a drag goes on.</summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [NonSerialized] bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { m_Dragging = IsActive(); }
        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // Content moves by the raw delta, with no bounds, elasticity, inertia or axis locks.
            // Unity's ScrollRect places content relative to where the drag began and, by default,
            // pulls it back inside the viewport.
            if (m_Dragging && m_Content != null)
                m_Content.localPosition = (Vector2)m_Content.localPosition + eventData.delta;
        }
    }
}
