using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DorsaVel
{
    /// <summary>
    /// The base of every widget. Keeps one event per DorsaVelEventType and passes Unity's pointer
    /// input and Update to the enabled ones; each event answers only what its class overrides.
    /// </summary>
    public class DorsaVelRect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Indexed by DorsaVelEventType, so the order follows the ids 0 to 5.
        /// </summary>
        static readonly Func<DorsaVelEvent>[] m_EventMakers =
        {
            () => new DorsaVelOnPress(),
            () => new DorsaVelOnButton(),
            () => new DorsaVelOnClick(),
            () => new DorsaVelOnDrag(),
            () => new DorsaVelOnUpdate(),
            () => new DorsaVelOnTime(),
        };

        [NonSerialized]
        GameObject m_CachedObj;
        [NonSerialized]
        RectTransform m_CachedTran;
        [NonSerialized]
        DorsaVelEvent[] m_Events = new DorsaVelEvent[DorsaVelEventType.Max];

        public GameObject CachedObj
        {
            get
            {
                if (m_CachedObj == null) m_CachedObj = gameObject;
                return m_CachedObj;
            }
        }

        public RectTransform CachedTran
        {
            get
            {
                if (m_CachedTran == null) m_CachedTran = GetComponent<RectTransform>();
                return m_CachedTran;
            }
        }

        public string Name
        {
            get
            {
                return CachedObj.name;
            }
            set
            {
                CachedObj.name = value;
            }
        }

        public Vector2 SizeDelta
        {
            get
            {
                return CachedTran.sizeDelta;
            }
            set
            {
                CachedTran.sizeDelta = value;
            }
        }

        public Vector3 LocalScale
        {
            get
            {
                return CachedTran.localScale;
            }
            set
            {
                CachedTran.localScale = value;
            }
        }

        public bool Activity
        {
            get
            {
                return CachedObj.activeSelf;
            }
            set
            {
                CachedObj.SetActive(value);
            }
        }

        public virtual bool RaycastTarget
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual void SetAllDirty()
        {
        }

        public virtual void SetNativeSize()
        {
        }

        /// <summary>
        /// The root UI's size grown by addSize on both sides.
        /// </summary>
        public virtual void SetFullSize(int addSize = 0)
        {
            SizeDelta = DorsaVelManager.GuiRoot.Size + Vector2.one * addSize;
        }

        /// <summary>
        /// Destroys the widget's object at once, as DorsaVelMoudle.Destroy does.
        /// </summary>
        public void Destroy()
        {
            GameObject.DestroyImmediate(CachedObj);
        }

        internal virtual void OnToMoudleEditor()
        {
        }

        internal virtual void OnToMoudleResources()
        {
        }

        internal virtual void OnMoudleInit()
        {
        }

        internal virtual bool IsCanvas
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Binds handle for one DorsaVelEventType, replacing that type's previous binding. param is
        /// the press scale for OnButton and the interval in seconds for OnUpdate and OnTime.
        /// </summary>
        public void SetEvent(int eventType, Action<DorsaVelRect, object, DorsaVelEventData> handle, object argument = null, float param = -1)
        {
            if (m_Events[eventType] == null) m_Events[eventType] = m_EventMakers[eventType]();
            m_Events[eventType].Set(handle, this, argument, param);
            // Drags reach a widget only through the forwarder on its object.
            if (eventType == DorsaVelEventType.OnDrag) DorsaVelDragComponent.Add(this);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPress(new DorsaVelPressData(eventData.position, true));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnPress(new DorsaVelPressData(eventData.position, false));
        }

        void OnPress(DorsaVelPressData data)
        {
            foreach (var item in m_Events)
            {
                if (item != null && item.Enabled) item.OnPress(data);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var data = new DorsaVelPressData(eventData.position, false);
            foreach (var item in m_Events)
            {
                if (item != null && item.Enabled) item.OnClick(data);
            }
        }

        public void OnPointerDrag(PointerEventData eventData)
        {
            var data = new DorsaVelDragData(eventData.position, eventData.delta);
            foreach (var item in m_Events)
            {
                if (item != null && item.Enabled) item.OnDrag(data);
            }
        }

        void Update()
        {
            foreach (var item in m_Events)
            {
                if (item != null && item.Enabled) item.Update();
            }
        }
    }
}
