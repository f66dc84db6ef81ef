/*
 * Death state. An optional bool in param[0], false when absent, is passed on to
 * OutOfStaminaLoseAllGathering, and input stays blocked from entry until the state is left.
 */
using UnityEngine;

namespace DinosaurControl
{
	public class DinoStateImpDead : DinoStateImpBase
	{
		public DinoStateImpDead( DinosaurCtrl c ) : base( c )
		{
		}

		public override void EnterState( params object[] param )
		{
			base.EnterState( param );

			bool needNoTip = false;
			if ( param.Length > 0 )
			{
				needNoTip = (bool)param[ 0 ];
			}

			m_ctrl.BlockInput();

			m_ctrl.AnimHandler.SetAnimatorTrigger( "die" );

			ExploreMgr.Instance.OutOfStaminaLoseAllGathering( needNoTip );
		}

		public override void LeaveState()
		{
			base.LeaveState();

			m_ctrl.UnBlockInput();
		}
	}
}
