/*
 * Path-finding test: a cube with a rotation-locked Rigidbody and RigidMovementCtrl is driven
 * through a MoveProxy that is updated every frame. Shift-click sends a move request to the clicked
 * ground point. A plain click while the cube is inactive drops it one unit above that point with
 * its velocities cleared.
 */
using UnityEngine;

namespace ModuleTest
{
	public class Test_PathFinding : MonoBehaviour
	{
		GameObject movable;
		MoveProxy mp;

		private void Start()
		{
			if (movable == null)
			{
				SetUpMovable();
			}
		}

		private void Update()
		{
			UpdateInput();
			UpdateMove();
		}

		private void SetUpMovable()
		{
			this.movable = GameObject.CreatePrimitive(PrimitiveType.Cube);
			var rigid = this.movable.AddComponent<Rigidbody>();
			// Locked rotation keeps physics collisions from tipping the cube over.
			rigid.constraints = RigidbodyConstraints.FreezeRotation;
			RigidMovementCtrl rmc = this.movable.AddComponent<RigidMovementCtrl>();
			rmc.m_rotBlendSpeed = 720;
			rmc.m_movementSpeed = 10;
			mp = new MoveProxy();
			AnimalMoveProxyHelper helper = new AnimalMoveProxyHelper(this.movable.transform, rmc);
			mp.Init(helper);
		}

		private void UpdateInput()
		{
			// Shift is checked first, so a shift-click only ever requests a move.
			if (Input.GetKey(KeyCode.LeftShift) == true && Input.GetMouseButtonDown(0) == true)
			{
				this.mp.MoveRequest(GetMousePos());
			}
			else
			if (Input.GetMouseButtonDown(0) == true && this.movable.gameObject.activeSelf == false)
			{
				this.movable.transform.position = GetMousePos() + Vector3.up;
				Rigidbody rigid = this.movable.GetComponent<Rigidbody>();
				// Velocities are cleared so the cube does not carry motion from before it was
				// dropped.
				rigid.velocity = Vector3.zero;
				rigid.angularVelocity = Vector3.zero;

				this.movable.SetActive(true);
			}
		}

		private void UpdateMove()
		{
			this.mp.Update();
		}

		private Vector3 GetMousePos()
		{
			Vector3 pos = Vector3.zero;
			Ray worldRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Ground is the y = 0 plane; a ray that misses it, because it is parallel or points
			// away, yields the zero vector.
			Plane plane = new Plane(Vector3.up, Vector3.zero);
			float dist = 0;
			if (plane.Raycast(worldRay, out dist))
			{
				pos = worldRay.GetPoint(dist);
			}

			return pos;
		}
	}
}
