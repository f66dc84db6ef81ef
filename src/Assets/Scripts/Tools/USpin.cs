/*
 * Spins the object by rotationsPerSecond full turns per axis, through its Rigidbody in FixedUpdate
 * if it has one, otherwise through its Transform in Update.
 */
using UnityEngine;

public class USpin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);
	
	Rigidbody mRb;
	Transform mTrans;
	
	void Start()
	{
		mTrans = transform;
		mRb = GetComponent<Rigidbody>();
	}

	void Update()
	{
		if (mRb == null) ApplyDelta(Time.deltaTime);
	}

	void FixedUpdate()
	{
		if (mRb != null) ApplyDelta(Time.deltaTime);
	}

	public void ApplyDelta(float delta)
	{

		// At 0.1 turns per second, one second becomes 36 degrees.
		delta*=360;

		Quaternion offset = Quaternion.Euler(rotationsPerSecond * delta);
		if (mRb == null)
			mTrans.rotation = mTrans.rotation * offset;

		else
			mRb.MoveRotation(mRb.rotation * offset);
	}
}
