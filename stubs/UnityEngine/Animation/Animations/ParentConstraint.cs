// Stand-in for the engine's UnityEngine.Animations.ParentConstraint and ConstraintSource: each frame the constrained object follows its weighted sources with their offsets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public sealed class ParentConstraint : Behaviour
    {
        static readonly List<ParentConstraint> s_All = new List<ParentConstraint>();
        static bool s_Hooked;

        readonly List<ConstraintSource> m_Sources = new List<ConstraintSource>();
        readonly List<Vector3> m_TranslationOffsets = new List<Vector3>();
        readonly List<Vector3> m_RotationOffsets = new List<Vector3>();
        bool m_Active = true;

        public ParentConstraint()
        {
            s_All.Add(this);
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AddFrameTask(ApplyAll);
        }

        public float weight { get; set; } = 1f;
        public bool constraintActive { get { return m_Active; } set { m_Active = value; } }
        public bool locked { get; set; }
        public int sourceCount { get { return m_Sources.Count; } }
        public Vector3 translationAtRest { get; set; }
        public Vector3 rotationAtRest { get; set; }

        void Grow(int index)
        {
            while (m_Sources.Count <= index)
            {
                m_Sources.Add(default(ConstraintSource));
                m_TranslationOffsets.Add(Vector3.zero);
                m_RotationOffsets.Add(Vector3.zero);
            }
        }

        public int AddSource(ConstraintSource source) { Grow(m_Sources.Count); m_Sources[m_Sources.Count - 1] = source; return m_Sources.Count - 1; }

        /// <summary>Sets the source at the index; the engine's sources are a list that SetSource fills in place.</summary>
        public void SetSource(int index, ConstraintSource source) { Grow(index); m_Sources[index] = source; }
        public ConstraintSource GetSource(int index) { return m_Sources[index]; }
        public void RemoveSource(int index) { m_Sources.RemoveAt(index); m_TranslationOffsets.RemoveAt(index); m_RotationOffsets.RemoveAt(index); }

        public void SetTranslationOffset(int index, Vector3 value) { Grow(index); m_TranslationOffsets[index] = value; }
        public Vector3 GetTranslationOffset(int index) { return m_TranslationOffsets[index]; }
        public void SetRotationOffset(int index, Vector3 value) { Grow(index); m_RotationOffsets[index] = value; }
        public Vector3 GetRotationOffset(int index) { return m_RotationOffsets[index]; }

        static void ApplyAll()
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            foreach (ParentConstraint c in s_All.ToList()) if (c.isActiveAndEnabled && c.m_Active) c.Apply();
        }

        /// <summary>Moves the object to the first weighted source, with that source's offsets.</summary>
        void Apply()
        {
            // Unlike Unity, which blends all weighted sources by their weights and scales the
            // result by the constraint weight, this stub follows only the first source with a
            // positive weight. The constraint weight only switches it on or off.
            int i = m_Sources.FindIndex(s => s.sourceTransform != null && s.weight > 0f);
            if (i < 0 || weight <= 0f) return;
            Transform source = m_Sources[i].sourceTransform;
            transform.SetPositionAndRotation(source.TransformPoint(m_TranslationOffsets[i]), source.rotation * Quaternion.Euler(m_RotationOffsets[i]));
        }
    }
}
