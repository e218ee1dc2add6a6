// Stand-in for the engine's UnityEngine.AnimationClip, AnimationEvent and StateMachineBehaviour: clips hold their curves, events, length and root motion speed; the Animator stand-in samples the curves that drive its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public bool isFiredByAnimator { get { return false; } }
        public bool isFiredByLegacy { get { return false; } }
    }

    public sealed class AnimationClip : Motion
    {
        /// <summary>One curve of the clip: the property of the component of that type on the object at the path.</summary>
        [Serializable]
        internal class CurveBinding
        {
            public string path = "";
            public string type = "";
            public string property = "";
            public AnimationCurve curve;
        }

        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        [SerializeField] List<CurveBinding> m_Curves = new List<CurveBinding>();
        /// <summary>The root's average velocity in the clip, in the character's own space (what root motion moves it by).</summary>
        [SerializeField] internal Vector3 m_AverageSpeed;

        internal IEnumerable<CurveBinding> Curves { get { return m_Curves; } }

        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public bool empty { get { return m_Curves.Count == 0; } }

        /// <summary>The time of the last key of any curve.</summary>
        public float length
        {
            get { return m_Curves.Select(b => b.curve.length > 0 ? b.curve[b.curve.length - 1].time : 0f).DefaultIfEmpty(0f).Max(); }
        }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events.Clear(); m_Events.AddRange(value); }
        }

        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Curves.RemoveAll(b => b.path == relativePath && b.type == type.FullName && b.property == propertyName);
            if (curve != null) m_Curves.Add(new CurveBinding { path = relativePath, type = type.FullName, property = propertyName, curve = curve });
        }

        public void ClearCurves() { m_Curves.Clear(); }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
