/*
 * Defines integer event type ids, payload classes for update, drag and press events, and a
 * bindable handler base class. Set binds an event: it clears any previous binding, stores the
 * handler with its widget, argument and float parameter, enables it and runs the subclass's Init.
 * Dispatching code calls the virtual OnPress, OnClick, OnDrag and Update hooks, which do nothing
 * by default, and subclasses forward to Call. DorsaVelOnPress forwards presses and releases, while
 * DorsaVelOnButton also rescales the widget while it is pressed.
 */
using UnityEngine;
using System;
namespace DorsaVel
{
    public static class DorsaVelEventType
    {
        public static readonly int OnPress = 0;
        public static readonly int OnButton = 1;
        public static readonly int OnClick = 2;
        public static readonly int OnDrag = 3;
        public static readonly int OnUpdate = 4;
        public static readonly int OnTime = 5;
        /// <summary>
        /// Max is one past the highest id, so it can size per-type arrays.
        /// </summary>
        public static readonly int Max = 6;
    }
    public class DorsaVelEventData
    {
       

    }
    public class DorsaVelUpdateData : DorsaVelEventData
    {
        public float deltaTime;
        public DorsaVelUpdateData(float deTime)
        {
            deltaTime = deTime;
        }
    }
    public class DorsaVelDragData : DorsaVelEventData
    {
        public Vector2 pos;
        public Vector2 delta;
        public DorsaVelDragData(Vector2 p,Vector2 d)
        {
            pos = p;
            delta = d;
        }
    }
    public class DorsaVelPressData : DorsaVelEventData
    {
        public Vector2 pos;
        public bool isPress;
        public DorsaVelPressData(Vector2 p,bool isP)
        {
            pos = p;
            isPress = isP;
        }
    }
    public class DorsaVelEvent
    {
        public bool Enabled
        {
            get
            {
                return m_Enable;
            }
            set
            {
                m_Enable = value;
            }
        }
        /// <summary>
        /// param defaults to -1; for DorsaVelOnButton, any value not above zero turns press scaling
        /// off.
        /// </summary>
        public void Set(Action<DorsaVelRect,object, DorsaVelEventData> handle, DorsaVelRect widget = null, object argument = null, float param = -1)
        {
            Destroy();
            m_Argument = argument;
            m_CallFunc = handle;
            m_Param = param;
            m_Widget = widget;
            Enabled = true;
            Init();
        }
        /// <summary>
        /// Does nothing when no handler is bound; Enabled is not checked here.
        /// </summary>
        public void Call(DorsaVelEventData arg)
        {
            if(m_CallFunc!= null)
            {
                m_CallFunc(m_Widget, m_Argument, arg);
            }            
        }
        protected virtual void Init()
        {

        }
        public virtual void Destroy()
        {
            m_Argument = null;
            m_CallFunc = null;
            m_Widget = null;
            m_Param = -1;
            Enabled = false;
        }

        public virtual void OnPress(DorsaVelPressData data)
        {

        }

        public virtual void OnClick(DorsaVelPressData data)
        {

        }
        public virtual void OnDrag(DorsaVelDragData data)
        {

        }
        public virtual void Update()
        {

        }

        protected object m_Argument = null;
        protected float m_Param = -1;
        protected DorsaVelRect m_Widget = null;
        private bool m_Enable = false;
        Action<DorsaVelRect,object, DorsaVelEventData> m_CallFunc;

    }

    public class DorsaVelOnPress : DorsaVelEvent
    {
        protected override void Init()
        {
        }
        public override void OnPress(DorsaVelPressData arg)
        {
            // Presses and releases both arrive here; an event with no bound widget ignores them.
            if (m_Widget == null) return;
            Call(arg);
        }
    }
    public class DorsaVelOnButton : DorsaVelEvent
    {
        public override void Destroy()
        {
            base.Destroy();
            m_initScale = Vector3.one;
        }
        /// <summary>
        /// Runs from Set after m_Widget is assigned, so Set on this type needs a non-null widget;
        /// the scale captured here is what release and click restore.
        /// </summary>
        protected override void Init()
        {
            m_initScale = m_Widget.CachedTran.localScale;
        }
        public override void OnPress(DorsaVelPressData arg)
        {
            if (m_Widget == null) return;
            if (arg.isPress)
            {
                // m_Param multiplies the current scale: 0.9 on a widget at (1,1,1) gives
                // (0.9,0.9,1), and z is always set to 1.
                if (m_Param > 0)
                {
                    float scale = m_Param;
                    m_Widget.LocalScale = new Vector3(m_Widget.CachedTran.localScale.x * scale, m_Widget.CachedTran.localScale.y * scale, 1);
                }

            }
            else
            {
                if(m_Param > 0)
                {
                    m_Widget.LocalScale = m_initScale;
                }
             
            }
        }

        /// <summary>
        /// A click restores the bound scale before the handler runs, so the handler sees the
        /// unpressed size.
        /// </summary>
        public override void OnClick(DorsaVelPressData data)
        {
            if (m_Widget != null)
            {
                if (m_Param > 0)
                {
                    m_Widget.LocalScale = m_initScale;
                }
                Call(data);
            }
        }

        Vector3 m_initScale = Vector3.one;
    }

}
