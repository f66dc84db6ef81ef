/*
 * Runs an attack while still letting the dinosaur steer, and pauses briefly after a blow that
 * lands. EnterState fires the "attack" trigger and subscribes three AnimHandler events, which
 * LeaveState unsubscribes. The begin event prepares the damage zone, the hit-point event applies
 * damage and records whether it succeeded, and the freeze event starts a frame countdown only
 * after a success. Update drives the same movement animator parameters as the default state. It
 * returns to normal once animator layer 2 is out of transition, no longer in "attack", and the
 * countdown has finished.
 */
using UnityEngine;

namespace DinosaurControl
{
  public class DinoStateImpAttack : DinoStateImpMovable
  {
	  private bool firstFrame = true;
	  private bool attackSucceed = false;
	  private int frameCount = 0;

	  public DinoStateImpAttack( DinosaurCtrl c ) : base( c )
	  {
	  }

	  public override void EnterState( params object[] param )
	  {
		  base.EnterState( param );

		  m_moveVec = Vector3.zero;
		  SetAnimatorTrigger( "attack" );

		  firstFrame = true;
		  frameCount = 0;

		  // Each += here needs the matching -= in LeaveState; otherwise handlers would pile up on
		  // the shared AnimHandler across repeated attacks and fire several times per event.
		  m_ctrl.AnimHandler.OnAttackTriggered_Begin += OnAttackAnimBegin;
		  m_ctrl.AnimHandler.OnAttackTriggered_HitPoint += OnAttackAnimTriggeredHitPoint;
		  m_ctrl.AnimHandler.OnAttackTriggered_Freeze += OnAnimEvent_Attack_Freeze;
	  }

	  public override void LeaveState()
	  {
		  base.LeaveState();

		  m_moveVec = Vector3.zero;

		  m_ctrl.AnimHandler.OnAttackTriggered_Begin -= OnAttackAnimBegin;
		  m_ctrl.AnimHandler.OnAttackTriggered_HitPoint -= OnAttackAnimTriggeredHitPoint;
		  m_ctrl.AnimHandler.OnAttackTriggered_Freeze -= OnAnimEvent_Attack_Freeze;
	  }

	 
	  public override bool IsBreakable()
	  {
		  return false;
	  }

	  public override void OnMoveVecChange( Vector3 vec, float mul )
	  {
		  base.OnMoveVecChange( vec, mul );

		  if ( vec.sqrMagnitude == 0 )
		  {
			  SetAnimatorParam( "run?", false );
		  }
		  else
		  {
			  SetAnimatorParam( "run?", true );

			  SetSpeedMultiply( mul );
		  }
	  }

	  public override void Update( float dt )
	  {
		  base.Update( dt );

		  UpdateFrameFreeze();

		  SetAnimatorParam( "move_speed", m_ctrl.MoveHandler.GetCurrentSpeed() / 7f );

		  if ( IsRotating() )
		  {
			  var rot = Quaternion.FromToRotation( m_ctrl.Trans.forward, m_moveVec );

			  float angle = rot.eulerAngles.y;
			  if ( angle > 180 )
			  {
				  angle = 360 - angle;
			  }

			  // A yaw above 180 is a turn to the other side, so the sign flips: a yaw of 330 gives
			  // angle 30 and direction -0.5, and a yaw of 90 gives direction 1.5.
			  if ( rot.eulerAngles.y > 180 )
			  {
				  SetAnimatorParam( "direction", angle / -60f );
			  }
			  else
			  {
				  SetAnimatorParam( "direction", angle / 60f );
			  }
		  }
		  
		  if ( m_moveVec.sqrMagnitude != 0 )
		  {
			  m_ctrl.MoveHandler.SetMoveVec( m_moveVec );
		  }

		  if ( !firstFrame )
		  {
			  // A running frame countdown keeps the state open during a hit pause, even if the
			  // attack clip has already ended.
			  if ( frameCount <= 0 && !m_ctrl.AnimHandler.animator.IsInTransition( 2 ) )
			  {
				  if ( !m_ctrl.AnimHandler.animator.GetCurrentAnimatorStateInfo( 2 ).IsName( "attack" ) )
				  {
					  m_ctrl.RequestStateChange( DinosaurCtrl.State.normal, true );
				  }
			  }
		  }
		 
		  firstFrame = false;
	  }

	  public void SetSpeedMultiply( float mul )
	  {
		  m_ctrl.MoveHandler.SetSpeedMultiply( mul );
	  }

	  public bool IsRotating()
	  {
		  return m_ctrl.MoveHandler.IsRotating();
	  }

	  public void SetAnimatorParam( string p, bool b )
	  {
		  m_ctrl.AnimHandler.SetAnimatorParam( p, b );
	  }

	  public void SetAnimatorParam( string p, float value )
	  {
		  m_ctrl.AnimHandler.SetAnimatorParam( p, value );
	  }

	  public void SetAnimatorTrigger( string t )
	  {
		  m_ctrl.AnimHandler.SetAnimatorTrigger( t );
	  }

	  public bool GetAnimatorBool( string b )
	  {
		  return m_ctrl.AnimHandler.GetAnimatorBool( b );
	  }

	  private void OnAttackAnimBegin()
	  {
		  m_ctrl.DinoDmgZone.PrepareDamagingZone();
	  }

	  private void OnAttackAnimTriggeredHitPoint()
	  {
		  attackSucceed = m_ctrl.DinoDmgZone.ApplyDamage( ExploreMgr.Instance.CurrentDinosaurData.CommonAtk, false );
	  }

	  private void OnAnimEvent_Attack_Freeze()
	  {
		  if (!attackSucceed)
		  {
			  return;
		  }
		  // Clearing the flag here means one landed hit grants at most one pause.
		  attackSucceed = false;

		  // Counts the frames that cover about 0.1 seconds, then doubles them: at a deltaTime of
		  // 0.02 this is 5 * 2 = 10 frames.
		  frameCount = (int)(0.1 / Time.deltaTime) * 2;
	  }

	  private void UpdateFrameFreeze()
	  {
		  if ( frameCount <= 0 )
		  {
			  return;
		  }

		  frameCount--;
		  if ( frameCount <= 0 )
		  {
			  Time.timeScale = 1f;
		  }
	  }
  }
}
