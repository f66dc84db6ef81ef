// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction; Unity engine API): written from the game's calls.
// Listeners are runtime delegates (the repository has no inspector-set listeners); Invoke calls them in the order
// they were added, on a snapshot, and lets exceptions through to the caller.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_calls = new List<Delegate>();
        public void RemoveAllListeners() { m_calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { if (call != null) m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.RemoveAll(c => c.Equals(call)); }
        public void Invoke() { foreach (UnityAction a in m_calls.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { if (call != null) m_calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_calls.ToArray()) a(arg0); }
    }
}
