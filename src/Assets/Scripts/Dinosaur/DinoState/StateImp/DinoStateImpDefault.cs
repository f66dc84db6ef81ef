/*
 * Default free-movement state. On entry it takes its direction from an active touch drag,
 * otherwise from an optional Vector3 param, and otherwise it stops. Each Update raycasts for
 * obstacles on every third call, feeds move_speed and the turn direction to the animator, and
 * pushes the move vector to MoveHandler. It also requests the attack state once the damage zone
 * reports a target. Screen taps steer by projecting the touch onto the ground plane. TryDash
 * spends boost and dashes toward the nearest attackable animal inside a forward cone, or straight
 * ahead if there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DinosaurControl
{
	public class DinoStateImpDefault : DinoStateImpMovable
	{
		int m_collisionLayer;

		/// <summary>
		/// With a skip of 2, the counter runs 0, 1, 2, so the raycast happens on every third
		/// CheckCollision call.
		/// </summary>
		int m_collisionCheckFrameSkip = 2;
		int m_collisionCheckFrameCount = 0;
		/// <summary>
		/// The half-angle, in degrees, of the forward cone in which dash auto-targeting accepts an
		/// animal; a value below 1 turns targeting off.
		/// </summary>
		float m_dashAutoTrackAngle = 60f;

		DamagingZone m_dmgZone;

		/// <summary>
		/// A factor applied to every multiplier in SetSpeedMultiply; the default of 1 leaves speeds
		/// unchanged, e.g. mul 1.5 with a factor of 0.8 passes 1.2.
		/// </summary>
		protected float m_overloadSpdCoe = 1;

		public DinoStateImpDefault( DinosaurCtrl c ) : base( c )
		{
		}

		public override void Init()
		{
			base.Init();

			m_collisionLayer	 = LayerMask.GetMask( new string[] {"Wall", "Ground", "Destructible"} );
		}

		public override void EnterState( params object[] param )
		{
			base.EnterState( param );

            // A finger still on the touch pad takes precedence, so the current drag direction is
            // used and param is ignored.
            if (UITouchPadInterface.Instance.IsTouching())
            {
              	On_Drag( UITouchPadInterface.Instance.DragDir );
            }
            else
            {
				// A null or empty param both mean the dinosaur should stand still.
				if ( param == null )
				{	  
				  m_moveVec = Vector3.zero;
				  m_ctrl.MoveHandler.StopMoving();
				}
				else if ( param.Length < 1 )
				{
				  m_moveVec = Vector3.zero;
				  m_ctrl.MoveHandler.StopMoving();
				}
				else
				{
				  m_moveVec = ( param[ 0 ] as Vector3? ).Value;
				}

				OnMoveVecChange( m_moveVec, 1f );
            }

			m_ctrl.AnimHandler.SetAnimatorTrigger( "back_to_idle" );
			SetAnimatorParam( "direction", 0f );

		}

		public override void Update( float dt )
		{
			base.Update( dt );

			CheckCollision();

			// move_speed is the current speed divided by 7, so a speed of 3.5 gives 0.5.
			SetAnimatorParam( "move_speed", m_ctrl.MoveHandler.GetCurrentSpeed() / 7f );

			if ( m_ctrl.MoveHandler.IsRotating() )
			{
				var rot = Quaternion.FromToRotation( m_ctrl.Trans.forward, m_moveVec );

				float angle = rot.eulerAngles.y;
				if (angle > 180)
                {
					angle = 360 - angle;
                }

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

			// This is checked every frame; OnEnemyDetected switches state only while attacks are
			// not locked.
			if ( m_ctrl.DinoDmgZone.HasTarget( false ) )
			{
				OnEnemyDetected();
			}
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

		public override void On_SingleTap( Vector2 p )
		{
			MoveToDir( p );
		}

		public override void On_DoubleTap( Vector2 p )
		{
			MoveToDir( p );
		}

		public override void On_LongTap( Vector2 p )
		{
			MoveToDir( p );
		}

		public override void On_SecondTouch( Vector2 p )
		{
			MoveToDir( p );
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

		        public bool CheckCollision()
		        {
			// On skipped frames it returns false without casting, so a true result can only come
			// from the third call.
			if ( m_collisionCheckFrameCount < m_collisionCheckFrameSkip )
			{
				m_collisionCheckFrameCount++;

				return false;
			}

			m_collisionCheckFrameCount = 0;

			if ( m_moveVec.sqrMagnitude != 0 )
			{
				// The ray starts one unit above the dinosaur's position and reaches one unit along
				// the move direction. It tests the Wall, Ground and Destructible layers and
				// ignores triggers. A hit zeroes the move vector and sets "block?".
				if ( Physics.Raycast( new Ray()
				{
					  origin = m_ctrl.Trans.position + Vector3.up, 
					  direction = m_moveVec
				}, 1f, m_collisionLayer, QueryTriggerInteraction.Ignore ) )
				{
					m_moveVec = Vector3.zero;
					SetAnimatorParam( "block?", true );
					return true;
				}
			   
				SetAnimatorParam( "block?", false );
			}
			// When the move vector is zero, no ray is cast and "block?" keeps its last value.
			return false;
		}

		public void OnEnemyDetected()
		{
			if ( !m_ctrl.IsLockAttack() )
			{
				m_ctrl.RequestStateChange( DinosaurCtrl.State.attack, false );
			}
		}

		public void SetSpeedMultiply( float mul  )
		{
			mul *= m_overloadSpdCoe;

			m_ctrl.MoveHandler.SetSpeedMultiply( mul );
		}

		public void MoveToDir( Vector2 pos )
		{
			// The plane is horizontal and passes through the dinosaur's position, so the picked
			// point is at the dinosaur's height and the resulting direction is level. If the ray
			// misses the plane, the move vector is left unchanged.
			Ray ray = Camera.main.ScreenPointToRay( new Vector3( pos.x, pos.y, 0 ) );
			Plane pickPlane = new Plane( Vector3.up, m_ctrl.Trans.position );
			float resultLength = 1;

			if ( pickPlane.Raycast( ray, out resultLength ) )
			{
				Vector3 pickPoint = ray.GetPoint( resultLength );

				Vector3 forwardVec = ( pickPoint - m_ctrl.Trans.position ).normalized;

				OnMoveVecChange( forwardVec, 1f );
			}
		}

		public void TryDash()
		{
			if ( !m_ctrl.IsLockBoost() )
			{
				// A boost lock blocks the dash entirely. The no-consume signal skips the energy
				// check. Otherwise, too little energy aborts before any state change.
				if ( !m_ctrl.IsBoostNoConsume() )
				{
					if (m_ctrl.IsEnoughBoostEnergy())
					{
						m_ctrl.ConsumeBoost();
					}
					else
					{
						return;
          }
				}
				else
				{
					Utility.Log( "boost no consume" );
				}

                Transform target = null;
                Vector3 dashDir = Vector3.zero;
                if (_GetDashTarget(ref target))
                {
                    dashDir = target.position - m_ctrl.Trans.position;
                    dashDir.y = 0;
                    dashDir.Normalize();
                }
                else
                {
                   dashDir = m_ctrl.Trans.forward;
                }

                m_ctrl.RequestStateChange( DinosaurCtrl.State.dash, true, dashDir );
			}
		}

        private bool _GetDashTarget(ref Transform trans)
        {
            trans = null;
            if (m_dashAutoTrackAngle < 1f)
            {
                return false;
            }

            float maxDistance = ExploreMgr.Instance.CurrentDinosaurData.boostDistance;
            Collider[] collidersHit = Physics.OverlapSphere(m_ctrl.Trans.position, maxDistance, LayerMask.GetMask("Animal"), QueryTriggerInteraction.Ignore );
            if (collidersHit.Length < 1)
            {
                return false;
            }

            // Only non-trigger colliders tagged "Animal" whose SpawnableAnimal reports
            // CanBeAttacked become candidates.
            var cachedTargets = new List<Transform>();
			for ( int i=0; i<collidersHit.Length; i++ )
			{
				Collider target = collidersHit[ i ];

				if ( target.isTrigger )
				{
					continue;
				}

				if ( !target.CompareTag( "Animal" ) )
				{
					continue;
				}
					
				var animal = target.GetComponent<SpawnableAnimal>();

				if ( animal != null && animal.CanBeAttacked() )
				{
					cachedTargets.Add(target.transform);
				}
			}

            if (cachedTargets.Count < 1)
            {
                return false;
            }
            // Candidates are sorted by ascending squared distance, so the loop below accepts the
            // nearest one inside the cone: if the closest is 90 degrees off forward and the next
            // is 30 degrees off, the second is chosen.
            cachedTargets.Sort((A, B) =>
            {
                return Vector3.SqrMagnitude(m_ctrl.Trans.position - A.position).CompareTo(Vector3.SqrMagnitude(m_ctrl.Trans.position - B.position));
            });

            for (int i=0; i<cachedTargets.Count; ++i)
            {
                Vector3 vec = cachedTargets[i].position - m_ctrl.Trans.position;
                // Vector3.Angle uses the full 3D offset, so a difference in height also widens the
                // measured angle.
                if (Vector3.Angle(m_ctrl.Trans.forward, vec) > m_dashAutoTrackAngle)
                {
                    continue;
                }
                trans = cachedTargets[i];
                return true;
            }
            return false;
        }

		public bool IsDraging()
		{
			return m_isDrag;
		}
	}
}
