// Stand-in for the engine's animation step of UnityEngine.Animator: after Update, each playing animator picks its base layer's state from the parameters, advances it, fires the clips' events, sets the parameters that the clips' curves drive, and hands the root motion to OnAnimatorMove (or moves its object when applyRootMotion).
// The controller asset's plain form: "m_States", the base layer's states in order; each plays while its "condition" (a bool
// parameter; none for the default state) is set, the first one that holds wins, and a change takes effect at once; a state whose
// condition is a trigger consumes it on entering and plays to its end before the conditions are read again. A state's
// "motions" are one clip, or clips blended by "blendParameter" at their "threshold"s (the engine's 1D blend tree); it plays
// at the speed of its float "speedParameter" where one is named and set; its "behaviours" (StateMachineBehaviour assets)
// hear OnStateEnter and OnStateExit as the state is entered and left.
// The engine derives root motion from the clips' bone curves; here a clip carries its root's average velocity (m_AverageSpeed),
// so a step moves the object by the blended velocity, turned into the object's facing, times the step's time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController
    {
        [Serializable]
        internal class ChildMotion
        {
            public AnimationClip clip;
            public float threshold;
        }

        [Serializable]
        internal class State
        {
            public string name = "";
            public string tag = "";
            public string condition = "";
            public string blendParameter = "";
            public string speedParameter = "";
            public List<ChildMotion> motions = new List<ChildMotion>();
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        [SerializeField] internal List<State> m_States = new List<State>();
    }

    public partial class Animator
    {
        static readonly List<Animator> s_All = new List<Animator>();
        static bool s_Hooked;

        RuntimeAnimatorController.State m_State;
        float m_NormalizedTime;
        Vector3 m_DeltaPosition, m_Velocity;

        public Animator()
        {
            s_All.Add(this);
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AddFrameTask(StepAll);
        }

        static void StepAll()
        {
            s_All.RemoveAll(a => a.m_Destroyed);
            foreach (Animator animator in s_All.ToList())
                if (animator != null && animator.isActiveAndEnabled && animator.m_Controller != null) animator.Step();
        }

        void Step()
        {
            float deltaTime = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            m_DeltaPosition = m_Velocity = Vector3.zero;
            List<RuntimeAnimatorController.State> states = m_Controller.States;
            bool held = m_State != null && m_NormalizedTime < 1f && IsTrigger(m_State.condition) && states.Contains(m_State);
            RuntimeAnimatorController.State state = held ? m_State : states.FirstOrDefault(s => s.condition == "" || GetBool(s.condition));
            if (state != null)
            {
                float before = m_NormalizedTime;
                bool triggered = !held && IsTrigger(state.condition);
                if (triggered) ResetTrigger(state.condition);
                RuntimeAnimatorController.State left = m_State;
                bool entered = state != m_State || triggered;
                if (entered)
                {
                    // A state entered starts at its beginning; an event at time 0 fires in this step.
                    m_State = state;
                    m_NormalizedTime = 0f;
                    before = -1e-6f;
                }
                List<(AnimationClip clip, float weight)> clips = Weights(state);
                float length = clips.Sum(c => c.weight * c.clip.length);
                if (length > 0f) m_NormalizedTime += deltaTime * StateSpeed(state) / length;

                // The state left hears its exit, then the state entered its enter, before the clips' events.
                if (entered)
                {
                    if (left != null) foreach (StateMachineBehaviour b in left.behaviours.ToList()) b.OnStateExit(this, Layer(0).state, 0);
                    Layer(0).state = Info(state, length, clips);
                    foreach (StateMachineBehaviour b in state.behaviours.ToList()) b.OnStateEnter(this, Layer(0).state, 0);
                }
                foreach (var (clip, weight) in clips) FireEvents(clip, before, m_NormalizedTime);
                SetCurveParameters(clips);
                Layer(0).state = Info(state, length, clips);

                Vector3 local = clips.Aggregate(Vector3.zero, (sum, c) => sum + c.clip.m_AverageSpeed * c.weight);
                m_Velocity = transform.rotation * local * speed;
                m_DeltaPosition = transform.rotation * local * deltaTime;
            }

            // A script with OnAnimatorMove takes the root motion over, as in the engine; otherwise applyRootMotion moves the object.
            bool handled = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                if (MessageDispatch.Find(mb.GetType(), "OnAnimatorMove") == null) continue;
                handled = true;
                if (mb.isActiveAndEnabled) MessageDispatch.Call(mb, "OnAnimatorMove", null);
            }
            if (!handled && applyRootMotion) transform.position += m_DeltaPosition;
        }

        AnimatorStateInfo Info(RuntimeAnimatorController.State state, float length, List<(AnimationClip clip, float weight)> clips)
        {
            AnimatorStateInfo info = Layer(0).state;
            info.m_Name = StringToHash(state.name);
            info.m_FullPath = StringToHash(m_Controller.Layers[0] + "." + state.name);
            info.m_Tag = StringToHash(state.tag);
            info.m_NormalizedTime = m_NormalizedTime;
            info.m_Length = length;
            info.m_Speed = StateSpeed(state);
            info.m_Loop = clips.Any(c => c.clip.isLooping);
            return info;
        }

        // The state's speed parameter multiplies its pace, once the game has set it.
        float StateSpeed(RuntimeAnimatorController.State state)
        {
            return state.speedParameter != "" && m_Parameters.ContainsKey(StringToHash(state.speedParameter)) ? GetFloat(state.speedParameter) : 1f;
        }

        bool IsTrigger(string parameter)
        {
            return parameter != "" && m_Parameters.TryGetValue(StringToHash(parameter), out Parameter p) && p.type == AnimatorControllerParameterType.Trigger;
        }

        // A single clip plays fully; a blend weighs the two clips whose thresholds surround the parameter, linearly.
        List<(AnimationClip, float)> Weights(RuntimeAnimatorController.State state)
        {
            List<RuntimeAnimatorController.ChildMotion> motions = state.motions.Where(m => m.clip != null).OrderBy(m => m.threshold).ToList();
            if (motions.Count <= 1 || state.blendParameter == "") return motions.Take(1).Select(m => (m_Controller.Playing(m.clip), 1f)).ToList();
            float value = Mathf.Clamp(GetFloat(state.blendParameter), motions[0].threshold, motions[motions.Count - 1].threshold);
            int upper = Math.Max(1, motions.FindIndex(m => m.threshold >= value));
            RuntimeAnimatorController.ChildMotion a = motions[upper - 1], b = motions[upper];
            float t = b.threshold > a.threshold ? (value - a.threshold) / (b.threshold - a.threshold) : 1f;
            return new List<(AnimationClip, float)> { (m_Controller.Playing(a.clip), 1f - t), (m_Controller.Playing(b.clip), t) };
        }

        // The events whose time the clip passed in this step, once per loop; a clip that doesn't loop stops at its end.
        void FireEvents(AnimationClip clip, float before, float after)
        {
            float length = clip.length;
            if (length <= 0f) return;
            float from = before * length, to = after * length;
            if (!clip.isLooping)
            {
                from = Math.Min(from, length);
                to = Math.Min(to, length);
            }
            for (int loop = (int)Math.Floor(Math.Max(from, 0f) / length); loop * length <= to; loop++)
                foreach (AnimationEvent e in clip.events)
                {
                    float time = loop * length + e.time;
                    if (time > from && time <= to) SendEvent(e);
                }
        }

        void SendEvent(AnimationEvent e)
        {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                var m = MessageDispatch.Find(mb.GetType(), e.functionName);
                if (m == null) continue;
                Type type = m.GetParameters().Select(p => p.ParameterType).FirstOrDefault();
                object value = type == typeof(string) ? e.stringParameter : type == typeof(float) ? e.floatParameter
                    : type == typeof(int) ? e.intParameter : typeof(Object).IsAssignableFrom(type ?? typeof(void)) ? e.objectReferenceParameter : (object)e;
                MessageDispatch.Invoke(mb, m, value);
            }
        }

        // A parameter named as an Animator curve of the playing clips takes the curves' blended value.
        void SetCurveParameters(List<(AnimationClip clip, float weight)> clips)
        {
            var values = new Dictionary<string, float>();
            foreach (var (clip, weight) in clips)
                foreach (AnimationClip.CurveBinding b in clip.Curves.Where(b => b.path == "" && b.type == typeof(Animator).FullName))
                {
                    float time = clip.isLooping ? Mathf.Repeat(m_NormalizedTime, 1f) * clip.length : Math.Min(m_NormalizedTime, 1f) * clip.length;
                    values.TryGetValue(b.property, out float sum);
                    values[b.property] = sum + weight * b.curve.Evaluate(time);
                }
            foreach (var pair in values) Set(StringToHash(pair.Key), pair.Key, AnimatorControllerParameterType.Float, pair.Value);
        }
    }
}
