/*
 * Moves the object along a sine wave every frame. The coordinate chosen by wave is overwritten
 * with a sine of another coordinate plus real time since startup, in world or local space.
 */
using UnityEngine;

public class WaveMotion : MonoBehaviour
{
	
	/// <summary>
	/// Each name gives the axis that drives the phase, then the axis that receives the amplitude.
	/// </summary>
	public enum _WaveType
	{
		axis_X_amp_Y,
		axis_X_amp_Z,
		axis_Y_amp_X,
		axis_Y_amp_Z,
		axis_Z_amp_X,
		axis_Z_amp_Y,
	}
	
	public _WaveType wave;
	public bool inWorldSpace;
	public float waveSpeed = 1.0f;
	public float waveAmplitudeCoe = 1.0f;
	public float waveLengthMul = 1.0f;
	
	// Update is called once per frame
	void Update ()
	{
		Wave ();
	}
	
	void Wave ()
	{
		Vector3 vec3;
		
		if (inWorldSpace)
			vec3 = transform.position;
		else
			vec3 = transform.localPosition;
		
		
		switch (wave) {
		case _WaveType.axis_X_amp_Y:
			// The amplitude axis is replaced, not offset, so its starting value is lost: with x at
			// 0, speed 1 and coefficient 2, y swings between -2 and 2 around zero.
			// realtimeSinceStartup keeps the wave moving while Time.timeScale is 0.
			vec3.y = Mathf.Sin (vec3.x * waveLengthMul + Time.realtimeSinceStartup * waveSpeed) * waveAmplitudeCoe;
			break;
		
		case _WaveType.axis_X_amp_Z:
			vec3.z = Mathf.Sin (vec3.x * waveLengthMul + Time.realtimeSinceStartup * waveSpeed) * waveAmplitudeCoe;
			break;
		
		
		case _WaveType.axis_Y_amp_X:
			vec3.x = Mathf.Sin (vec3.y * waveLengthMul + Time.realtimeSinceStartup * waveSpeed) * waveAmplitudeCoe;
			break;
		
		case _WaveType.axis_Y_amp_Z:
			vec3.z = Mathf.Sin (vec3.y * waveLengthMul + Time.realtimeSinceStartup * waveSpeed) * waveAmplitudeCoe;
			break;
		
		case _WaveType.axis_Z_amp_X:
			vec3.x = Mathf.Sin (vec3.z * waveLengthMul + Time.realtimeSinceStartup * waveSpeed) * waveAmplitudeCoe;
			break;
		
		case _WaveType.axis_Z_amp_Y:
			vec3.y = Mathf.Sin (vec3.z * waveLengthMul + Time.realtimeSinceStartup * waveSpeed) * waveAmplitudeCoe;
			break;
		}
		
		if (inWorldSpace)
			transform.position = vec3;
		else
			transform.localPosition = vec3;
	}
}
