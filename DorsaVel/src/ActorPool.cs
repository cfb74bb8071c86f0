/*
 * Keeps one hidden template GameObject per asset name and hands out fresh clones of it. Pop asks
 * DorsaVelManager.Operator to load a missing asset, instantiates it once as a template under an
 * inactive "_ActorPool" root, and then clones that template for the caller; later calls for the
 * same name skip the load. If the load callback has not run by the time LoadAsset returns, that
 * Pop call returns null. CheckClear trims the cache toward MAX_PREFAB_COUNT by evicting the least
 * recently popped unpinned templates, while Clean destroys every template. All state is static and
 * shared by every caller.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public static class ActorPool
    {
        /// <summary>
        /// Cache entry holding the template object, its asset name, the Time.time of the last Pop
        /// that cloned it, and a pin flag that keeps CheckClear from evicting it.
        /// </summary>
        class ItemCached
        {
            public string name;
            public GameObject obj;
            public float lastGetTime;
            public bool isNoDelete;

            /// <summary>
            /// Sorts ascending by lastGetTime, so after sorting the longest-unused templates come
            /// first and are evicted first.
            /// </summary>
            public static int ComparerTo(ItemCached self, ItemCached other)
            {
                return self.lastGetTime.CompareTo(other.lastGetTime);
            }

            public ItemCached(string _name,GameObject _obj)
            {
                name = _name;
                obj = _obj;
                isNoDelete = false;
                lastGetTime = 0;
            }
        }

        /// <summary>
        /// Cache size above which CheckClear evicts; Pop itself never checks it.
        /// </summary>
        static readonly int MAX_PREFAB_COUNT = 10;
        static readonly Type m_CachedType = typeof(GameObject);
        static Dictionary<string, ItemCached> m_Cached = new Dictionary<string, ItemCached>();
        /// <summary>
        /// Scratch list reused by CheckClear so that it does not allocate on each pass; it is
        /// cleared after any pass that fills it.
        /// </summary>
        static List<ItemCached> m_TmpList = new List<ItemCached>();
        /// <summary>
        /// Parent of all templates, created on the first successful load. Because it is inactive,
        /// the templates under it stay inactive in the hierarchy.
        /// </summary>
        static Transform m_CachedRoot;

        public static GameObject Pop(string name, bool state=false)
        {
            ItemCached prefab = null;
            // The callback writes into the captured local prefab, so the clone below happens in
            // this same call only if the loader invokes the callback before returning.
            if (!m_Cached.TryGetValue(name, out prefab) || prefab == null)
            {
                DorsaVelManager.Operator.LoadAsset(name, "Actor/"+name, m_CachedType, (n, obj) =>
                {
                    // The ContainsKey check keeps a second completed load for the same name from
                    // replacing a template that is already cached.
                    if (obj != null && !m_Cached.ContainsKey(name))
                    {
                        prefab = new ItemCached(name, GameObject.Instantiate(obj as GameObject));
                        if (m_CachedRoot == null)
                        {
                            GameObject root = new GameObject("_ActorPool");
                                    root.SetActive(false);
                                    if (Application.isPlaying) GameObject.DontDestroyOnLoad(root);
                            m_CachedRoot = root.transform;
                                }
                        DorsaVelManager.ChangeParent(prefab.obj.transform,m_CachedRoot);
                        prefab.obj.name = name;
                        m_Cached[name] = prefab;
                    }
                });
            }
            if (prefab != null && prefab.obj!=null)
            {
                // Each Pop overwrites the pin flag, so the most recent caller decides whether the
                // template survives CheckClear; a default call unpins a template that was pinned
                // earlier.
                prefab.isNoDelete = state;
                prefab.lastGetTime = Time.time;
                prefab.name = name;
                // The caller receives a clone, and the template stays under the root for the next
                // request.
                GameObject obj = GameObject.Instantiate(prefab.obj);
                obj.name = name;
                return obj;
            }
            return null;
        }

        public static void Clean()
        {
            // The root object itself is kept, and later Pops reuse it.
            if (m_Cached.Count > 0)
            {
                foreach (var tmp in m_Cached)
                {
                    if (tmp.Value != null && tmp.Value.obj != null) GameObject.DestroyImmediate(tmp.Value.obj);
                }
                m_Cached.Clear();
            }
        }

        public static void CheckClear()
        {
            // Example: with 13 entries, more is 3. If 5 of them are unpinned, they are sorted and
            // the 3 oldest are destroyed, leaving 10. If only 2 are unpinned, both are destroyed
            // and 11 remain.
            if (m_Cached.Count > MAX_PREFAB_COUNT)
            {
                int more = m_Cached.Count - MAX_PREFAB_COUNT;
                foreach (var tmp in m_Cached)
                {
                    if(!tmp.Value.isNoDelete) m_TmpList.Add(tmp.Value);
                }
                int count = m_TmpList.Count;
                // If every entry is pinned, nothing is evicted and an error is logged instead.
                if (count > 0)
                {
                    // When there are no more unpinned entries than need removing, all of them go
                    // and the sort is skipped.
                    if (count <= more)
                    {
                        foreach (var tmp in m_TmpList)
                        {
                            if (tmp.obj != null) GameObject.DestroyImmediate(tmp.obj);
                            // The entry is removed by its name, which Pop keeps equal to its
                            // dictionary key.
                            m_Cached.Remove(tmp.name);
                        }
                    }
                    else
                    {
                        m_TmpList.Sort(ItemCached.ComparerTo);
                        foreach (var tmp in m_TmpList)
                        {
                            if (more <= 0) break;
                            if (tmp.obj != null) GameObject.DestroyImmediate(tmp.obj);
                            m_Cached.Remove(tmp.name);
                            more--;
                        }
                    }
                    m_TmpList.Clear();
                }
                else Debug.LogError("Too more to no delete!!!");
            }
        }
    }
}
