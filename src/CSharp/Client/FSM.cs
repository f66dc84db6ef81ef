/*
 * A finite-state machine keyed by name. States are registered with AddState. SetState calls Leave
 * on the old state and Enter on the new one. PostEvent hands an event only to the current state.
 * Clear leaves and destroys every state so the machine can be filled again.
 */
using System.Collections.Generic;

namespace Farmland
{
    /// <summary>
    /// 按名字切换的有限状态机：同一时刻只有一个当前状态，事件只发给当前状态
    /// </summary>
    public class FSM
    {
        private readonly Dictionary<string, IState> _states = new Dictionary<string, IState>();
        private string _cur = string.Empty;

        /// <summary>
        /// 当前状态名，没有时为空串
        /// </summary>
        public string Cur
        {
            get { return _cur; }
        }

        public void AddState(string name, IState state)
        {
            // Registering under a name already in use replaces the earlier entry, and Init runs at
            // once, before the state is ever entered.
            _states[name] = state;
            state.Init();
        }

        public IState GetState(string name)
        {
            IState state;
            _states.TryGetValue(name, out state);
            return state;
        }

        /// <summary>
        /// 离开当前状态，进入 name 对应的状态（没有注册的名字只离开当前状态）
        /// </summary>
        public void SetState(string name)
        {
            // Setting the current name again does nothing, so Leave and Enter are not rerun.
            if (_cur == name)
            {
                return;
            }

            IState old = GetState(_cur);
            if (old != null)
            {
                // Leave runs while _cur still names the old state, and Enter runs only after _cur
                // is updated, so Cur already reports the new state inside Enter.
                old.Leave();
            }

            _cur = name;

            IState next = GetState(_cur);
            if (next != null)
            {
                next.Enter();
            }
        }

        public void PostEvent(object e)
        {
            IState state = GetState(_cur);
            if (state != null)
            {
                state.OnEvent(e);
            }
        }

        /// <summary>
        /// 离开当前状态并销毁全部状态
        /// </summary>
        public void Clear()
        {
            // The current state gets Leave before every state gets Destroy, and _cur is reset so
            // the next SetState is not skipped as a repeat.
            IState cur = GetState(_cur);
            if (cur != null)
            {
                cur.Leave();
            }
            foreach (var state in _states.Values)
            {
                state.Destroy();
            }
            _states.Clear();
            _cur = string.Empty;
        }
    }
}
