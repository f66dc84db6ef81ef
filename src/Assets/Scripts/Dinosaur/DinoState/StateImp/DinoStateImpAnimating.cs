/*
 * Plays one animator trigger, optionally halting movement first, and returns to the normal state
 * once animator layer 0 has settled on a state other than the expected one. EnterState needs at
 * least four params in this order: trigger name, animator state name, breakable flag and
 * stop-moving flag.
 */
using UnityEngine;

namespace DinosaurControl
{
  public class DinoStateImpAnimating : DinoStateImpBase
  {
	  private bool firstFrame = false;
	  private bool breakable = false;
	  private string anim = "";

	  public DinoStateImpAnimating( DinosaurCtrl c ) : base( c )
	  {
	  }

	  public override void EnterState( params object[] param )
	  {
		  base.EnterState( param );

		  string trigger = param[ 0 ] as string;
		  anim = param[ 1 ] as string;
		  breakable = ( param[ 2 ] as bool? ).Value;
		  bool stop_moving = ( param[ 3 ] as bool? ).Value;

		  firstFrame = true;

		  if ( stop_moving )
		  {
			  m_ctrl.MoveHandler.StopMoving();
		  }

		  m_ctrl.AnimHandler.SetAnimatorTrigger( trigger );
	  }

	  public override bool IsBreakable()
	  {
		  return breakable;
	  }

	  public override void Update( float dt )
	  {
		  base.Update( dt );

		  // The entering frame is skipped because the trigger was only just set, and layer 0 may
		  // not yet report the new state or a transition into it.
		  if ( !firstFrame )
		  {
			  if ( !m_ctrl.AnimHandler.animator.IsInTransition( 0 ) )
			  {
				  if ( !m_ctrl.AnimHandler.animator.GetCurrentAnimatorStateInfo( 0 ).IsName( anim ) )
				  {
					  m_ctrl.RequestStateChange( DinosaurCtrl.State.normal, true );
				  }
			  }
		  }


		  firstFrame = false;
	  }
  }
}
