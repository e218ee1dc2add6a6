// Stand-in for the engine's UnityEngine.AnimationCurve, Keyframe and WrapMode: Evaluate interpolates between keys with their tangents (Hermite), as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    /// <summary>
    /// Unlike Unity's Keyframe, this stub's keys have no weights or weighted mode, so Evaluate
    /// treats every curve as an unweighted Hermite curve.
    /// </summary>
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        [SerializeField] WrapMode m_PreWrapMode = WrapMode.ClampForever;
        [SerializeField] WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = (Keyframe[])value.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); } }
        public int length { get { return m_Keys.Length; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }
        public WrapMode preWrapMode { get { return m_PreWrapMode; } set { m_PreWrapMode = value; } }
        public WrapMode postWrapMode { get { return m_PostWrapMode; } set { m_PostWrapMode = value; } }

        /// <summary>Adds a key, keeping the keys in time order; -1 when a key already sits at that time.</summary>
        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(m_Keys);
            int i = list.FindIndex(k => k.time >= key.time);
            if (i >= 0 && list[i].time == key.time) return -1;
            if (i < 0) i = list.Count;
            list.Insert(i, key);
            m_Keys = list.ToArray();
            return i;
        }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int MoveKey(int index, Keyframe key)
        {
            RemoveKey(index);
            return AddKey(key);
        }

        public void RemoveKey(int index)
        {
            var list = new List<Keyframe>(m_Keys);
            list.RemoveAt(index);
            m_Keys = list.ToArray();
        }

        static float Wrap(float t, float start, float end, WrapMode mode)
        {
            float len = end - start;
            if (len <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(t - start, len);
            if (mode == WrapMode.PingPong)
            {
                float r = Mathf.Repeat(t - start, len * 2f);
                return start + (r > len ? len * 2f - r : r);
            }
            return Mathf.Clamp(t, start, end);
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float start = m_Keys[0].time, end = m_Keys[n - 1].time;
            if (time < start) time = Wrap(time, start, end, m_PreWrapMode);
            else if (time > end) time = Wrap(time, start, end, m_PostWrapMode);

            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return time >= k1.time ? k1.value : k0.value;

            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }
    }
}
