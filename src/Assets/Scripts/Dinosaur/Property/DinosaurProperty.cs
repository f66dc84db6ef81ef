/*
 * Mutable runtime stats of the controlled dinosaur: current stamina and boost, the boost cap and
 * restore rates, foliage interaction levels, the morph id, and one counter per buff signal.
 * ResetProperty fills these from ExploreMgr's current dinosaur data and from the DinosaurData
 * given to the constructor. TakeEffect and RemoveEffect apply and undo a MapBuffData according to
 * its attribute. They push movement changes into ctrl.MoveHandler and ask ctrl to recheck flags
 * for effects that change visible state.
 */
using UnityEngine;

namespace DinosaurControl
{
	public class DinosaurProperty
	{
		public float stamina_cur;

		public float speed_final;
		public float speed_base;
		public float speed_delta = 0f;
		public float speed_mul = 1f;

		public float boost_cur;

		public float boost_max_final;
		public float boost_max_base;
		public float boost_max_delta = 0f;
		public float boost_max_mul = 1f;

		public float boost_inc_spd_stay_final;
		public float boost_inc_spd_stay_base;
		public float boost_inc_spd_stay_delta = 0f;
		public float boost_inc_spd_stay_mul = 1f;

		public float boost_inc_spd_moving_final;
		public float boost_inc_spd_moving_base;
		public float boost_inc_spd_moving_delta = 0f;
		public float boost_inc_spd_moving_mul = 1f;

		public int foliage_interact_a_base;
		public int foliage_interact_a_final;
		public int foliage_interact_b_base;
		public int foliage_interact_b_final;
		public int foliage_interact_c_base;
		public int foliage_interact_c_final;

		public int morph;

		/// <summary>
		/// Signals are counters rather than bools so that overlapping buffs of the same kind stack:
		/// two invincible buffs make 2, and the effect stays on until both are removed and the
		/// count is back to 0.
		/// </summary>
		public int signal_ignore_powerup;
		public int signal_invisible;
		public int signal_gigantism;
		public int signal_boost_no_consume;
		public int signal_lock_boost;
		public int signal_lock_attack;
		public int signal_lock_move;
		public int signal_invincible;
		public int signal_model_transparent;
		public int signal_prevent_foliage_damage;
		public int signal_prevent_influence_slip;
		public int signal_prevent_influence_speed;
		public int signal_prevent_influence_force;

		public DinosaurCtrl ctrl;
		public DinosaurData data;

		public float last_qte_battle_time = -1f;

		public DinosaurProperty( DinosaurCtrl c, DinosaurData d )
		{
			ctrl = c;
			data  = d;
		}

		public void ResetProperty()
		{
			stamina_cur = ExploreMgr.Instance.CurrentDinosaurData.m_rtData.m_stamina;

			// Boost is stored at ten times maxBoost, and each ConsumeBoost removes 10, so a
			// maxBoost of 3 gives a bar of 30 that allows three consumes from full.
			var num = 10;

			boost_max_base = ExploreMgr.Instance.CurrentDinosaurData.maxBoost * num;
			boost_max_final = boost_max_base;
			boost_cur = boost_max_base;

			// The restore rates come from the constructor's data, while stamina, the boost cap and
			// foliage values come from ExploreMgr.Instance.CurrentDinosaurData.
			boost_inc_spd_stay_base = data.BoostRestoreRateStill;
			boost_inc_spd_stay_final = boost_inc_spd_stay_base;

			boost_inc_spd_moving_base = data.BoostRestoreRateMove;
			boost_inc_spd_moving_final = boost_inc_spd_moving_base;

			morph = 0;

			foliage_interact_a_base = ExploreMgr.Instance.CurrentDinosaurData.m_upgradeData.foliageInteract[ 0 ];
			foliage_interact_b_base = ExploreMgr.Instance.CurrentDinosaurData.m_upgradeData.foliageInteract[ 1 ];
			foliage_interact_c_base = ExploreMgr.Instance.CurrentDinosaurData.m_upgradeData.foliageInteract[ 2 ];

			foliage_interact_a_final = foliage_interact_a_base;
			foliage_interact_b_final = foliage_interact_b_base;
			foliage_interact_c_final = foliage_interact_c_base;

			signal_ignore_powerup = 0;
			signal_invisible = 0;
			signal_gigantism = 0;
			signal_boost_no_consume = 0;
			signal_lock_boost = 0;
			signal_lock_attack = 0;
			signal_lock_move = 0;
			signal_invincible = 0;
			signal_model_transparent = 0;
			signal_prevent_foliage_damage = 0;
			signal_prevent_influence_slip = 0;
			signal_prevent_influence_speed = 0;
			signal_prevent_influence_force = 0;
		}

		public void AddStamina( float add ) 
		{
			stamina_cur += add;
			// Only the upper bound is enforced here; ConsumeStamina is the path that floors
			// stamina at 0.
			if (stamina_cur > ctrl.MaxStamina)
			{
			   stamina_cur = ctrl.MaxStamina;
			}
		}

		public void ConsumeStamina( float d )
		{
			stamina_cur -= d;
			if ( stamina_cur < 0 )
			{
				stamina_cur = 0;
			}
		}

		public void ConsumeBoost()
		{
			var num = 10;
			boost_cur -= num;
			// The result is floored at 0, so 7 minus 10 leaves 0 rather than -3.
			if (boost_cur < 0)
			{
				boost_cur = 0;
			}
		}

		public void TakeEffect( MapBuffData b )
		{
			switch ( (BuffType)b.attribute )
			{
			case BuffType.speed:
				{
				  // The speed prop computes the buffed value, and that result becomes the live
				  // movement speed.
				  ctrl.MoveHandler.m_movementSpeed = data.GetProp( AttribType.move_speed ).CalcBattleBuff_Add( b );
				}
			  break;
			  case BuffType.strength:
				  {
					  data.GetProp( AttribType.strength ).CalcBattleBuff_Add( b );
				  }
				  break;
			  case BuffType.stamina:
				  {
					  // Stamina and boost buffs are one-off additions clamped to their range;
					  // RemoveEffect has no case for them, so they are not undone.
					  stamina_cur += b.para;
					  _Clamp( ref stamina_cur, 0, ctrl.MaxStamina );

					  // The die check follows every stamina change, since clamping may leave
					  // stamina at exactly 0.
					  RequestFlagCheck( FlagCheckType.check_die );
				  }
				  break;
			  case BuffType.boost:
				  {
					  boost_cur += b.para;
					  _Clamp( ref boost_cur, 0, boost_max_final );
				  }
				  break;
			  case BuffType.ignore_powerup:
				  {
					  signal_ignore_powerup++;
				  }
				  break;
			  case BuffType.gigantism:
				  {
					  signal_gigantism++;

					  RequestFlagCheck( FlagCheckType.check_gigantism );
				  }
				  break;
			  case BuffType.invisible:
				  {
					  signal_invisible++;

					  RequestFlagCheck( FlagCheckType.check_invisible );
				  }
				  break;
			  case BuffType.boost_no_consume:
				  {
					  signal_boost_no_consume++;

					  RequestFlagCheck( FlagCheckType.check_boost_no_consume );
				  }
				  break;
			  case BuffType.boost_lock:
				  {
					  signal_lock_boost++;
				  }
				  break;
			  case BuffType.attack_lock:
				  {
					  signal_lock_attack++;
				  }
				  break;
			  case BuffType.invincible:
				  {
					  signal_invincible++;
				  }
				  break;
			  case BuffType.model_transparent:
				  {
					  signal_model_transparent++;

					  RequestFlagCheck( FlagCheckType.check_model_transparent );
				  }
				  break;
			  case BuffType.prevent_foliage_damage:
				  {
					  signal_prevent_foliage_damage++;
				  }
				  break;

			  case BuffType.prevent_influence_slip:
				  {
					  signal_prevent_influence_slip++;
					  // The MoveHandler flag follows the count, so removing one of two slip buffs
					  // (2 to 1) keeps slip ignored.
					  ctrl.MoveHandler.SetIgnoreSlipInfluence( signal_prevent_influence_slip > 0 );
				  }
				  break;

			  case BuffType.prevent_influence_speed:
				  {
					  signal_prevent_influence_speed++;
					  ctrl.MoveHandler.SetIgnoreSpeedInfluence( signal_prevent_influence_speed > 0 );
				  }
				  break;

			  case BuffType.prevent_influence_force:
				  {
					  signal_prevent_influence_force++;
					  ctrl.MoveHandler.SetIgnoreForceInfluence( signal_prevent_influence_force > 0);
				  }
				  break;

				case BuffType.morph:
				  {
					  // morph holds the buff's id, and RemoveEffect sets it back to 0.
					  morph = b.id;

					  RequestFlagCheck( FlagCheckType.check_morph );
				  }
				  break;
				case BuffType.foliage_interact_a:
				  {
					  // A foliage buff overwrites the final level with para truncated to an int;
					  // removing it restores the base value loaded by ResetProperty.
					  foliage_interact_a_final = (int)b.para;
				  }
				  break;
				case BuffType.foliage_interact_b:
				  {
					  foliage_interact_b_final = (int)b.para;
				  }
				  break;
				case BuffType.foliage_interact_c:
				  {
					  foliage_interact_c_final = (int)b.para;
				  }
				  break;
			}
		}

		public void RemoveEffect( MapBuffData b )
		{
			switch ( (BuffType)b.attribute )
			{
			 case BuffType.speed:
				 {
				  ctrl.MoveHandler.m_movementSpeed = data.GetProp( AttribType.move_speed ).CalcBattleBuff_Remove( b );
				 }
			  break;
			  case BuffType.strength:
				  {
					  data.GetProp( AttribType.strength ).CalcBattleBuff_Remove( b );
				  }
				  break;
			  case BuffType.ignore_powerup:
				  {
					  signal_ignore_powerup--;
				  }
				  break;
			  case BuffType.gigantism:
				  {
					  signal_gigantism--;

					  RequestFlagCheck( FlagCheckType.check_gigantism );
				  }
				  break;
			  case BuffType.invisible:
				  {
					  signal_invisible--;

					  RequestFlagCheck( FlagCheckType.check_invisible );
				  }
				  break;
			  case BuffType.boost_no_consume:
				  {
					  signal_boost_no_consume--;

					  RequestFlagCheck( FlagCheckType.check_boost_no_consume );
				  }
				  break;
			  case BuffType.boost_lock:
				  {
					  signal_lock_boost--;
				  }
				  break;
			  case BuffType.attack_lock:
				  {
					  signal_lock_attack--;
				  }
				  break;
			  case BuffType.invincible:
				  {
					  signal_invincible--;
				  }
				  break;
			  case BuffType.model_transparent:
				  {
					  signal_model_transparent--;

					  RequestFlagCheck( FlagCheckType.check_model_transparent );
				  }
				  break;
			  case BuffType.prevent_foliage_damage:
				  {
					  signal_prevent_foliage_damage--;
				  }
				  break;

			  case BuffType.prevent_influence_slip:
				  {
					  signal_prevent_influence_slip--;
					  ctrl.MoveHandler.SetIgnoreSlipInfluence( signal_prevent_influence_slip > 0 );
				  }
				  break;

			  case BuffType.prevent_influence_speed:
				  {
					  signal_prevent_influence_speed--;
					  ctrl.MoveHandler.SetIgnoreSpeedInfluence( signal_prevent_influence_speed > 0 );
				  }
				  break;

			  case BuffType.prevent_influence_force:
				  {
					  signal_prevent_influence_force--;
					  ctrl.MoveHandler.SetIgnoreForceInfluence( signal_prevent_influence_force > 0 );
				  }
				  break;

				case BuffType.morph:
				  {
					  morph = 0;

					  RequestFlagCheck( FlagCheckType.check_morph );
				  }
				  break;
				case BuffType.foliage_interact_a:
				  {
					  foliage_interact_a_final = foliage_interact_a_base;
				  }
				  break;
				case BuffType.foliage_interact_b:
				  {
					  foliage_interact_b_final = foliage_interact_b_base;
				  }
				  break;
				case BuffType.foliage_interact_c:
				  {
					  foliage_interact_c_final = foliage_interact_c_base;
				  }
				  break;
			}
		}

		private void _NonNegative( ref float p )
		{
			if ( p < 0 ) p = 0;
		}

		/// <summary>
		/// max is checked before min, so if min is greater than max the result ends up as min.
		/// </summary>
		private void _Clamp( ref float p, float min, float max )
		{
			if ( p > max )
			{
				p = max;
			}
			if ( p < min )
			{
				p = min;
			}
		}
			
		/// <summary>
		/// Computes final = (orig + delta) * mul. With orig 10, a trans param of 2 makes delta 2
		/// and final 12. A following scale of 0.5 makes mul 1.5 and final 18. An overwrite sets
		/// final directly without touching delta or mul.
		/// </summary>
		private void _TakeEffect_Common( float orig, float param, int paramType, ref float delta, ref float mul, ref float final )
		{
			switch ( (BuffParamType)paramType )
			{
			  case BuffParamType.overwrite:
				  {
					  final = param;
				  }
				  break;
			  case BuffParamType.trans:
				  {
					  delta = delta + param;
					  final = ( orig + delta ) * mul;
				  }
				  break;
			  case BuffParamType.scale:
				  {
					  mul = mul + param;
					  final = ( orig + delta ) * mul;
				  }
				  break;
			}
		}

		/// <summary>
		/// Undoes one _TakeEffect_Common step given the same orig, param and type. From delta 2 and
		/// mul 1.5, removing a scale of 0.5 gives mul 1 and final 12. Removing an overwrite
		/// recomputes final from the delta and mul that were kept.
		/// </summary>
		private void _RemoveEffect_Common( float orig, float param, int paramType, ref float delta, ref float mul, ref float final )
		{
			
			switch ( (BuffParamType)paramType )
			{
			  case BuffParamType.overwrite:
				  {
					  final = ( orig + delta ) * mul;
				  }
				  break;
			  case BuffParamType.trans:
				  {
					  delta = delta - param;
					  final = ( orig + delta ) * mul;
				  }
				  break;
			  case BuffParamType.scale:
				  {
					  mul = mul - param;
					  final = ( orig + delta ) * mul;
				  }
				  break;
			}
		}

		/// <summary>
		/// Flips the flag toward the state the signal asks for and reports whether it flipped. A
		/// signal of 1 with the flag false sets it true and returns true. A signal of 0 with the
		/// flag true sets it false and returns true. Otherwise nothing changes and it returns
		/// false.
		/// </summary>
		private bool RequireSwitchFlag( int signal, ref bool flag )
		{
			  bool state = false;
			  if ( signal > 0 )
			  {
				  state = !flag;
			  }
			  else
			  {
				  state = flag;
			  }
			  if ( state )
			  {
				  flag = !flag;
			  }

			  return state;
		}

		private void RequestFlagCheck( FlagCheckType t )
		{
			ctrl.RequestFlagCheck( t );
		}
	}
}
