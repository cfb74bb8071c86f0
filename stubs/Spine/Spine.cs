// A plain stand-in for Spine's Unity runtime, not Spine itself: a skeleton knows its bones,
// animations and skins by name, and an animation state runs tracks in time and raises their
// events. Nothing is posed or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal int m_TrackIndex;
        internal bool m_Loop, m_Completed;
        internal float m_Duration, m_Time;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;

        readonly Skeleton m_Skeleton;
        readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(Skeleton skeleton) { m_Skeleton = skeleton; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return Set(trackIndex, m_Skeleton.Duration(animationName), loop);
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            // mixDuration is ignored and the track is replaced at once. In Spine, the empty
            // animation instead mixes the current one out over mixDuration.
            return Set(trackIndex, 0, false);
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            m_Tracks.TryGetValue(trackIndex, out var entry);
            return entry;
        }

        public void ClearTracks()
        {
            foreach (var index in m_Tracks.Keys.ToList()) Clear(index);
        }

        TrackEntry Set(int trackIndex, float duration, bool loop)
        {
            if (m_Tracks.TryGetValue(trackIndex, out var current))
            {
                Interrupt?.Invoke(current);
                Clear(trackIndex);
            }
            var entry = new TrackEntry { m_TrackIndex = trackIndex, m_Loop = loop, m_Duration = duration };
            m_Tracks[trackIndex] = entry;
            Start?.Invoke(entry);
            return entry;
        }

        void Clear(int trackIndex)
        {
            var entry = m_Tracks[trackIndex];
            m_Tracks.Remove(trackIndex);
            End?.Invoke(entry);
            Dispose?.Invoke(entry);
        }

        // Complete comes each time a looping animation's duration passes, and once for one that
        // does not loop.
        internal void Update(float delta)
        {
            foreach (var entry in m_Tracks.Values.ToList())
            {
                float before = entry.m_Time;
                entry.m_Time += delta;
                if (entry.m_Loop ? entry.m_Duration > 0 && (int)(entry.m_Time / entry.m_Duration) > (int)(before / entry.m_Duration) : !entry.m_Completed && entry.m_Time >= entry.m_Duration)
                {
                    entry.m_Completed = true;
                    Complete?.Invoke(entry);
                }
            }
        }
    }

    public class Skeleton
    {
        readonly Spine.Unity.SkeletonGraphic m_Graphic;
        Color m_Color = Color.white;

        internal Skeleton(Spine.Unity.SkeletonGraphic graphic) { m_Graphic = graphic; }

        public string Skin { get; private set; }

        internal float Duration(string animationName)
        {
            int index = Array.IndexOf(m_Graphic.animationNames, animationName);
            if (index < 0) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return m_Graphic.animationDurations[index];
        }

        internal bool HasBone(string boneName) { return Array.IndexOf(m_Graphic.boneNames, boneName) >= 0; }

        /// <summary>
        /// Does nothing here. Spine's SetToSetupPose puts every bone and slot back to its setup
        /// pose.
        /// </summary>
        public void SetToSetupPose() { }

        public void SetSkin(string skinName)
        {
            if (Array.IndexOf(m_Graphic.skinNames, skinName) < 0) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            Skin = skinName;
        }

        public Color GetColor() { return m_Color; }
    }
}

namespace Spine.Unity
{
    /// <summary>
    /// The skeleton's data is its names, in place of the skeleton data asset Spine reads.
    /// </summary>
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public string[] boneNames = new string[0];
        public string[] skinNames = new string[0];
        public string[] animationNames = new string[0];
        public float[] animationDurations = new float[0];

        [NonSerialized] Skeleton m_Skeleton;
        [NonSerialized] AnimationState m_State;

        public Skeleton Skeleton { get { return m_Skeleton ?? (m_Skeleton = new Skeleton(this)); } }
        public AnimationState AnimationState { get { return m_State ?? (m_State = new AnimationState(Skeleton)); } }

        void Update() { AnimationState.Update(Time.deltaTime); }
    }

    public class BoneFollowerGraphic : MonoBehaviour
    {
        public SkeletonGraphic SkeletonGraphic { get; set; }
        public string boneName { get; private set; }

        public bool SetBone(string name)
        {
            if (!SkeletonGraphic.Skeleton.HasBone(name)) return false;
            boneName = name;
            return true;
        }
    }
}
