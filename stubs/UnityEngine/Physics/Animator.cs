// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimatorClipInfo, AnimatorControllerParameter, AnimatorUpdateMode,
// RuntimeAnimatorController, AnimationClip, StateMachineBehaviour, Animation and AnimationState (Unity engine API):
// written from the game's calls. The repository has no controllers or clips: an Animator keeps its parameters and
// the state last asked for by Play/CrossFade (an empty state, 1 second long, as Unity times a state without motion).
// Where a job waits for a clip's event or a state's end, the object's manifest gives the Animator its "states" (name,
// length, "entry" for the default state entered on enable, the clip's "events" with time, function and argument,
// the StateMachineBehaviours, "next", the "layer" it plays on, and "when": the int parameter value that the
// controller's transition into it waits for): playing one, setting a trigger or bool of its name, or setting its
// "when" parameter to its value, runs it; its events reach the object's components by SendMessage at their times,
// as a clip's do, and "next" follows at its end. "parameters" names the controller's parameters in their order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; a blank clip has none.</summary>
        public float length { get; internal set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; internal set; } = new AnimationClip[0];
    }

    public class AnimatorControllerParameter
    {
        public int nameHash { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;

        public bool IsName(string name) { return m_Name != null && m_Name == name; }
        /// <summary>Whole loops done plus the fraction of the current one.</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour, ICloneHook
    {
        /// <summary>A state of the manifest: what its clip sends and when, and the state that follows it.</summary>
        internal sealed class State
        {
            public string name;
            public float length = 1f;
            public bool entry;
            public ClipEvent[] events = new ClipEvent[0];
            public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
            public string next;
            public int layer;
            public Condition when;
        }
        internal sealed class Condition { public string parameter; public int equals; }
        internal sealed class ClipEvent { public float time; public string function; public string argument; }

        internal List<State> states = new List<State>();
        internal List<string> parameters = new List<string>();
        int m_run;
        readonly Dictionary<int, int> m_layerRun = new Dictionary<int, int>();

        readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        readonly Dictionary<int, AnimatorControllerParameter> m_byIndex = new Dictionary<int, AnimatorControllerParameter>();
        readonly HashSet<int> m_triggers = new HashSet<int>();
        RuntimeAnimatorController m_controller;
        readonly Dictionary<int, string> m_state = new Dictionary<int, string>();
        readonly Dictionary<int, float> m_stateStart = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>None, except on placeholder content (which would have been authored with one): a blank controller without clips.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (m_controller == null && gameObject != null && gameObject.m_placeholder)
                    m_controller = new RuntimeAnimatorController { name = name };
                return m_controller;
            }
        }

        float Now { get { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

        // ---- parameters ----
        /// <summary>A stable hash of a name (parameters are kept by it).</summary>
        static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char ch in name ?? "") h = (h ^ ch) * 16777619;
                return h;
            }
        }

        static int Param(string name) { return StringToHash(name); }
        T Get<T>(int id) { return m_values.TryGetValue(id, out object v) && v is T t ? t : default(T); }

        public void SetBool(string name, bool value) { m_values[Param(name)] = value; if (value) Enter(name); }
        public bool GetBool(string name) { return Get<bool>(Param(name)); }
        public void SetFloat(string name, float value) { m_values[Param(name)] = value; }
        public void SetInteger(string name, int value) { SetInteger(Param(name), value); }
        public void SetInteger(int id, int value)
        {
            m_values[id] = value;
            State s = states.Find(x => x.when != null && Param(x.when.parameter) == id && x.when.equals == value);
            if (s != null) Play(s.name);
        }
        public int GetInteger(string name) { return Get<int>(Param(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        /// <summary>A trigger stays set until reset (no state machine consumes it).</summary>
        public void SetTrigger(string name) { m_triggers.Add(Param(name)); Enter(name); }
        public void ResetTrigger(string name) { m_triggers.Remove(Param(name)); }

        public int parameterCount { get { return parameters.Count; } }

        /// <summary>Without a controller's list, the index-th parameter is made on first ask (named "Parameter index").</summary>
        public AnimatorControllerParameter GetParameter(int index)
        {
            if (!m_byIndex.TryGetValue(index, out AnimatorControllerParameter p))
                m_byIndex[index] = p = new AnimatorControllerParameter { nameHash = StringToHash(index < parameters.Count ? parameters[index] : "Parameter " + index) };
            return p;
        }

        // ---- states ----
        public void Play(string stateName)
        {
            // A state not in the manifest is still recorded and timed as current here, unlike
            // Unity, which warns and stays in its state.
            State s = Find(stateName);
            int layer = s != null ? s.layer : 0;
            m_state[layer] = stateName; m_stateStart[layer] = Now;
            Run(s, layer);
        }
        /// <summary>
        /// The transition duration is ignored and the switch is immediate, unlike Unity, which
        /// blends over it; IsInTransition is therefore always false here.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>The state last played on the layer (a state not in the manifest plays on layer 0).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_state.TryGetValue(layerIndex, out string name)) return default(AnimatorStateInfo);
            State s = Find(name);
            float length = s != null && s.length > 0f ? s.length : 1f;
            return new AnimatorStateInfo { m_Name = name, m_NormalizedTime = (Now - m_stateStart[layerIndex]) * speed / length };
        }

        State Find(string name) { return states.Find(s => s.name == name); }
        void Enter(string name) { if (Find(name) != null) Play(name); }

        internal override void CallEnable()
        {
            base.CallEnable();
            State entry = states.Find(s => s.entry);
            if (entry != null) Play(entry.name);
        }
        internal override void CallDisable() { base.CallDisable(); m_run++; }

        /// <summary>Runs a manifest state: its behaviours' enter, its clip's events at their times, then the next state.</summary>
        void Run(State s, int layer)
        {
            m_layerRun.TryGetValue(layer, out int lr);
            m_layerRun[layer] = ++lr;
            int run = m_run;
            if (s == null) return;
            var info = new AnimatorStateInfo { m_Name = s.name };
            // Behaviours always get layer index 0, whatever layer the state plays on, unlike
            // Unity, which passes the state's layer; OnStateUpdate is never called here.
            foreach (StateMachineBehaviour b in s.behaviours) b.OnStateEnter(this, info, 0);
            foreach (ClipEvent e in s.events)
                After(e.time, run, layer, lr, () => { if (e.argument == null) gameObject.SendMessage(e.function, SendMessageOptions.DontRequireReceiver); else gameObject.SendMessage(e.function, e.argument, SendMessageOptions.DontRequireReceiver); });
            After(s.length, run, layer, lr, () =>
            {
                foreach (StateMachineBehaviour b in s.behaviours) b.OnStateExit(this, info, 0);
                if (!string.IsNullOrEmpty(s.next)) Play(s.next);
            });
        }

        void After(float seconds, int run, int layer, int layerRun, Action a)
        {
            float at = Now + seconds / (speed > 0f ? speed : 1f);
            bool unscaled = updateMode == AnimatorUpdateMode.UnscaledTime;
            Action check = null;
            check = () =>
            {
                if (run != m_run || layerRun != m_layerRun[layer] || m_destroyed || !isActiveAndEnabled) return;
                if ((unscaled ? Time.unscaledTime : Time.time) < at) { Engine.QueueDelayed(0f, check); return; }
                a();
            };
            Engine.QueueDelayed(0f, check);
        }

        void ICloneHook.OnCloned(Component copy) { ((Animator)copy).states = states; ((Animator)copy).parameters = parameters; }

        /// <summary>No clips play: empty.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
    }

    // ---- legacy Animation ----
    public class AnimationState
    {
        internal float m_start;
        internal float m_length;
        internal bool m_playing;

        public float speed { get; set; } = 1f;
        /// <summary>Playing: until the clip's length has run (a blank clip ends at once).</summary>
        public bool enabled { get { return m_playing && normalizedTime < 1f; } }
        public float normalizedTime { get { return m_length <= 0f ? 1f : (Time.time - m_start) * speed / m_length; } }
    }

    public class Animation : Behaviour
    {
        AnimationClip m_clip;
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        /// <summary>The default clip; on placeholder content (which would have been authored with one) a blank clip.</summary>
        public AnimationClip clip
        {
            get
            {
                if (m_clip == null && gameObject != null && gameObject.m_placeholder) m_clip = new AnimationClip { name = name };
                return m_clip;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                // An unknown name gets a new state here, unlike Unity, which gives null.
                if (!m_states.TryGetValue(name, out AnimationState s))
                    m_states[name] = s = new AnimationState { m_length = clip != null && clip.name == name ? clip.length : 0f };
                return s;
            }
        }

        public bool Play(string animation)
        {
            // This always returns true, even with no such clip, and other states keep playing;
            // Unity returns false when no clip can play, and by default stops the others.
            AnimationState s = this[animation];
            s.m_start = Time.time; s.m_playing = true;
            return true;
        }
    }
}
