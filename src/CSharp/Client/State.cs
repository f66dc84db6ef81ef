/*
 * Base for FSM states whose hooks all do nothing, so a subclass overrides only the ones it needs.
 */
namespace Farmland
{
    /// <summary>
    /// 状态基类：FSM 中的一个状态，子类按需重写进入、离开、事件处理
    /// </summary>
    public abstract class State : IState
    {
        public virtual void Init()
        {
        }

        public virtual void Enter()
        {
        }

        public virtual void Leave()
        {
        }

        public virtual void Destroy()
        {
        }

        public virtual void OnEvent(object e)
        {
        }
    }
}
