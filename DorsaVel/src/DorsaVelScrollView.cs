using UnityEngine;

namespace DorsaVel
{
    /// <summary>
    /// Wraps a GUIScrollRect; ScrollViewItem forwards its items' drags to it.
    /// </summary>
    public class DorsaVelScrollView : DorsaVelRect
    {
        [SerializeField]
        GUIScrollRect m_Widget;

        internal GUIScrollRect _ScrollView
        {
            get
            {
                return m_Widget;
            }
        }
    }
}
