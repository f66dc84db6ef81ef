/*
 * Walks the dinosaur to a target position. If a non-zero target direction is given, it then turns
 * the dinosaur to face that direction before broadcasting GuidingFinish. Slip influence is zeroed
 * for the duration, and the saved value is restored on leave. Any drag hands control back to the
 * normal state.
 */
using System;
using UnityEngine;

namespace DinosaurControl
{
  public class DinoStateImpGuiding : DinoStateImpMovable
  {
	  private Vector3 targetPos = Vector3.zero;
	  private Vector3 targetDir = Vector3.zero;
	  private bool requireDir = false;
	  private bool hasSetDir = false;

	  private float slip_coe = 0;

	  public DinoStateImpGuiding( DinosaurCtrl c ) : base( c )
	  {
      }

	  public override void EnterState( params object[] param )
	  {
		  base.EnterState( param );

		  m_isDrag = false;

		  targetPos = ( param[ 0 ] as Vector3? ).Value;
		  targetDir = ( param[ 1 ] as Vector3? ).Value;

		  // The direction is flattened and then normalized; a zero or purely vertical vector stays
		  // zero, which means no final turn.
		  targetDir.y = 0;
		  targetDir.Normalize();

		  hasSetDir = false;
		  if ( targetDir.sqrMagnitude == 0 )
		  {
			  requireDir = false;
		  }
		  else
		  {
			  requireDir = true;
		  }

		  slip_coe = m_ctrl.MoveHandler.m_slipInfluence;
		  m_ctrl.MoveHandler.m_slipInfluence = 0;

		  m_ctrl.MoveHandler.SetTargetPos( targetPos );

		  m_ctrl.AnimHandler.SetAnimatorParam( "run?", true );
	  }

	  public override void LeaveState()
	  {
		  base.LeaveState();

		  m_ctrl.MoveHandler.m_slipInfluence = slip_coe;
	  }

	  public override void Update( float dt )
	  {
		  base.Update( dt );

		  if ( m_isDrag )
		  {
			  m_ctrl.RequestStateChange( DinosaurCtrl.State.normal, false );
			  return;
		  }

		  if ( !m_ctrl.MoveHandler.HasReachTarget() )
		  {
			  return;
		  }

		  if ( requireDir )
		  {
				if ( !m_ctrl.MoveHandler.IsRotating() )
				{
					// The first non-rotating frame at the target starts the turn. GuidingFinish is
					// sent only on a later frame after the rotation has stopped, and it repeats on
					// each Update while the state stays active.
					if ( !hasSetDir )
					{
						hasSetDir = true;
						m_ctrl.AnimHandler.SetAnimatorParam( "run?", false );
						m_ctrl.MoveHandler.SetTargetDir( targetDir );
					}
					else
					{
						Singleton<MsgMgr>.Instance.BroadCast( MsgType.DinoState_GuidingFinish );
					}
				}
		  }
		  else
		  {
				m_ctrl.AnimHandler.SetAnimatorParam( "run?", false );
				Singleton<MsgMgr>.Instance.BroadCast( MsgType.DinoState_GuidingFinish );
		  }
	  }
  }
}
