// A plain stand-in for Unity's event system, not Unity itself: pointer events sent by
// ExecuteEvents, and a raycast against the UI graphics' rectangles.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);

        /// <summary>Calls every active, enabled handler of that kind on the object.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.m_Components.Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToList();
            foreach (var handler in handlers) functor(handler, eventData);
            return handlers.Count > 0;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        void Awake() { current = this; }

        /// <summary>
        /// The active, enabled graphics with raycastTarget whose rectangle holds the point, topmost
        /// first: the screen is mapped onto the root canvas, and each rectangle is centred on its
        /// position through its parents.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = new List<(int order, int depth, GameObject go)>();
            int depth = 0;
            foreach (var root in Scene.Objects().Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
                Walk(root.transform, eventData.position, hits, ref depth);
            // Results are ordered only by the nearest canvas's sortingOrder, then by walk order.
            // Unity's sort also weighs the raycaster, the sorting layer and the depth the canvas
            // gives each graphic.
            raycastResults.AddRange(hits.OrderByDescending(h => h.order).ThenByDescending(h => h.depth).Select(h => new RaycastResult { gameObject = h.go }));
        }

        static void Walk(Transform t, Vector2 screen, List<(int, int, GameObject)> hits, ref int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            depth++;
            var graphic = t.GetComponent<Graphic>();
            if (graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget && t is RectTransform rect)
            {
                Canvas rootCanvas = null, nearest = null;
                var chain = new List<Transform>();
                int below = 0;
                for (var p = t; p != null; p = p.parent)
                {
                    var canvas = p.GetComponent<Canvas>();
                    if (canvas != null) { rootCanvas = canvas; nearest = nearest ?? canvas; below = chain.Count; }
                    chain.Add(p);
                }
                chain.RemoveRange(below, chain.Count - below);
                if (rootCanvas != null)
                {
                    var size = ((RectTransform)rootCanvas.transform).sizeDelta;
                    var point = new Vector2((screen.x / Screen.width - 0.5f) * size.x, (screen.y / Screen.height - 0.5f) * size.y);
                    Vector2 centre = Vector2.zero, scale = Vector2.one;
                    for (int i = chain.Count - 1; i >= 0; i--)
                    {
                        centre += Vector2.Scale(scale, chain[i].localPosition);
                        scale = Vector2.Scale(scale, chain[i].localScale);
                    }
                    // Each rect is taken as centred on its position, ignoring pivot, anchors and
                    // rotation. Unity's GraphicRaycaster tests the rect's real corners.
                    var half = Vector2.Scale(rect.sizeDelta, scale) / 2;
                    if (point.x >= centre.x - half.x && point.x <= centre.x + half.x && point.y >= centre.y - half.y && point.y <= centre.y + half.y)
                        hits.Add((nearest.sortingOrder, depth, t.gameObject));
                }
            }
            foreach (Transform child in t) Walk(child, screen, hits, ref depth);
        }
    }
}
