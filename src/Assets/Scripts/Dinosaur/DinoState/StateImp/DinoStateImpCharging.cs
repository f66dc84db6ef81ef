/*
 * Digging state entered with the "dig_enter" trigger. It clears the drag flag on entry and returns
 * to normal as soon as a drag sets the flag again. It broadcasts ChargingCancel whenever it is
 * left, whatever the reason.
 */
using UnityEngine;

namespace DinosaurControl
{
    public class DinoStateImpCharging : DinoStateImpMovable
    {
		public DinoStateImpCharging( DinosaurCtrl c ) : base( c )
	    {
        }

		public override void EnterState( params object[] param )
		{
			base.EnterState( param );

			m_isDrag = false;

			m_ctrl.AnimHandler.SetAnimatorTrigger( "dig_enter" );
		}

		public override void LeaveState()
		{
			base.LeaveState();

			Singleton<MsgMgr>.Instance.BroadCast( MsgType.DinoState_ChargingCancel );
		}

		public override void Update( float dt )
		{
			base.Update( dt );

			if (m_isDrag)
			{
				m_ctrl.RequestStateChange( DinosaurCtrl.State.normal, false );
			}
		}
	}
}
