// Stand-in for the engine's UnityEngine.Gradient with GradientColorKey and GradientAlphaKey: Evaluate blends the keys as the engine does.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The key setters sort by time but do not enforce Unity's limit of eight keys per array.
    /// </summary>
    public enum GradientMode { Blend = 0, Fixed = 1 }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_Mode;

        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_ColorKeys.Clone(); } set { m_ColorKeys = Sorted(value, k => k.time); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); } set { m_AlphaKeys = Sorted(value, k => k.time); } }
        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            var copy = (T[])keys.Clone();
            Array.Sort(copy, (a, b) => time(a).CompareTo(time(b)));
            return copy;
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>Index of the key at or before t and the blend towards the next one.</summary>
        float Blend<T>(T[] keys, Func<T, float> time, float t, out int index)
        {
            index = 0;
            if (keys.Length == 0 || t <= time(keys[0])) return 0f;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                float t1 = time(keys[i + 1]);
                if (t > t1) continue;
                index = i;
                if (m_Mode == GradientMode.Fixed) { index = i + 1; return 0f; }
                float t0 = time(keys[i]);
                return t1 > t0 ? (t - t0) / (t1 - t0) : 1f;
            }
            index = keys.Length - 1;
            return 0f;
        }

        public Color Evaluate(float time)
        {
            float cb = Blend(m_ColorKeys, k => k.time, time, out int ci);
            float ab = Blend(m_AlphaKeys, k => k.time, time, out int ai);
            Color c = m_ColorKeys.Length == 0 ? Color.white
                : ci + 1 < m_ColorKeys.Length ? Color.Lerp(m_ColorKeys[ci].color, m_ColorKeys[ci + 1].color, cb) : m_ColorKeys[ci].color;
            float a = m_AlphaKeys.Length == 0 ? 1f
                : ai + 1 < m_AlphaKeys.Length ? Mathf.Lerp(m_AlphaKeys[ai].alpha, m_AlphaKeys[ai + 1].alpha, ab) : m_AlphaKeys[ai].alpha;
            return new Color(c.r, c.g, c.b, a);
        }
    }
}
