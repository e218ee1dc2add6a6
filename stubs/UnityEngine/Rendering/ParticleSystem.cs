// Stand-in for the engine's UnityEngine.ParticleSystem: play state and time advance with the frame loop and the module values are kept on the system; no particles are made or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14 }

    public class ParticleSystem : Component
    {
        // The engine's default particle lifetime: how long the last particles live once emission ends.
        const float kStartLifetime = 5f;

        static readonly List<ParticleSystem> s_Running = new List<ParticleSystem>();
        static bool s_Hooked;

        float m_Duration = 5f;
        bool m_Loop = true;
        /// <summary>
        /// In this stub the flag is only stored, and nothing in this class reads it; Unity starts a
        /// system that has this set when it wakes.
        /// </summary>
        bool m_PlayOnAwake = true;
        ParticleSystemSimulationSpace m_SimulationSpace;
        ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        MeshRenderer m_ShapeMeshRenderer;
        SkinnedMeshRenderer m_ShapeSkinnedMeshRenderer;

        bool m_Emitting;
        bool m_Paused;
        float m_Linger;

        // The modules write straight through to their system, as the engine's do.
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_System.m_SimulationSpace; } set { m_System.m_SimulationSpace = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem system) { m_System = system; }

            public ParticleSystemShapeType shapeType { get { return m_System.m_ShapeType; } set { m_System.m_ShapeType = value; } }
            public MeshRenderer meshRenderer { get { return m_System.m_ShapeMeshRenderer; } set { m_System.m_ShapeMeshRenderer = value; } }
            public SkinnedMeshRenderer skinnedMeshRenderer { get { return m_System.m_ShapeSkinnedMeshRenderer; } set { m_System.m_ShapeSkinnedMeshRenderer = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public float time { get; set; }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.PlayOne();
        }

        void PlayOne()
        {
            if (!m_Paused && !m_Emitting) time = 0f;
            m_Paused = false;
            m_Emitting = true;
            if (!s_Running.Contains(this)) s_Running.Add(this);
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.AddFrameTask(AdvanceAll);
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.m_Emitting || ps.m_Linger > 0f) ps.m_Paused = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                // Every system that was emitting lingers for this fixed 5 seconds in this stub,
                // whatever the lifetimes of its particles; in Unity a system stays alive only
                // until its last particle dies.
                if (ps.m_Emitting) ps.m_Linger = kStartLifetime;
                ps.m_Emitting = false;
                ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Linger = 0f;
            }
        }

        // Alive while emitting, paused, or while the last particles live out their lifetime.
        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.m_Emitting || ps.m_Paused || ps.m_Linger > 0f) return true;
            return false;
        }

        static void AdvanceAll()
        {
            s_Running.RemoveAll(ps => ps == null);
            foreach (ParticleSystem ps in s_Running.ToArray())
            {
                if (ps.m_Paused) continue;
                float dt = Time.deltaTime;
                if (ps.m_Emitting)
                {
                    ps.time += dt;
                    if (ps.time >= ps.m_Duration)
                    {
                        if (ps.m_Loop) ps.time %= System.Math.Max(ps.m_Duration, 1e-4f);
                        else
                        {
                            ps.time = ps.m_Duration;
                            ps.m_Emitting = false;
                            ps.m_Linger = kStartLifetime;
                        }
                    }
                }
                else if (ps.m_Linger > 0f) ps.m_Linger -= dt;
                if (!ps.m_Emitting && ps.m_Linger <= 0f)
                {
                    ps.m_Linger = 0f;
                    s_Running.Remove(ps);
                }
            }
        }
    }
}
