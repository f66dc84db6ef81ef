// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine API): written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal string m_methodName;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        float m_waitUntil;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            m_owner = owner; m_root = routine; m_methodName = method;
            m_stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame { get { return m_wait is WaitForEndOfFrame; } }
        internal bool IsDone { get { return m_done; } }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        bool StillWaiting()
        {
            switch (m_wait)
            {
                case null: return false;
                case WaitForSeconds w: return Time.time < m_waitUntil;
                case WaitForSecondsRealtime w: return Time.realtimeSinceStartup < m_waitUntil;
                case Coroutine c: return !c.m_done;
                case AsyncOperation op: return !op.isDone;
                case WaitForEndOfFrame w: return false;
                // A WaitForFixedUpdate never holds the coroutine in this stub, so the coroutine
                // resumes in the next frame's ordinary coroutine pass. In Unity it resumes right
                // after the next FixedUpdate step.
                case WaitForFixedUpdate w: return false;
                case CustomYieldInstruction cy: return cy.keepWaiting;
                default: return false;
            }
        }

        /// <summary>Resumes the coroutine once its current wait is over.</summary>
        internal void Step()
        {
            if (m_done) return;
            if (m_owner.m_destroyed || m_owner.gameObject == null || !m_owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (StillWaiting()) return;
            m_wait = null;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (m_done) return;
                if (!more) { m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_stack.Push(nested); continue; }
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                m_wait = y;
                if (y is WaitForSeconds ws) m_waitUntil = Time.time + ws.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) m_waitUntil = Time.realtimeSinceStartup + wr.waitTime;
                if (y is AsyncOperation op && op.isDone) { m_wait = null; }
                return;
            }
            Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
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
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                return Time.realtimeSinceStartup < m_until;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_pred;
        public WaitUntil(Func<bool> predicate) { m_pred = predicate; }
        public override bool keepWaiting { get { return !m_pred(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_pred;
        public WaitWhile(Func<bool> predicate) { m_pred = predicate; }
        public override bool keepWaiting { get { return m_pred(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        public bool isDone { get { return m_done; } }
        public float progress { get { return m_done ? 1f : m_progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// This is a plain C# event, so a handler added after Complete has run is never called.
        /// Unity calls a handler added after completion right away.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_done = true; m_progress = 1f; completed?.Invoke(this); }
    }
}
