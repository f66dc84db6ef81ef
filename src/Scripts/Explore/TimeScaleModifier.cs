/*
 * Sets the global time scale to ts while enabled, and restores the value it replaced when
 * disabled.
 */
using UnityEngine;

public class TimeScaleModifier : MonoBehaviour
{
    public float ts;
    private float ts_orig;

    void OnEnable() {
        ts_orig = Time.timeScale;
        Time.timeScale = ts;
    }

	void OnDisable() {
		Time.timeScale = ts_orig;
	}
}
