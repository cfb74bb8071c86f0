/*
 * Forwards Unity drag events on a widget's GameObject to that widget's OnPointerDrag. Add reuses
 * an existing component on the object, so repeated calls rebind instead of stacking, and drags
 * arriving before a binding are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace DorsaVel
{
    public class DorsaVelDragComponent : MonoBehaviour, IDragHandler
    {
        [System.NonSerialized]
        DorsaVelRect m_Widget;
        public static void Add(DorsaVelRect gui)
        {
            var script = gui.CachedObj.GetComponent<DorsaVelDragComponent>();
            if (script == null)
            {
                script = gui.CachedObj.AddComponent<DorsaVelDragComponent>();
            }
            script.m_Widget = gui;
        }
        public void OnDrag(PointerEventData eventData)
        {
            if(m_Widget != null)
            {
                m_Widget.OnPointerDrag(eventData);
            }
        }
    }
}
