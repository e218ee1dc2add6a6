// Stand-in for the engine's legacy UnityEngine.Animation and AnimationState: clips by name, play state measured against each clip's length; nothing is sampled.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationState
    {
        internal float m_StartTime;
        internal bool m_Playing;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get { return m_Playing; } set { m_Playing = value; } }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get { return m_Playing ? (Time.time - m_StartTime) * speed : 0f; }
            set { m_StartTime = Time.time - (speed != 0f ? value / speed : 0f); }
        }

        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

        /// <summary>Still playing: a looping clip always, a once clip until its length has passed.</summary>
        internal bool IsPlaying
        {
            get
            {
                if (!m_Playing) return false;
                WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
                if (time < length) return true;
                m_Playing = false;
                return false;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return isActiveAndEnabled && m_States.Any(s => s.IsPlaying); } }

        public AnimationState this[string name] { get { return m_States.FirstOrDefault(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = wrapMode });
        }

        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
        public int GetClipCount() { return m_States.Count; }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(PlayMode mode) { return Play(); }

        /// <summary>Starts the named clip from its beginning and stops the others; false when there is no such clip.</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = this[animation];
            if (state == null && clip != null && clip.name == animation) { AddClip(clip, animation); state = this[animation]; }
            if (state == null || !isActiveAndEnabled) return false;
            // This stub has no layers, so it ignores the mode and always stops every other state,
            // where Unity's StopSameLayer stops only states on the same layer.
            foreach (AnimationState s in m_States) s.m_Playing = false;
            state.m_Playing = true;
            state.m_StartTime = Time.time;
            return true;
        }

        /// <summary>
        /// Unlike Unity, which blends the weights over fadeLength, this stub ignores fadeLength and
        /// switches to the new clip at once.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && isActiveAndEnabled && s.IsPlaying; }

        public void Stop() { foreach (AnimationState s in m_States) s.m_Playing = false; }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.m_Playing = false; }
        public void Rewind() { foreach (AnimationState s in m_States) s.m_StartTime = Time.time; }
    }
}
