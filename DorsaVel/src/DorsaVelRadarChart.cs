/*
 * Exposes a serialized radar chart widget through a wrapper component. Every chart property getter
 * and setter forwards straight to m_Widget, and both graphic overrides hand that same widget to
 * the base class, so masking and graphic handling act on that one object. The wrapper keeps no
 * chart state of its own.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DorsaVel
{
    public class DorsaVelRadarChart : DorsaVelMaskableGraphic
    {
        [SerializeField]
        private GUIRadarChart m_Widget;
        internal GUIRadarChart _RadarChart{get{return m_Widget;}}

        /// <summary>
        /// Returning the widget here requires GUIRadarChart to be usable as a MaskableGraphic.
        /// </summary>
        protected override MaskableGraphic MaskableGraphicComp
        {
            get { 
                return m_Widget;
            }
        }
        /// <summary>
        /// This is the same object as MaskableGraphicComp, so both overrides always refer to one
        /// graphic.
        /// </summary>
        protected override Graphic GraphicsComp
        {
            get
            {
                return m_Widget;
            }
        }

        public bool IsFill
        {
            get
            {
                return m_Widget.IsFill;
            }
            set
            {
                m_Widget.IsFill = value;
            }
        }

        public float FillPercent
        {
            get
            {
                return m_Widget.FillPercent;
            }
            set
            {
                m_Widget.FillPercent = value;
            }
        }

        /// <summary>
        /// Passes the array reference through unchanged in both directions, so any copying is up to
        /// the widget.
        /// </summary>
        public float[] Values
        {
            get
            {
                return m_Widget.Values;
            }
            set
            {
                m_Widget.Values = value;
            }
        }

        public float AngleOffset
        {
            get
            {
                return m_Widget.AngleOffset;
            }
            set
            {
                m_Widget.AngleOffset = value;
            }
        }

        public bool UseStateLine
        {
            get
            {
                return m_Widget.UseStateLine;
            }
            set
            {
                m_Widget.UseStateLine = value;
            }
        }

        public Color LineColor
        {
            get
            {
                return m_Widget.LineColor;
            }
            set
            {
                m_Widget.LineColor = value;
            }
        }

        public float LineWidth
        {
            get
            {
                return m_Widget.LineWidth;
            }
            set
            {
                m_Widget.LineWidth = value;
            }
        }

        public float LineLength
        {
            get
            {
                return m_Widget.LineLength;
            }
            set
            {
                m_Widget.LineLength = value;
            }
        }

    }

}
