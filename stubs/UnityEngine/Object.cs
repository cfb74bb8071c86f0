// A plain stand-in for the Unity engine's object model, not Unity itself: objects, components,
// transforms, Instantiate with Unity's serialization rules, Destroy, and the player loop that the
// host drives one frame at a time. Only what the game's scripts call is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public HideFlags hideFlags { get; set; }

        // A destroyed object compares equal to null, as Unity's do.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed, bNull = b is null || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return (T)(Object)Scene.Clone(go);
            // A component is copied alone here, still pointing at the original's game object,
            // unlike Unity, which clones the component's whole game object and returns the
            // matching component of the copy.
            var copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        public static void Destroy(Object obj, float t = 0f) { Scene.DestroyLater(obj, Time.time + t); }
        public static void DestroyImmediate(Object obj) { Scene.DestroyNow(obj); }

        // There is one scene and no scene loads, so every object already outlives them.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Component
        {
            return Scene.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_IsAsset;
        internal bool m_ActiveSelf = true;

        public int layer { get; set; }
        public Transform transform { get { return (Transform)m_Components[0]; } }

        public GameObject() : this("GameObject") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Components.Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            m_Components[0].m_GameObject = this;
            Scene.s_Objects.Add(this);
            foreach (var type in components.Where(c => !typeof(Transform).IsAssignableFrom(c))) AddComponent(type);
        }

        public bool activeSelf { get { return m_ActiveSelf; } }
        // A prefab that the host registered is an asset, never active in the scene.
        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return m_ActiveSelf && !m_Destroyed && (parent == null ? !m_IsAsset : parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            m_ActiveSelf = value;
            // Activation sends only Awake here, and only to components not yet awoken. Unity also
            // sends OnEnable as an object turns active and OnDisable as it turns inactive. In this
            // stub neither message is ever sent, not even by the enabled setter.
            Scene.Awaken(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Serialization.FillSerializable(component);
            component.m_GameObject = this;
            m_Components.Add(component);
            Scene.Awaken(this);
            return component;
        }

        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_Components.OfType<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, list, includeInactive);
        }

        public static GameObject Find(string name)
        {
            // Only the whole name is matched in this stub. Unity also accepts a path with slashes,
            // naming a parent and its child, and follows it down the hierarchy.
            return Scene.Objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Started;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Transform parent { get { return m_Parent; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }

        // The stand-in keeps the local layout either way, which is all the scripts ask of it.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Attach(parent);
            Scene.Awaken(gameObject);
        }

        internal void Attach(Transform parent)
        {
            if (m_Parent is not null) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent is not null) parent.m_Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The host's side of the player loop, which Unity runs by itself: one call runs one frame.
    /// </summary>
    public static class HostLoop
    {
        /// <summary>
        /// Start for what has not started, then Update, then the destroys that are due; the next
        /// frame's time is deltaTime later.
        /// </summary>
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            if (Scene.s_FrameCount++ > 0) Time.time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (var b in Scene.Behaviours().Where(b => !b.m_Started).ToList())
            {
                if (!b.isActiveAndEnabled) continue;
                b.m_Started = true;
                Scene.Send(b, "Start");
            }
            foreach (var b in Scene.Behaviours().Where(b => b.m_Started).ToList())
            {
                // Only Start and Update run each frame here. Unity's loop also sends LateUpdate
                // after every Update, which this stub never calls.
                if (b.isActiveAndEnabled) Scene.Send(b, "Update");
            }
            Scene.RunDueDestroys();
        }

        /// <summary>
        /// Starts the player anew: every scene object goes, time is back at 0 and the log has no
        /// listeners. Assets and registered prefabs stay.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in Scene.Objects().Where(g => !g.m_IsAsset && g.transform.parent == null).ToList()) Scene.DestroyNow(go);
            Scene.s_Pending.Clear();
            Scene.s_FrameCount = 0;
            Time.time = 0;
            Application.ClearLogListeners();
        }
    }

    static class Scene
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, float>> s_Pending = new List<KeyValuePair<Object, float>>();
        internal static int s_FrameCount;
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Objects() { return s_Objects.Where(g => !g.m_Destroyed); }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<MonoBehaviour>());
        }

        // Unity's messages are private methods found by name, down to the first class declaring one.
        internal static void Send(Component target, string message)
        {
            var key = (target.GetType(), message);
            if (!s_Messages.TryGetValue(key, out var method))
            {
                for (var t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[key] = method;
            }
            method?.Invoke(target, null);
        }

        // Awake runs once per component, when its object is first active in the scene.
        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToList())
            {
                if (c.m_Awoken || c.m_Destroyed) continue;
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            foreach (Transform child in go.transform) Awaken(child.gameObject);
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map) Serialization.CopyFields(pair.Key, pair.Value, map);
            Awaken(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, original.transform.GetType()) { layer = original.layer, hideFlags = original.hideFlags };
            copy.m_ActiveSelf = original.activeSelf;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.m_Components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.m_GameObject = copy;
                copy.m_Components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in original.transform) CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        internal static void DestroyLater(Object obj, float due)
        {
            if (obj is not null) s_Pending.Add(new KeyValuePair<Object, float>(obj, due));
        }

        internal static void RunDueDestroys()
        {
            var due = s_Pending.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due)
            {
                s_Pending.Remove(p);
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.transform.Attach(null);
                // No OnDestroy message is sent here, unlike Unity, which sends OnDestroy to the
                // behaviours that had awoken.
                foreach (var c in go.m_Components) c.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // A Transform can be removed here, which leaves some other component first in the
                // list. Unity refuses to destroy a Transform and logs an error instead.
                c.gameObject.m_Components.Remove(c);
            }
            obj.m_Destroyed = true;
        }
    }

    /// <summary>
    /// Unity's serialization rules as Instantiate and AddComponent apply them: public or
    /// [SerializeField] fields, not [NonSerialized] ones, are copied; references into the copied
    /// hierarchy point at their copies; a [Serializable] class field is never null.
    /// </summary>
    static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
                        yield return f;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return IsSerializable(t.GetElementType());
            // Any struct counts as serialized here. Unity serializes a custom struct only when it
            // is marked [Serializable], apart from its own built-in types such as Vector3.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType || IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void FillSerializable(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
                if (IsSerializableClass(f.FieldType) && f.GetValue(target) == null)
                    f.SetValue(target, Activator.CreateInstance(f.FieldType, true));
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(source.GetType())) f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map));
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }
            if (IsSerializableClass(type))
            {
                var copy = Activator.CreateInstance(type, true);
                if (value != null) CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
