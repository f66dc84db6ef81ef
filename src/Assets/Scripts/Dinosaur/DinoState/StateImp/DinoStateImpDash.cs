/*
 * Moves in a fixed direction for as long as covering boostDistance at dash speed takes, then
 * returns to normal facing forward. EnterState expects param[0] to be a boxed Vector3.
 */
using UnityEngine;

namespace DinosaurControl
{
  public class DinoStateImpDash : DinoStateImpBase
  {
	  float dashTimer = 0;
	  Vector3 dashVec = Vector3.zero;

	  public DinoStateImpDash( DinosaurCtrl c ) : base( c )
	  {
	  }

	  public override void EnterState( params object[] param )
	  {
		  base.EnterState( param );

		  dashVec	= (Vector3)param[ 0 ];

		  m_ctrl.AnimHandler.SetAnimatorTrigger( "dash_enter" );

		  // The dash duration in seconds: a boostDistance of 12 at a dash speed of 24 gives 0.5.
		  dashTimer = ExploreMgr.Instance.CurrentDinosaurData.boostDistance / m_ctrl.MoveHandler.GetDashSpeed();

		  m_ctrl.MoveHandler.BeginDash();

	  }

	  public override void LeaveState()
	  {
		  base.LeaveState();

		  m_ctrl.MoveHandler.StopDash();

		  m_ctrl.AnimHandler.SetAnimatorTrigger( "dash_exit" );
	  }

	  public override bool IsBreakable()
	  {
		  return false;
	  }

	  public override void Update( float dt )
	  {
		  base.Update( dt );

		  // The timer counts down by Time.deltaTime rather than by the dt argument.
		  dashTimer -= Time.deltaTime;
		  if ( dashTimer > 0 )
		  {
			  m_ctrl.MoveHandler.SetMoveVec( dashVec );
		  }
		  else
		  {
			  m_ctrl.RequestStateChange( DinosaurCtrl.State.normal, true, m_ctrl.Trans.forward );
			  return;
		  }
	  }
  }
}
