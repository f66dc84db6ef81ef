// Stand-in for the Unity player loop (no Unity API of its own): the stand-in-only entry that runs one frame.
// The player host runs Engine.Frame in real time; tests step it with a fixed delta, so nothing sleeps.
// Order in a frame: Start of new scripts, FixedUpdate steps (physics, triggers), Update, Invoke timers,
// coroutines, LateUpdate, end-of-frame coroutines, scene loads, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> Coroutines = new List<Coroutine>();
        static List<Object> s_destroyQueue = new List<Object>();
        static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static List<KeyValuePair<float, Action>> s_delayed = new List<KeyValuePair<float, Action>>();
        static Queue<Action> s_frameStart = new Queue<Action>();
        static float s_fixedAccumulator;

        /// <summary>Raised by Application.Quit.</summary>
        public static event Action Quitting;
        public static bool QuitRequested { get; private set; }
        /// <summary>Stand-in-only physics hook (the physics stand-in registers itself).</summary>
        internal static Action<float> PhysicsStep;
        /// <summary>Stand-in-only: called at the start of each frame, before scripts (input, tweens...).</summary>
        public static event Action BeforeFrame;
        /// <summary>Stand-in-only: called at the end of each frame (input resets its per-frame state).</summary>
        public static event Action AfterFrame;

        class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        internal static void Register(Behaviour b) { if (b is MonoBehaviour mb) s_behaviours.Add(mb); }

        /// <summary>Runs one frame of the game with the given delta time (seconds).</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            BeforeFrame?.Invoke();
            while (s_frameStart.Count > 0) s_frameStart.Dequeue()();
            SceneManagement.SceneManager.ProcessLoads();
            RunStarts();
            s_fixedAccumulator += deltaTime;
            int steps = 0;
            while (s_fixedAccumulator >= Time.fixedDeltaTime && steps < 5)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime; steps++;
                Time.inFixedTimeStep = true;
                Call("FixedUpdate");
                PhysicsStep?.Invoke(Time.fixedDeltaTime);
                Time.inFixedTimeStep = false;
            }
            // After five fixed steps in one frame, the rest of the accumulated time is thrown
            // away. Unity bounds catch-up steps with Time.maximumDeltaTime instead. Example: with
            // fixedDeltaTime 0.02 and a delta of 0.5, five steps run and the remaining 0.4 seconds
            // are dropped.
            if (steps == 5) s_fixedAccumulator = 0f;
            Call("Update");
            RunInvokes();
            RunDelayed();
            StepCoroutines(false);
            Call("LateUpdate");
            // End-of-frame coroutines resume here, before OnGUI. In Unity they resume after OnGUI
            // and rendering.
            StepCoroutines(true);
            // OnGUI runs once per frame here. Unity may call it several times per frame, once for
            // each GUI event.
            Call("OnGUI");
            AfterFrame?.Invoke();
            foreach (Action a in s_afterOnce.ToArray()) { s_afterOnce.Remove(a); a(); }
            FlushDestroys();
        }

        /// <summary>Runs frames with a fixed delta until the condition holds or the frame budget is spent.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 2000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(deltaTime);
            }
            return condition();
        }

        static List<Action> s_afterOnce = new List<Action>();
        /// <summary>Stand-in-only: runs an action once, at the end of the current frame.</summary>
        public static void AfterFrameOnce(Action a) { s_afterOnce.Add(a); }

        /// <summary>Runs an action at the start of the next frame.</summary>
        internal static void NextFrame(Action a) { s_frameStart.Enqueue(a); }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started || mb.m_destroyed || !mb.isActiveAndEnabled) continue;
                mb.m_started = true;
                var m = Messages.Find(mb.GetType(), "Start");
                if (m == null) continue;
                try
                {
                    object r = m.Invoke(mb, null);
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }

        static void Call(string method)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.m_started || !mb.m_enabled || !mb.gameObject.activeInHierarchy) continue;
                Messages.Call(mb, method, null, false);
            }
            if (method == "Update") RunStarts();
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour t, string m, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { target = t, method = m, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour t, string m) { s_invokes.RemoveAll(e => e.target == (object)t && (m == null || e.method == m)); }
        internal static bool IsInvoking(MonoBehaviour t, string m) { return s_invokes.Any(e => e.target == (object)t && (m == null || e.method == m)); }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e) || Time.time < e.time) continue;
                if (e.target.m_destroyed) { s_invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.time += e.repeat; else s_invokes.Remove(e);
                if (e.target.isActiveAndEnabled || e.repeat <= 0f) Messages.Call(e.target, e.method, null, false);
            }
        }
        internal static void QueueDelayed(float t, Action a) { s_delayed.Add(new KeyValuePair<float, Action>(Time.time + t, a)); }
        static void RunDelayed()
        {
            foreach (var d in s_delayed.Where(d => Time.time >= d.Key).ToArray()) { s_delayed.Remove(d); d.Value(); }
        }

        // ---- coroutines ----
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in Coroutines.ToArray())
                if (!c.m_done && c.WaitsForEndOfFrame == endOfFrame) c.Step();
            Coroutines.RemoveAll(c => c.m_done);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o) { if (!s_destroyQueue.Contains(o)) s_destroyQueue.Add(o); }
        static void FlushDestroys()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object[] list = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            // Destroying a Transform here destroys its whole GameObject. Unity refuses to destroy
            // a Transform and logs an error.
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform t) DestroyGameObject(t.gameObject);
            else if (o is Component c) DestroyComponent(c);
            else o.m_destroyed = true;
        }
        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            if (go.activeInHierarchy) go.DeactivateTree();
            DestroyTree(go);
            go.transform.SetParentRaw(null);
            go.m_scene?.roots.Remove(go);
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray()) FinishComponent(c);
            go.m_destroyed = true;
            GameObject.Forget(go);
        }
        static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            c.OnBecameInactive();
            FinishComponent(c);
            c.gameObject.m_components.Remove(c);
        }
        static void FinishComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
                if (mb.m_awoken) Messages.Call(mb, "OnDestroy", null, false);
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
        }

        // ---- quit ----
        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed) Messages.Call(mb, "OnApplicationQuit", null, false);
            Quitting?.Invoke();
        }

        /// <summary>Stand-in-only: forgets every object, scene and timer (tests start each game afresh).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive()) { go.m_destroyed = true; GameObject.Forget(go); }
            foreach (MonoBehaviour mb in s_behaviours) mb.m_destroyed = true;
            s_behaviours.Clear(); Coroutines.Clear(); s_destroyQueue.Clear(); s_invokes.Clear(); s_delayed.Clear(); s_frameStart.Clear();
            s_fixedAccumulator = 0f;
            QuitRequested = false;
            SceneManagement.SceneData.ResetAll();
            Time.Reset();
            ResetHooks?.Invoke();
        }
        /// <summary>Stand-in-only: other parts of the stand-in (input, prefs, physics) clear themselves here.</summary>
        public static event Action ResetHooks;
    }

    /// <summary>Calls Unity messages by name: private and inherited methods, with or without one parameter.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static MethodInfo Find(Type type, string name)
        {
            if (s_cache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(Flags).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) break;
            }
            s_cache[(type, name)] = m;
            return m;
        }

        /// <summary>Calls the method if the component has it; exceptions are logged as Unity logs them.</summary>
        public static bool Call(MonoBehaviour target, string name, object arg, bool passArg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg };
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target.gameObject != null && target.gameObject.activeInHierarchy) target.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return true;
        }
    }
}
