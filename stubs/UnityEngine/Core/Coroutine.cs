// Stand-in for the engine's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, FixedUpdate, Other }

        readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        object m_Awaited;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop() { m_Done = true; m_Stack.Clear(); }

        internal bool IsWaiting
        {
            get
            {
                if (m_Awaited is Coroutine c) return !c.m_Done;
                if (m_Awaited is AsyncOperation op) return !op.isDone;
                return false;
            }
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        internal void Advance()
        {
            m_Wait = Wait.None;
            m_Awaited = null;
            while (!m_Done && m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    Stop();
                    break;
                }
                if (m_Done) break;
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                m_ResumeFrame = Time.frameCount + 1;
                switch (current)
                {
                    case null:
                        m_Wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        m_Wait = Wait.Seconds;
                        m_ResumeTime = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        m_Wait = Wait.EndOfFrame;
                        m_ResumeFrame = Time.frameCount;
                        return;
                    case WaitForFixedUpdate _:
                        m_Wait = Wait.FixedUpdate;
                        return;
                    case Coroutine _:
                    case AsyncOperation _:
                        m_Wait = Wait.Other;
                        m_Awaited = current;
                        return;
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    default:
                        m_Wait = Wait.NextFrame;
                        return;
                }
            }
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A plain event in this stub, so a handler added after Complete has run is never called,
        /// unlike Unity, which calls a handler added to an operation that is already done at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
