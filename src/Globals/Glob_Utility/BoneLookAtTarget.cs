/*
 * Turns a named bone toward a world point in LateUpdate, after animation has posed it.
 * SetLookAtPos starts a blend from the bone's current local rotation; curTimer runs from 0 to
 * blendTime to fade the look in while the target is in front of the parent's up axis, and counts
 * down to fade out when the target is behind or StopLookAt is called. The target rotation is
 * clamped per axis by x_limit, y_limit and z_limit.
 */
using UnityEngine;

public class BoneLookAtTarget : MonoBehaviour {

	private enum State
	{
		focus_on,
		focus_off
	}

	public string boneName;
	[Range(0,90)]
	public float x_limit = 90;
	[Range(0,90)]
	public float y_limit = 30;
	[Range(0,90)]
	public float z_limit = 30;

	private bool isLookAtPos = false;
	private Vector3 lookAtPos;
	private Quaternion startRot;
	private Quaternion curRot;
	private Transform boneRoot;
	private bool isBlending = false;

	private bool isHolding = false;

	/// <summary>
	/// Length of the fade in seconds; curTimer/blendTime is the blend weight.
	/// </summary>
	private float blendTime = 0.25f;
	private float curTimer = 0;

	private State curState = State.focus_off;

	/// 通过骨骼名称进行初始骨骼头名称

	void Start () 
	{
		Init(boneName);
	}

	public void Init(string headBoneName)
	{
		boneRoot = boneRoot = Utility.FindChildByName(transform,headBoneName);
	}

	/// <summary>
	/// Entering focus_on restarts the timer at 0; entering focus_off keeps the current timer so the
	/// fade-out counts down from where the fade-in reached.
	/// </summary>
	private void ChangeState(State s)
	{
		if(s == curState)
		{
			return;
		}
		switch(s)
		{
		case State.focus_off:
			{
				isBlending = true;
				if(curTimer < 0){
					curTimer = 1;
				}
			}
			break;
		case State.focus_on:
			{
				isBlending = true;
				curTimer = 0;
			}
			break;
		default:
			break;
		}
		curState = s;
	}

	public void SetLookAtPos(Vector3 pos)
	{
		isLookAtPos = true;
		isBlending = true;
		curTimer = 0;
		ChangeState(State.focus_on);
		lookAtPos = pos;
		// Needs boneRoot to have been found by Init; its current local rotation is the pose the
		// blend starts from.
		startRot = boneRoot.localRotation;
		curRot = startRot;
	}

	public void StopLookAt()
	{
		isLookAtPos = false;	
		ChangeState(State.focus_off);	
	}

	void LateUpdate()
	{	
		if(boneRoot == null)
		{
			return;
		}

		if( !isLookAtPos && !isBlending)
		{
			return;
		}

		if(isLookAtPos)
		{
			Vector3 dir = lookAtPos - boneRoot.position;
			// The target counts as in front when it lies on the positive side of the parent's up
			// axis.
			bool isFront = Vector3.Dot(boneRoot.parent.up,dir) >= 0;
			if(isFront){
				ChangeState(State.focus_on);
			} else {
				ChangeState(State.focus_off);
			}
			//注视目标在身体背后
			if(Vector3.Dot(boneRoot.parent.up,dir) < 0)
			{
				if(isBlending)
				{
					curTimer -= Time.deltaTime;
					if(curTimer <0)
					{
						isBlending = false;
					}
				}
				if(isBlending)
				{
					// With a falling timer the weight drops, e.g. curTimer 0.125 gives 0.5, then 0
					// when the timer runs out.
					curRot = Quaternion.Lerp(boneRoot.localRotation,curRot,curTimer/blendTime);
					boneRoot.localRotation = curRot;
				}
			}
			else
			{
				if(isBlending)
				{
					curTimer += Time.deltaTime;
					if(curTimer > blendTime)
					{
						isBlending = false;
					}
				}			
				// The direction is taken into the parent's space and the bone's up axis is turned
				// to point along it.
				Vector3 lookLocalDir = boneRoot.parent.InverseTransformDirection(dir);			
				Quaternion tar = Quaternion.FromToRotation(Vector3.up,lookLocalDir);
				Quaternion realTarget = Quaternion.Euler(Clamp(tar.eulerAngles.x,x_limit),Clamp(tar.eulerAngles.y,y_limit),Clamp(tar.eulerAngles.z,z_limit));
				curRot = Quaternion.Lerp(startRot,realTarget,curTimer/blendTime);
				boneRoot.localRotation = curRot;
			}
		}
		else
		{
			ChangeState(State.focus_off);
			if(isBlending)
			{
				curTimer -= Time.deltaTime;
				if(curTimer <0)
				{
					isBlending = false;
				}
			}
			if(isBlending)
			{
				curRot = Quaternion.Lerp(boneRoot.localRotation,curRot,curTimer/blendTime);
				boneRoot.localRotation = curRot;
			}
		}
	}

	/// <summary>
	/// Wraps an Euler angle into -180..180, then limits it to ±max; e.g. 350 becomes -10 and stays
	/// within max 30, while 300 becomes -60 and is limited to -30.
	/// </summary>
	float Clamp(float value,float max)
	{
		float tempValue = value;
		if(tempValue > 180){
			tempValue -= 360;
		} else if(tempValue < -180) {
			tempValue += 360;
		}
		if( tempValue > max)
		{
			tempValue = max;
		}
		if(tempValue < -max)
		{
			tempValue = -max;
		}
		return tempValue;
	}
}
