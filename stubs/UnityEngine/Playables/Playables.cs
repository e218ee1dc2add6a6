// Stand-in for the engine's UnityEngine.Playables: graphs of script playables whose behaviours get ProcessFrame while a director plays; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
        public float effectiveSpeed { get; internal set; }
    }

    // One node of a graph: its local time and the behaviour that a script playable carries.
    internal sealed class PlayableNode
    {
        public double time;
        public PlayableBehaviour behaviour;
    }

    public struct PlayableGraph
    {
        internal List<PlayableNode> m_Nodes;

        public static PlayableGraph Create() { return new PlayableGraph { m_Nodes = new List<PlayableNode>() }; }

        public bool IsValid() { return m_Nodes != null; }

        /// <summary>
        /// Only empties the node list, so IsValid stays true afterwards, unlike Unity, where a
        /// destroyed graph is no longer valid.
        /// </summary>
        public void Destroy() { m_Nodes?.Clear(); }
    }

    public struct Playable
    {
        internal PlayableNode m_Node;

        public static Playable Null { get { return default; } }

        public bool IsValid() { return m_Node != null; }

        public double GetTime() { return m_Node != null ? m_Node.time : 0.0; }

        public void SetTime(double value) { if (m_Node != null) m_Node.time = value; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        PlayableNode m_Node;

        /// <summary>
        /// inputCount is ignored here; Unity gives the new playable that many inputs.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            var node = new PlayableNode { behaviour = new T() };
            graph.m_Nodes.Add(node);
            return new ScriptPlayable<T> { m_Node = node };
        }

        public T GetBehaviour() { return (T)m_Node?.behaviour; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable { m_Node = playable.m_Node }; }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        // Seconds the asset lasts when played.
        public virtual double duration { get { return 0.0; } }
    }

    // Plays its asset's graph with the frame loop: time advances by the frame's delta, the graph's
    // behaviours get ProcessFrame, and at the end the wrap mode holds, loops or stops.
    public class PlayableDirector : Behaviour
    {
        static readonly List<PlayableDirector> s_Directors = new List<PlayableDirector>();
        static bool s_Hooked;

        PlayableGraph m_Graph;
        Playable m_Root;
        bool m_Seen;

        public PlayableDirector()
        {
            s_Directors.Add(this);
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AddFrameTask(AdvanceAll);
        }

        public PlayableAsset playableAsset { get; set; }
        public bool playOnAwake { get; set; } = true;
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public double time { get; set; }
        public PlayState state { get; private set; }
        public double duration { get { return playableAsset != null ? playableAsset.duration : 0.0; } }

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            m_Seen = true;
            if (playableAsset == null) return;
            if (!m_Graph.IsValid())
            {
                m_Graph = PlayableGraph.Create();
                m_Root = playableAsset.CreatePlayable(m_Graph, gameObject);
                foreach (PlayableNode node in m_Graph.m_Nodes) node.behaviour?.OnBehaviourPlay(new Playable { m_Node = node }, new FrameData { weight = 1f, effectiveSpeed = 1f });
            }
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Play(PlayableAsset asset)
        {
            if (asset != playableAsset) Stop();
            playableAsset = asset;
            Play();
        }

        /// <summary>
        /// Unlike Unity, pausing calls no OnBehaviourPause, and the later Play or Resume calls no
        /// OnBehaviourPlay, since the graph already exists.
        /// </summary>
        public void Pause()
        {
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            paused?.Invoke(this);
        }

        public void Resume() { if (m_Graph.IsValid()) Play(); }

        public void Stop()
        {
            m_Seen = true;
            bool wasRunning = m_Graph.IsValid();
            if (wasRunning)
                foreach (PlayableNode node in m_Graph.m_Nodes) node.behaviour?.OnBehaviourPause(new Playable { m_Node = node }, new FrameData());
            m_Graph.Destroy();
            m_Graph = default;
            m_Root = Playable.Null;
            state = PlayState.Paused;
            time = 0.0;
            if (wasRunning) stopped?.Invoke(this);
        }

        // Hands the current time to every playable of the graph.
        public void Evaluate() { Process(0f); }

        void Process(float deltaTime)
        {
            if (!m_Graph.IsValid()) return;
            var info = new FrameData { deltaTime = deltaTime, weight = 1f, effectiveSpeed = 1f };
            foreach (PlayableNode node in m_Graph.m_Nodes.ToArray())
            {
                node.time = time;
                // playerData is always null here; Unity passes the object bound to the output.
                node.behaviour?.ProcessFrame(new Playable { m_Node = node }, info, null);
            }
        }

        void Advance(float deltaTime)
        {
            time += deltaTime;
            if (time >= duration)
            {
                switch (extrapolationMode)
                {
                    case DirectorWrapMode.Hold: time = duration; break;
                    case DirectorWrapMode.Loop: time = duration > 0.0 ? time % duration : 0.0; break;
                    default: Stop(); return;
                }
            }
            Process(deltaTime);
        }

        static void AdvanceAll()
        {
            s_Directors.RemoveAll(d => d.m_Destroyed);
            foreach (PlayableDirector d in s_Directors.ToArray())
            {
                if (!d.isActiveAndEnabled) continue;
                // playOnAwake starts the director on its first active frame rather than at Awake
                // as in Unity, and that frame does not advance time.
                if (!d.m_Seen)
                {
                    d.m_Seen = true;
                    if (d.playOnAwake && d.state != PlayState.Playing) d.Play();
                    continue;
                }
                if (d.state == PlayState.Playing) d.Advance(Time.deltaTime);
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    // A timeline without tracks: it lasts as long as its fixed duration and drives no bindings.
    public class TimelineAsset : PlayableAsset
    {
        public double fixedDuration { get; set; }

        public override double duration { get { return fixedDuration; } }

        /// <summary>
        /// Returns Playable.Null, so a director playing it builds a graph with no nodes.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Null; }
    }
}
