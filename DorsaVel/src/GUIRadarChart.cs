/*
 * Builds a UI mesh for a radar chart. Each entry of the values array gets an axis, and a rebuild
 * turns the values into a filled polygon and, if enabled, a thin quad along every axis. Every
 * property setter marks the vertices dirty, so the next rebuild picks up the change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Draws a radar chart: one axis per value, evenly spaced clockwise from straight up turned by
    /// AngleOffset degrees. A value of 1 reaches the rect's edge, scaled by FillPercent.
    /// </summary>
    public class GUIRadarChart : MaskableGraphic
    {
        [SerializeField]
        bool m_IsFill = true;
        [SerializeField]
        float m_FillPercent = 1;
        /// <summary>
        /// Values are not clamped. A value above 1 reaches past the rect's edge, and a negative one
        /// puts its vertex on the opposite side of the centre.
        /// </summary>
        [SerializeField]
        float[] m_Values = new float[0];
        [SerializeField]
        float m_AngleOffset = 0;
        [SerializeField]
        bool m_UseStateLine = false;
        [SerializeField]
        Color m_LineColor = Color.white;
        [SerializeField]
        float m_LineWidth = 1;
        /// <summary>
        /// LineLength is in rect units and is the same for every axis. It does not scale with the
        /// values, the rect size or FillPercent.
        /// </summary>
        [SerializeField]
        float m_LineLength = 100;

        public bool IsFill
        {
            get { return m_IsFill; }
            set { m_IsFill = value; SetVerticesDirty(); }
        }

        public float FillPercent
        {
            get { return m_FillPercent; }
            set { m_FillPercent = value; SetVerticesDirty(); }
        }

        public float[] Values
        {
            get { return m_Values; }
            set { m_Values = value; SetVerticesDirty(); }
        }

        public float AngleOffset
        {
            get { return m_AngleOffset; }
            set { m_AngleOffset = value; SetVerticesDirty(); }
        }

        public bool UseStateLine
        {
            get { return m_UseStateLine; }
            set { m_UseStateLine = value; SetVerticesDirty(); }
        }

        public Color LineColor
        {
            get { return m_LineColor; }
            set { m_LineColor = value; SetVerticesDirty(); }
        }

        public float LineWidth
        {
            get { return m_LineWidth; }
            set { m_LineWidth = value; SetVerticesDirty(); }
        }

        public float LineLength
        {
            get { return m_LineLength; }
            set { m_LineLength = value; SetVerticesDirty(); }
        }

        /// <summary>
        /// Gives the unit direction for axis index. Sine for x and cosine for y put angle 0
        /// straight up and make angles grow clockwise. With 4 values and no offset, index 1 is 90
        /// degrees, about (1, 0), pointing right. This divides by the array length, so it is only
        /// called once the array is known to be non-empty.
        /// </summary>
        Vector2 Axis(int index)
        {
            float angle = (m_AngleOffset + 360f * index / m_Values.Length) * Mathf.Deg2Rad;
            return new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
        }

        /// <summary>
        /// The filled polygon in the graphic's colour is a fan around the centre; each axis line is
        /// a quad LineWidth wide and LineLength long from the centre.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            // Clearing first is needed because the fan's triangles below index their vertices from
            // 0.
            toFill.Clear();
            int count = m_Values == null ? 0 : m_Values.Length;
            // A null or empty array draws nothing, which also keeps Axis from dividing by zero.
            if (count == 0) return;

            // sizeDelta is used as the rect's size, and all vertices are placed around the
            // object's origin.
            var size = rectTransform.sizeDelta;
            // The radius comes from the shorter side. A 200 by 100 rect with FillPercent 0.8 gives
            // 100 / 2 * 0.8 = 40.
            float radius = Mathf.Min(size.x, size.y) / 2 * m_FillPercent;
            if (m_IsFill)
            {
                // Vertex 0 is the centre, and the tip of axis i becomes vertex 1 + i.
                toFill.AddVert(Vector3.zero, color, Vector2.zero);
                for (int i = 0; i < count; i++)
                {
                    // The tip lies along the axis at value times radius. A value of 0.5 with
                    // radius 40 on the right-pointing axis lands at (20, 0).
                    toFill.AddVert(Axis(i) * (m_Values[i] * radius), color, Vector2.zero);
                    // Each triangle joins the centre, this tip and the next tip, even though the
                    // next tip is only added on the following pass. The modulo closes the fan:
                    // with 5 values the last triangle is (0, 5, 1).
                    toFill.AddTriangle(0, 1 + i, 1 + (i + 1) % count);
                }
            }
            // The lines are added after the fill, into the same helper. They use LineColor, not
            // the graphic's color, and ignore the values entirely.
            if (m_UseStateLine)
            {
                for (int i = 0; i < count; i++)
                {
                    var axis = Axis(i);
                    // side is the axis turned a quarter-turn clockwise and made half the line
                    // width long, so the quad straddles the axis. For the upward axis (0, 1) with
                    // width 4, side is (2, 0).
                    var side = new Vector2(axis.y, -axis.x) * (m_LineWidth / 2);
                    var end = axis * m_LineLength;
                    // Indices start after whatever the fill already added, so both parts share one
                    // vertex list without clashing.
                    int first = toFill.currentVertCount;
                    toFill.AddVert(side * -1, m_LineColor, Vector2.zero);
                    toFill.AddVert(side, m_LineColor, Vector2.zero);
                    toFill.AddVert(end + side, m_LineColor, Vector2.zero);
                    toFill.AddVert(end - side, m_LineColor, Vector2.zero);
                    toFill.AddTriangle(first, first + 1, first + 2);
                    toFill.AddTriangle(first + 2, first + 3, first);
                }
            }
        }
    }
}
