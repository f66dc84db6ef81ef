// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction; Unity engine API): written from the game's calls.
// Runtime listeners are delegates; persistent listeners are what a prefab or scene manifest sets in the inspector
// ("m_PersistentCalls": a target component "@path:Type", its method, an optional fixed argument), kept on
// Instantiate with their targets remapped. Invoke calls the persistent ones, then the runtime ones in the order they
// were added, on a snapshot, and lets exceptions through to the caller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall { public Object target; public string method; public string argument; }

        internal readonly List<Delegate> m_calls = new List<Delegate>();
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public void RemoveAllListeners() { m_calls.Clear(); }

        /// <summary>Calls the inspector-set methods: with their fixed argument, else with the event's own.</summary>
        internal void InvokePersistent(object[] dynamicArgs)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                if (c.target == null) continue;
                MethodInfo m = c.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == c.method && x.GetParameters().Length == (c.argument != null ? 1 : dynamicArgs.Length));
                if (m == null) { Debug.LogError("UnityEvent: " + c.target.GetType().Name + " has no method " + c.method); continue; }
                object[] args = c.argument != null ? new[] { System.Convert.ChangeType(c.argument, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) } : dynamicArgs;
                m.Invoke(c.target, args.Length == 0 ? null : args);
            }
        }

        /// <summary>The copy Instantiate makes: persistent listeners only, their targets remapped into the clone.</summary>
        internal UnityEventBase CloneFor(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.m_PersistentCalls = m_PersistentCalls.Select(c => new PersistentCall { target = remap(c.target), method = c.method, argument = c.argument }).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { if (call != null) m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.RemoveAll(c => c.Equals(call)); }
        public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction a in m_calls.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { if (call != null) m_calls.Add(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> a in m_calls.ToArray()) a(arg0); }
    }
}
