/*
 * Registers every DorsaVelRect under a GameObject as a keyed, named widget so other code can fetch
 * rects by integer key. Make walks the hierarchy and gives each rect a unique C_-prefixed name and
 * a key that stays stable across rebuilds. The serialized array is the source of truth. Cached is
 * a key-to-rect map built lazily from that array, and Make invalidates it. SelfRect and
 * HideInHierarchy act on this object and its direct children.
 */
using UnityEngine;
using System.Collections.Generic;
namespace DorsaVel
{
    public class DorsaVelCommonWidget : MonoBehaviour
    {
        [System.Serializable, SerializeField]
        public class Widget
        {
            [SerializeField]
            public int Key;
            [SerializeField]
            public string Name;
            [SerializeField]
            public DorsaVelRect Value;
           
        }

        [SerializeField]
        string m_FileName;
        [SerializeField]
        Widget[] m_Widgets;
        [System.NonSerialized]
        DorsaVelRect m_SelfRect;
        public Widget[] Widgets
        {
            get { return m_Widgets; }
        }

        /// <summary>
        /// Built on first access to Cached and reset to null by Make, so only rebuilds through Make
        /// show up in lookups.
        /// </summary>
        Dictionary<int, DorsaVelRect> m_Cached;
        public Dictionary<int, DorsaVelRect> Cached
        {
            get
            {
                if (m_Cached == null)
                {
                    if (m_Widgets != null)
                    {
                        m_Cached = new Dictionary<int, DorsaVelRect>(m_Widgets.Length);
                        foreach (var item in m_Widgets)
                        {
                            // If two entries share a key, the later one wins; a null array yields
                            // an empty map rather than null.
                            m_Cached[item.Key] = item.Value;
                        }
                    }
                    else
                    {
                        m_Cached = new Dictionary<int, DorsaVelRect>(0);
                    }
                }

                return m_Cached;
            }
        }

        /// <summary>
        /// Returns null for a key that has no entry.
        /// </summary>
        public DorsaVelRect Get(int key)
        {
            DorsaVelRect ret = null;
            Cached.TryGetValue(key, out ret);
            return ret;
        }

        public DorsaVelRect SelfRect
        {
            get
            {
                // Looked up once and then reused; if the object has no DorsaVelRect it stays null
                // and is looked up again on each access.
                if (m_SelfRect == null) m_SelfRect = this.GetComponent<DorsaVelRect>();
                return m_SelfRect;
            }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public void HideInHierarchy(bool value)
        {
            // Iterating a Transform visits direct children only, so grandchildren keep their own
            // flags.
            foreach (Transform child in this.transform)
            {
                child.gameObject.hideFlags = value? HideFlags.HideInHierarchy : HideFlags.None;
            }
        }


        /// <summary>
        /// Rebuilds the widget list from every DorsaVelRect in this object and its children, including
        /// inactive ones. Widgets already listed keep their keys; new ones are numbered above the
        /// highest existing key, so keys stay stable across rebuilds.
        /// </summary>
        public void Make(string fileName)
        {
            // Clearing the map here makes Cached rebuild from the new array on its next access.
            m_Cached = null;
            m_FileName = fileName;
            int count = 0;
            Dictionary<DorsaVelRect, int> cached = new Dictionary<DorsaVelRect, int>();
            if (m_Widgets != null && m_Widgets.Length != 0)
            {
                foreach (var item in m_Widgets)
                {
                    // Entries whose rect is gone still raise count, so their keys are never handed
                    // to new widgets.
                    if (item.Value != null)
                    {
                        cached[item.Value] = item.Key;
                    }                   
                    count = Mathf.Max(count, item.Key);
                }
            }
            // Passing true includes inactive objects, and the result also includes this object's
            // own DorsaVelRect if it has one.
            var widgets = this.gameObject.GetComponentsInChildren<DorsaVelRect>(true);
            m_Widgets = new Widget[widgets.Length];
            Dictionary<string, int> nameKeys = new Dictionary<string, int>();
            for (int i = 0; i < widgets.Length; i++)
            {
                var item = widgets[i];
                Widget widget = new Widget();
                widget.Value = item;
                // Example: a rect named "Close Button (1)" becomes "Close_Button_1" and then
                // "C_Close_Button_1".
                string name = item.Name.Replace(" ", "_").Replace("(", "").Replace(")", "");
                if (!name.StartsWith("C_")) name = "C_" + name;
                string oriName = name;
                // Example with three rects all named C_A: the first keeps C_A; the second finds
                // C_A taken, bumps its counter to 2 and becomes C_A_2; the third bumps it to 3 and
                // becomes C_A_3. If the suffixed name is itself taken, the loop repeats on that
                // name, so a clash on C_A_2 gives C_A_2_2.
                while (nameKeys.ContainsKey(name))
                {
                    int times = 1;
                    if (nameKeys.TryGetValue(name, out times))
                    {
                        times++;
                    }
                    oriName = name + '_' + times;
                    nameKeys[name] = times;
                    name = oriName;
                }
                nameKeys[name] = 1;
                // The unique name is written back to the rect itself, so the hierarchy and the
                // widget list agree.
                item.Name = name;
                // Example: if the old list held keys 1, 2 and 5, the surviving rects keep those
                // keys and two new rects get 6 and 7.
                widget.Key = cached.ContainsKey(item) ? cached[item] : ++count;
                widget.Name = name;
                m_Widgets[i] = widget;
            }
        }

        public void Destroy()
        {
            // DestroyImmediate removes the object at once, which also works outside play mode.
            GameObject.DestroyImmediate(this.gameObject);
        }

    }
}
