// Stand-in for the engine's UnityEngine.Animator and its types: parameters kept and read back by name or hash, layers and weights, the state set by Play; the base layer's states, clip events, animated parameters and root motion as AnimatorStates.cs runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The members below mostly keep and return values as Unity's do; the comments that follow mark
    /// where this stub ignores an argument, returns a fixed value or takes a shortcut that Unity
    /// does not.
    /// </summary>
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, Fixed = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public int tagHash { get { return m_Tag; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        /// <summary>
        /// Always 1 in this stub, whereas Unity reports the state's speed multiplier parameter.
        /// </summary>
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return m_Loop; } }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_Name; }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
    }

    public class Motion : Object
    {
        public bool isLooping { get; set; }
    }

    /// <summary>A controller: its layers and clips. With no assets, a host builds one with the stand-in's AddLayer and AddClip.</summary>
    public partial class RuntimeAnimatorController : Object
    {
        internal readonly List<string> m_Layers = new List<string> { "Base Layer" };
        internal readonly List<AnimationClip> m_Clips = new List<AnimationClip>();

        /// <summary>The clips added and those of the states.</summary>
        public virtual AnimationClip[] animationClips { get { return m_Clips.Concat(States.SelectMany(st => st.motions.Select(m => m.clip))).Where(c => c != null).Distinct().ToArray(); } }

        public void AddLayer(string layerName) { m_Layers.Add(layerName); }
        public void AddClip(AnimationClip clip) { m_Clips.Add(clip); }

        internal virtual List<string> Layers { get { return m_Layers; } }
        internal virtual List<State> States { get { return m_States; } }
        internal virtual AnimationClip Playing(AnimationClip clip) { return clip; }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        /// <summary>The asset's form: the base controller and each original clip with the clip that plays instead.</summary>
        [Serializable]
        internal class ClipPair
        {
            public AnimationClip m_OriginalClip;
            public AnimationClip m_OverrideClip;
        }

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] List<ClipPair> m_Overrides = new List<ClipPair>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        internal override List<string> Layers { get { return runtimeAnimatorController != null ? runtimeAnimatorController.Layers : m_Layers; } }

        /// <summary>The base controller's states, whose clips play overridden.</summary>
        internal override List<State> States { get { return runtimeAnimatorController != null ? runtimeAnimatorController.States : m_States; } }

        internal override AnimationClip Playing(AnimationClip clip) { return this[clip] ?? clip; }

        AnimationClip[] Originals { get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; } }

        /// <summary>The clips that play: each original clip or its override.</summary>
        public override AnimationClip[] animationClips { get { return Originals.Select(c => this[c] ?? c).ToArray(); } }

        public int overridesCount { get { return Originals.Length; } }

        public AnimationClip this[AnimationClip originalClip]
        {
            get { return originalClip != null ? m_Overrides.FirstOrDefault(p => p.m_OriginalClip == originalClip)?.m_OverrideClip : null; }
            set
            {
                m_Overrides.RemoveAll(p => p.m_OriginalClip == originalClip);
                if (value != null) m_Overrides.Add(new ClipPair { m_OriginalClip = originalClip, m_OverrideClip = value });
            }
        }

        public AnimationClip this[string name]
        {
            get { return this[Originals.FirstOrDefault(c => c.name == name)]; }
            set { AnimationClip original = Originals.FirstOrDefault(c => c.name == name); if (original != null) this[original] = value; }
        }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip c in Originals) overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, this[c]));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides) this[pair.Key] = pair.Value;
        }
    }

    public partial class Animator : Behaviour
    {
        class Parameter
        {
            public string name;
            public AnimatorControllerParameterType type;
            public float value;
        }

        class LayerState
        {
            public float weight;
            public AnimatorStateInfo state;
        }

        readonly Dictionary<int, Parameter> m_Parameters = new Dictionary<int, Parameter>();
        readonly List<LayerState> m_LayerStates = new List<LayerState>();
        RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; Rebind(); }
        }

        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool isInitialized { get { return m_Controller != null && isActiveAndEnabled; } }
        public bool hasRootMotion { get { return m_Controller != null && m_Controller.States.Any(st => st.motions.Any(m => m.clip != null && m.clip.m_AverageSpeed != Vector3.zero)); } }
        public bool isHuman { get { return avatar != null && avatar.isHuman; } }

        /// <summary>The root motion of the last animation step (see AnimatorStates.cs); clips turn no one.</summary>
        public Vector3 velocity { get { return m_Velocity; } }
        public Vector3 angularVelocity { get { return Vector3.zero; } }
        public Vector3 deltaPosition { get { return m_DeltaPosition; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }

        // ---- parameters ----

        /// <summary>The engine's hash of a name: CRC-32 of its UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // With no controller asset to declare them, a parameter exists once the game sets it.
        void Set(int id, string name, AnimatorControllerParameterType type, float value)
        {
            if (!m_Parameters.TryGetValue(id, out Parameter p)) m_Parameters[id] = p = new Parameter { name = name, type = type };
            else if (name != null && p.name == null) p.name = name;
            p.value = value;
        }

        float Get(int id) { return m_Parameters.TryGetValue(id, out Parameter p) ? p.value : 0f; }

        public void SetFloat(string name, float value) { Set(StringToHash(name), name, AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { Set(id, null, AnimatorControllerParameterType.Float, value); }
        /// <summary>
        /// The damping arguments are ignored here: the value is set at once, where Unity moves it
        /// towards the target over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) { return Get(StringToHash(name)); }
        public float GetFloat(int id) { return Get(id); }

        public void SetInteger(string name, int value) { Set(StringToHash(name), name, AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { Set(id, null, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
        public int GetInteger(int id) { return (int)Get(id); }

        public void SetBool(string name, bool value) { Set(StringToHash(name), name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetBool(int id, bool value) { Set(id, null, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get(StringToHash(name)) != 0f; }
        public bool GetBool(int id) { return Get(id) != 0f; }

        /// <summary>A trigger stays set until reset: no state machine consumes it.</summary>
        public void SetTrigger(string name) { Set(StringToHash(name), name, AnimatorControllerParameterType.Trigger, 1f); }
        public void SetTrigger(int id) { Set(id, null, AnimatorControllerParameterType.Trigger, 1f); }
        public void ResetTrigger(string name) { Set(StringToHash(name), name, AnimatorControllerParameterType.Trigger, 0f); }
        public void ResetTrigger(int id) { Set(id, null, AnimatorControllerParameterType.Trigger, 0f); }

        public int parameterCount { get { return m_Parameters.Count; } }

        public AnimatorControllerParameter[] parameters
        {
            // Each entry carries only a name and a type, and its default values stay zero or
            // false, unlike Unity, which fills them from the controller.
            get { return m_Parameters.Values.Select(p => new AnimatorControllerParameter { name = p.name ?? "", type = p.type }).ToArray(); }
        }

        public AnimatorControllerParameter GetParameter(int index) { return parameters[index]; }

        // ---- layers and states ----

        List<string> LayerNames { get { return m_Controller != null ? m_Controller.Layers : new List<string>(); } }

        LayerState Layer(int index)
        {
            while (m_LayerStates.Count <= index) m_LayerStates.Add(new LayerState { weight = m_LayerStates.Count == 0 ? 1f : 0f });
            return m_LayerStates[index];
        }

        public int layerCount { get { return LayerNames.Count; } }
        public string GetLayerName(int layerIndex) { return LayerNames[layerIndex]; }
        public int GetLayerIndex(string layerName) { return LayerNames.IndexOf(layerName); }
        public float GetLayerWeight(int layerIndex) { return Layer(layerIndex).weight; }
        public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Layer(layerIndex).state; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }

        /// <summary>No transitions are simulated: a state change takes effect at once.</summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // A layer of -1 always means layer 0 here, whereas Unity plays the first layer that
            // holds a state of that name or hash.
            LayerState l = Layer(Math.Max(0, layer));
            l.state.m_Name = l.state.m_FullPath = stateNameHash;
            // With no time given, the state restarts at 0 even if it is already playing, whereas
            // Unity lets an already playing state go on from its current time.
            l.state.m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            l.state.m_Speed = 1f;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Play(stateName, layer, normalizedTimeOffset); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Play(stateHashName, layer, normalizedTimeOffset); }
        /// <summary>
        /// fixedTimeOffset is ignored and the state starts at 0, where Unity starts it that many
        /// seconds in.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { Play(stateName, layer, 0f); }

        /// <summary>Binds again to the hierarchy: the states start over.</summary>
        public void Rebind() { m_LayerStates.Clear(); m_State = null; }

        /// <summary>As the engine does when its object goes inactive: the default state and parameters again, unless kept.</summary>
        internal void OnHierarchyDeactivated() { if (!keepAnimatorControllerStateOnDisable) { Rebind(); m_Parameters.Clear(); } }

        /// <summary>
        /// Empty in this stub, unlike Unity, where Update evaluates the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }

        public void StopPlayback() { }

        // ---- humanoid ----

        /// <summary>The bone's transform, found by the name that the humanoid avatar maps it to; null without one.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (avatar == null || !avatar.isHuman) return null;
            string boneName = avatar.BoneName(humanBoneId);
            if (boneName == null) return null;
            return transform.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == boneName);
        }
    }

    public static class AnimatorUtility
    {
        /// <summary>The engine folds the skeleton away for speed; here the hierarchy is kept as it is.</summary>
        public static void OptimizeTransformHierarchy(GameObject go, string[] exposedTransforms) { }
    }
}
