/*
 * Hosts one effect object, cloned from ActorPool, inside a DorsaVelRect and drives it. LoadEffect
 * parents the clone under this rect, copies the sorting layer and order of the nearest
 * DorsaVelCanvas ancestor onto the clone's renderers and nested canvases, and can stretch its
 * particle timings to fit a given play time. The Skeleton members all find a SkeletonGraphic on
 * the effect root through SkeletonGetGraphic. When there is no effect or no such component, they
 * return null or white, or do nothing. DestroyEffect and the two module-switch hooks destroy the
 * effect immediately.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

namespace DorsaVel
{
    public class DorsaVelActor : DorsaVelRect
    {
        /// <summary>
        /// This is the only reference to the current clone. After DestroyImmediate, Unity's
        /// overloaded null check treats it as null, so the guards below see the effect as gone.
        /// </summary>
        [NonSerialized]
        GameObject m_EffectCachedObj;

        /// <summary>
        /// addSize is ignored here: the rect gets a zero sizeDelta and a uniform scale of 100.
        /// </summary>
        public override void SetFullSize(int addSize = 0)
        {
            CachedTran.sizeDelta = Vector2.zero;
            CachedTran.localScale = Vector3.one * 100;
        }

        /// <summary>
        /// For an actor, native size is the same as full size.
        /// </summary>
        public override void SetNativeSize()
        {
            SetFullSize(0);
        }

        /// <summary>
        /// LoadEffect overwrites the reference without destroying an earlier clone, so this method
        /// is the way to remove one.
        /// </summary>
        public void DestroyEffect()
        {
            if (m_EffectCachedObj != null)
            {
                GameObject.DestroyImmediate(m_EffectCachedObj);
            }
        }

        internal override void OnToMoudleEditor()
        {
            if (m_EffectCachedObj != null) GameObject.DestroyImmediate(m_EffectCachedObj);
        }

        internal override void OnToMoudleResources()
        {
            // The base handling runs first, and then the effect is dropped.
            base.OnToMoudleResources();
            if (m_EffectCachedObj != null) GameObject.DestroyImmediate(m_EffectCachedObj);
        }

        public void LoadEffect(string effectName, float playTime = 0)
        {
            // Pop returns null for a name that is unknown or not yet loaded. The reference is then
            // cleared and nothing else happens. The default state argument also unpins the pooled
            // template.
            m_EffectCachedObj = ActorPool.Pop(effectName);
            if (m_EffectCachedObj != null)
            {
                DorsaVelManager.ChangeParent(m_EffectCachedObj.transform, CachedTran);
                m_EffectCachedObj.transform.localPosition = Vector3.zero;
                m_EffectCachedObj.SetActive(true);

                //Canvas
                DorsaVelCanvas canvas = DorsaVelManager.GetComponentInParent<DorsaVelCanvas>(CachedObj.transform);
                if (canvas != null)
                {
                    // Passing true includes inactive children, so disabled parts of the effect
                    // already have the right sorting when they are enabled later.
                    Renderer[] list = m_EffectCachedObj.GetComponentsInChildren<Renderer>(true);
                    if (list != null && list.Length > 0)
                    {
                        foreach (var tmp in list)
                        {
                            tmp.sortingLayerName = canvas.SortingLayerName;
                            tmp.sortingOrder = canvas.SortingOrder;
                        }
                    }
                    Canvas[] list1 = m_EffectCachedObj.GetComponentsInChildren<Canvas>(true);
                    if (list1 != null && list1.Length > 0)
                    {
                        foreach (var tmp in list1)
                        {
                            // overrideSorting makes nested canvases use these values instead of
                            // inheriting sorting from their parent canvas.
                            tmp.overrideSorting = true;
                            tmp.sortingLayerName = canvas.SortingLayerName;
                            tmp.sortingOrder = canvas.SortingOrder;
                        }

                    }
                }

                // Example: if the largest start delay plus start lifetime across the systems is 2
                // seconds and playTime is 4, the scale is 2, so each system's duration, start
                // delay and start lifetime are doubled.
                if (playTime > 0)
                {
                    ParticleSystem[] particles = m_EffectCachedObj.GetComponentsInChildren<ParticleSystem>(true);
                    if (particles != null && particles.Length > 0)
                    {
                        float scale = GetTimeScale(particles, playTime);
                        if (scale > 0)
                        {
                            ParticleSystem.MainModule main;
                            foreach (var tmp in particles)
                            {
                                // Unity does not allow a particle system's duration to change
                                // while it is playing, so each system is stopped, changed and
                                // restarted.
                                tmp.Stop();
                                main = tmp.main;
                                main.duration *= scale;
                                main.startDelayMultiplier *= scale;
                                main.startLifetimeMultiplier *= scale;
                                tmp.Play();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns playTime divided by the largest startDelayMultiplier plus
        /// startLifetimeMultiplier among the systems. It returns 0 when that sum is not positive,
        /// which makes LoadEffect skip scaling.
        /// </summary>
        float GetTimeScale(ParticleSystem[] particles, float playTime)
        {
            if (particles.Length > 0)
            {
                float time = 0;
                foreach (var tmp in particles)
                {
                    float newTime = tmp.main.startDelayMultiplier + tmp.main.startLifetimeMultiplier;
                    if (newTime > time) time = newTime;
                }

                if (time > 0)
                {
                    return playTime / time;
                }
            }

            return 0;
        }

        /// <summary>
        /// Uses the same two loops as LoadEffect but with explicit values, and does nothing when
        /// there is no effect.
        /// </summary>
        public void SetEffectSortingLayer(string sortingLayerName, int sortingOrder)
        {
            if (m_EffectCachedObj != null)
            {
                Renderer[] list = m_EffectCachedObj.GetComponentsInChildren<Renderer>(true);
                if (list != null && list.Length > 0)
                {
                    foreach (var tmp in list)
                    {
                        tmp.sortingLayerName = sortingLayerName;
                        tmp.sortingOrder = sortingOrder;
                    }
                }
                Canvas[] list1 = m_EffectCachedObj.GetComponentsInChildren<Canvas>(true);
                if (list1 != null && list1.Length > 0)
                {
                    foreach (var tmp in list1)
                    {
                        tmp.overrideSorting = true;
                        tmp.sortingLayerName = sortingLayerName;
                        tmp.sortingOrder = sortingOrder;
                    }

                }
            }
        }

        /// <summary>
        /// Only the effect root is searched, not its children.
        /// </summary>
        public SkeletonGraphic SkeletonGetGraphic()
        {
            if (m_EffectCachedObj != null) return m_EffectCachedObj.GetComponent<SkeletonGraphic>();
            return null;
        }

        /// <summary>
        /// Reuses a BoneFollowerGraphic already on target or adds one, then binds it to the
        /// effect's skeleton and the named bone. If SetBone fails, the error is logged but the
        /// follower is still returned; the method returns null only when there is no skeleton
        /// graphic.
        /// </summary>
        public BoneFollowerGraphic SkeletonFollowerGraphic(GameObject target, string boneName, bool followBoneRotation = true, bool followSkeletonFlip = true, bool followLocalScale = false, bool followZPosition = true)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                BoneFollowerGraphic follower = target.GetComponent<BoneFollowerGraphic>();
                if (follower == null) follower = target.AddComponent<BoneFollowerGraphic>();
                follower.SkeletonGraphic = gra;
                if (!follower.SetBone(boneName))
                {
                    Debug.LogError("FollowerGraphic error!! "+Name+", obj:"+target.name);
                }
                return follower;
            }

            return null;
        }

        /// <summary>
        /// With isImmediately, the skeleton goes back to its setup pose and all tracks are cleared
        /// before the animation is set, so nothing from the previous state carries over. Otherwise
        /// the animation is set on top of the current state.
        /// </summary>
        public TrackEntry SkeletonSetAnimation(string animName, int trackIndex = 0, bool isLoop = true, bool isImmediately=true)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                if (isImmediately)
                {
                    gra.Skeleton.SetToSetupPose();
                    gra.AnimationState.ClearTracks();
                }
                return gra.AnimationState.SetAnimation(trackIndex, animName, isLoop);
            }
            return null;
        }

        /// <summary>
        /// Always resets the pose and clears every track first, then sets an empty animation on
        /// trackIndex with the given mix duration.
        /// </summary>
        public TrackEntry SkeletonSetEmptyAnimation(float mixDuration, int trackIndex = 0)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                gra.Skeleton.SetToSetupPose();
                gra.AnimationState.ClearTracks();
                return gra.AnimationState.SetEmptyAnimation(trackIndex, mixDuration);
            }
            return null;
        }

        /// <summary>
        /// Handlers are added with += and never removed here, so calling this twice registers a
        /// handler twice. They attach to the current effect's AnimationState only.
        /// </summary>
        public void SkeletonOnStart(Spine.AnimationState.TrackEntryDelegate trackEntryDelegate)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                gra.AnimationState.Start += trackEntryDelegate;
            }
        }

        /// <summary>
        /// Uses the same subscription pattern as SkeletonOnStart, for the Complete event.
        /// </summary>
        public void SkeletonOnComplete(Spine.AnimationState.TrackEntryDelegate trackEntryDelegate)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                gra.AnimationState.Complete += trackEntryDelegate;
            }
        }

        public void SkeletonOnInterrupt(Spine.AnimationState.TrackEntryDelegate trackEntryDelegate)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                gra.AnimationState.Interrupt += trackEntryDelegate;
            }
        }

        public void SkeletonOnEnd(Spine.AnimationState.TrackEntryDelegate trackEntryDelegate)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                gra.AnimationState.End += trackEntryDelegate;
            }
        }

        public void SkeletonOnDispose(Spine.AnimationState.TrackEntryDelegate trackEntryDelegate)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                gra.AnimationState.Dispose += trackEntryDelegate;
            }
        }

        public TrackEntry SkeletonGetAnimation(int trackIndex = 0)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                return gra.AnimationState.GetCurrent(trackIndex);
            }
            return null;
        }

        /// <summary>
        /// The pose is reset after the skin changes so that the slots show the new skin's
        /// attachments.
        /// </summary>
        public void SkeletonChangeSkin(string skinName)
        {
            SkeletonGraphic gra = SkeletonGetGraphic();
            if (gra != null)
            {
                gra.Skeleton.SetSkin(skinName);
                gra.Skeleton.SetToSetupPose();
            }
        }

        /// <summary>
        /// The getter reads the skeleton's color, while the setter writes the SkeletonGraphic's
        /// color. A value set here is therefore not necessarily what the getter returns. With no
        /// effect, the getter returns white.
        /// </summary>
        public Color SkeletonColor
        {
            get
            {
                SkeletonGraphic gra = SkeletonGetGraphic();
                if (gra != null)
                {
                    return gra.Skeleton.GetColor();
                }
                return Color.white;
            }
            set
            {
                SkeletonGraphic gra = SkeletonGetGraphic();
                if (gra != null)
                {
                    gra.color = value;
                }
            }
        }
    }
}
