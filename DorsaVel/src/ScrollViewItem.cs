/*
 * Relays drag events that land on an item inside a scroll view to the view's underlying scroll
 * rect. Because the item implements these handlers itself, the event system delivers drags to it,
 * and this relay is what lets a drag on an item still scroll the view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DorsaVel
{
    public class ScrollViewItem : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [System.NonSerialized]
        DorsaVelScrollView m_Widget;

        /// <summary>
        /// Reuses a component already on the object and rebinds it to the given view, so calling
        /// Add again only changes the target.
        /// </summary>
        public static ScrollViewItem Add(DorsaVelRect gui, DorsaVelScrollView view)
        {
            ScrollViewItem item = gui.CachedObj.GetComponent<ScrollViewItem>();
            if (item == null)
            {
                item = gui.CachedObj.AddComponent<ScrollViewItem>();
            }
            item.m_Widget = view;
            return item;
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // If no view is bound, the event is dropped.
            if (m_Widget != null) m_Widget._ScrollView.OnInitializePotentialDrag(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (m_Widget != null) m_Widget._ScrollView.OnBeginDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_Widget != null) m_Widget._ScrollView.OnEndDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_Widget != null) m_Widget._ScrollView.OnDrag(eventData);
        }
    }
}
