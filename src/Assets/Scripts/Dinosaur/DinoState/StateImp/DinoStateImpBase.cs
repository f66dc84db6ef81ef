/*
 * Default state implementation that holds the owning DinosaurCtrl and gives every lifecycle and
 * touch hook an empty body, so subclasses override only what they handle; IsBreakable answers true
 * unless a subclass overrides it.
 */
using UnityEngine;

namespace DinosaurControl
{
	public class DinoStateImpBase
	{
		protected DinosaurCtrl m_ctrl;
		protected bool m_initialized;

		public DinoStateImpBase( DinosaurCtrl c )
		{
			m_ctrl = c;
		}

		public virtual void Init()
		{
			m_initialized = true;
		}

		public virtual void EnterState( params object[] param )
		{
		}

		public virtual void LeaveState()
		{
		}

		public virtual void Update( float dt )
		{
		}

		public virtual bool IsBreakable()
		{
			return true;
		}

		public virtual void On_SingleTap( Vector2 p )
		{
		}

		public virtual void On_DoubleTap( Vector2 p )
		{
		}

		public virtual void On_LongTap( Vector2 p )
		{
		}

		public virtual void On_SecondTouch( Vector2 p )
		{
		}
		       
		public virtual void On_Drag( Vector2 vec )
		{
		}

		public virtual void On_UnDrag( Vector2 p )
		{
		}
	}
}
