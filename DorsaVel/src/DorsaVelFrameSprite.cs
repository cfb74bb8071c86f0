/*
 * Runs in Update: once Time.time passes m_NextTime, it shows the frame at m_SpriteIndex through
 * Target.SpriteName and advances the index, wrapping to the start after the last frame. Set
 * replaces all frames with one shared hold time. IsUpdating pauses or resumes the loop without
 * resetting its position.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    /// <summary>
    /// Loops the sprite name of the DorsaVelImage on this object through m_Sprites, holding each
    /// frame for its time.
    /// </summary>
    public class DorsaVelFrameSprite : MonoBehaviour
    {
        [Serializable]
        public struct FrameSprite
        {
            [SerializeField]
            public string spriteName;

            [SerializeField]
            public float time;
        }

        [NonSerialized]
        DorsaVelImage m_Image;

        /// <summary>
        /// Points to the next frame to show. It can reach Length and is wrapped back to 0 on the
        /// following Update.
        /// </summary>
        [NonSerialized]
        int m_SpriteIndex = 0;

        /// <summary>
        /// Starts at 0, so the first frame shows on the first Update.
        /// </summary>
        [NonSerialized]
        float m_NextTime = 0;

        [NonSerialized]
        bool m_IsUpdating = true;

        [SerializeField]
        FrameSprite[] m_Sprites;

        public FrameSprite[] Sprites
        {
            get
            {
                return m_Sprites;
            }
            set
            {
                m_Sprites = value;
            }
        }

        public DorsaVelImage Target
        {
            get
            {
                // Looked up on first use and kept afterwards.
                if (m_Image == null) m_Image = GetComponent<DorsaVelImage>();
                return m_Image;
            }
        }

        public bool IsUpdating
        {
            get
            {
                return m_IsUpdating;
            }
            set
            {
                m_IsUpdating = value;
            }
        }

        void Update()
        {
            if (m_IsUpdating && Time.time > m_NextTime && m_Sprites != null && m_Sprites.Length > 0)
            {
                if (m_SpriteIndex >= m_Sprites.Length) m_SpriteIndex = 0;
                FrameSprite tmp = m_Sprites[m_SpriteIndex];
                // A frame with an empty name is skipped without moving m_NextTime, so the
                // following frame appears on the very next Update. Example: with frames "a", ""
                // and "b" at 0.5 seconds each, "a" shows for 0.5 seconds and then "b" appears one
                // Update later.
                if (!String.IsNullOrEmpty(tmp.spriteName))
                {
                    Target.SpriteName = tmp.spriteName;
                    m_NextTime = Time.time + tmp.time;
                }
                m_SpriteIndex++;
            }
        }

        /// <summary>
        /// Does not reset m_SpriteIndex or m_NextTime, so playback continues from the old index in
        /// the new array and wraps if that index is past the end.
        /// </summary>
        public void Set(string[] sprites, float spaceTime)
        {
            m_Sprites = new FrameSprite[sprites.Length];
            FrameSprite tmp;
            for (int i = 0; i < sprites.Length; i++)
            {
                tmp = new FrameSprite();
                tmp.spriteName = sprites[i];
                tmp.time = spaceTime;
                m_Sprites[i] = tmp;
            }
        }
    }
}
