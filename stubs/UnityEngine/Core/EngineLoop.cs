// Stand-in for the engine player's frame loop: the host and the tests call Step or RunFrames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<(Object obj, float time)> s_DelayedDestroy = new List<(Object, float)>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Action> s_FrameTasks = new List<Action>();

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        public const float kDefaultFrameTime = 1f / 60f;

        internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); }
        internal static void AddCoroutine(Coroutine co) { s_Coroutines.Add(co); }
        internal static void QueueDestroy(Object obj) { if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj); }
        internal static void DestroyLater(Object obj, float time) { s_DelayedDestroy.Add((obj, time)); }

        /// <summary>Work that other parts of the stand-in do once each frame (scene loads, ...).</summary>
        public static void AddFrameTask(Action task) { s_FrameTasks.Add(task); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + Math.Max(0f, delay), repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        public static void RunFrames(int frames, float deltaTime = kDefaultFrameTime)
        {
            // The player stops running frames once the game quits.
            for (int i = 0; i < frames && !Application.isQuitting; i++) Step(deltaTime);
        }

        /// <summary>One frame: fixed updates, Start, Update, Invoke, coroutines, LateUpdate, rendering, end of frame, destruction.</summary>
        public static void Step(float deltaTime = kDefaultFrameTime)
        {
            Time.Advance(deltaTime);

            // Fixed steps run before the Start pass below, so a behaviour gets no FixedUpdate in
            // the frame it starts. Unity calls Start ahead of a script's first FixedUpdate.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                CallAll("FixedUpdate");
                Rigidbody.Step();
                PhysicsTriggers.Step();
                Time.inFixedTimeStep = false;
                ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            }

            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.m_Started && mb.m_OnEnableCalled && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    MessageDispatch.Call(mb, "Start", null);
                }
            }

            CallAll("Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.Wait.NextFrame);
            foreach (Action task in s_FrameTasks.ToList()) task();
            CallAll("LateUpdate");
            Camera.RenderAll();
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            // Destruction comes last here, after rendering and the end-of-frame coroutines,
            // whereas Unity finishes queued destruction after the Update loop and before
            // rendering.
            ProcessDestroys();
        }

        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();

        /// <summary>A script's place in the frame: [DefaultExecutionOrder] first, then the order they came in.</summary>
        static int Order(MonoBehaviour mb)
        {
            Type type = mb.GetType();
            if (!s_Order.TryGetValue(type, out int order))
            {
                var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
                s_Order[type] = order = attribute == null ? 0 : attribute.order;
            }
            return order;
        }

        static List<MonoBehaviour> Live()
        {
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            // OrderBy is a stable sort, so scripts with equal order always run in the order they
            // registered. Unity fixes no order among such scripts.
            return s_Behaviours.OrderBy(Order).ToList();
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.m_Started && mb.isActiveAndEnabled) MessageDispatch.Call(mb, message, null);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.Where(e => e.time <= Time.time).ToList())
            {
                if (e.owner == null || !s_Invokes.Contains(e)) { s_Invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.time += e.repeat;
                else s_Invokes.Remove(e);
                if (!e.owner.gameObject.activeInHierarchy && e.repeat > 0f) continue;
                var m = MessageDispatch.Find(e.owner.GetType(), e.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else MessageDispatch.Invoke(e.owner, m, null);
            }
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            s_Coroutines.RemoveAll(c => c.m_Done);
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (co.m_Done || Time.frameCount < co.m_ResumeFrame) continue;
                bool ready;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.NextFrame: ready = phase == Coroutine.Wait.NextFrame; break;
                    case Coroutine.Wait.Seconds: ready = phase == Coroutine.Wait.NextFrame && Time.time >= co.m_ResumeTime; break;
                    case Coroutine.Wait.Other: ready = phase == Coroutine.Wait.NextFrame && !co.IsWaiting; break;
                    default: ready = co.m_Wait == phase; break;
                }
                if (ready) co.Advance();
            }
        }

        static void ProcessDestroys()
        {
            foreach (var d in s_DelayedDestroy.Where(d => d.time <= Time.time).ToList())
            {
                s_DelayedDestroy.Remove(d);
                if (d.obj != null) QueueDestroy(d.obj);
            }
            while (s_PendingDestroy.Count > 0)
            {
                List<Object> batch = s_PendingDestroy.ToList();
                s_PendingDestroy.Clear();
                foreach (Object obj in batch) obj.DestroyNow();
            }
        }

        /// <summary>Calls OnApplicationQuit on every live behaviour, as the player does when it stops.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Live()) MessageDispatch.Call(mb, "OnApplicationQuit", null);
            Application.RaiseQuitting();
        }

        /// <summary>Destroys every object and starts the clock again: a fresh player for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Object.AllLive().OfType<GameObject>().Where(g => g.transform.parent == null).ToList()) go.DestroyNow();
            foreach (Object o in Object.AllLive().ToList()) o.DestroyNow();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_DelayedDestroy.Clear();
            s_Invokes.Clear();
            Time.ResetClock();
            Application.isQuitting = false;
            SceneManagement.SceneManager.ResetScenes();
        }
    }
}
