/*
 * Paints text with a vertical two-colour gradient by recolouring each quad of the UI mesh: the top
 * two vertices of each glyph quad get the top colour, the bottom two get the bottom colour.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/TextGradient")]
public class TextGradient : BaseMeshEffect {
    [SerializeField]
    private Color32 m_TopColor = Color.white;
    [SerializeField]
    private Color32 m_BottomColor = Color.white;

    private float bottomY;
    private float topY;
    private float centerY;

    private UIVertex m_UIVertex = new UIVertex();

    private int tmp;
    private int count;
    protected TextGradient() { }

    public override void ModifyMesh(VertexHelper vertexList) {
        if (!IsActive()) return;

        count = vertexList.currentVertCount;
        // At least one full quad of four vertices is needed before anything is recoloured.
        if (count > 3) {
            for (int i = 0; i < count; i++) {
                vertexList.PopulateUIVertex(ref m_UIVertex, i);
                // i & 3 is the vertex's index within its quad. Indices 0 and 1 are the quad's top
                // edge in Unity's text meshes, so vertex 5 (index 1 of the second glyph) gets the
                // top colour and vertex 6 the bottom colour.
                tmp = i & 3;
                if (tmp == 0 || tmp == 1)
                    m_UIVertex.color = m_TopColor;
                else
                    m_UIVertex.color = m_BottomColor;
                vertexList.SetUIVertex(m_UIVertex, i);

            }
        }
    }
}
