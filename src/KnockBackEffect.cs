/*
 * Pushes an object along dir for a set time by turning its movement controller into a fast dash
 * with rotation blending off, then restores the saved settings and removes itself. spd, time and
 * dir must be set before Start runs.
 */
using UnityEngine;

public class KnockBackEffect : MonoBehaviour
{
    public float spd;
    public float time;
    public Vector3 dir;
    private RigidMovementCtrl ctrl;
    private float orig_dash_spd;
    private float orig_rotblend_spd;
    private Vector3 orig_dir;

	// Use this for initialization
	void Start () {
        ctrl = GetComponent<RigidMovementCtrl>();
        orig_dash_spd = ctrl.m_dashSpeed;
        orig_rotblend_spd = ctrl.m_rotBlendSpeed;
        orig_dir = ctrl.GetTargetDir();
        ctrl.m_dashSpeed = spd;
        // A blend speed of zero keeps the object from turning toward the push direction while it
        // is knocked back.
        ctrl.m_rotBlendSpeed = 0;
        ctrl.BeginDash();
	}
	
	// Update is called once per frame
	void Update () {
        time -= Time.deltaTime;
        if (time < 0)
        {
            ctrl.StopDash();
            ctrl.StopMoving();
            // Restores the saved facing and speeds in the opposite order to Start, and Destroy
            // removes only this component.
            ctrl.SetTargetDir(orig_dir);
            ctrl.m_dashSpeed = orig_dash_spd;
            ctrl.m_rotBlendSpeed = orig_rotblend_spd;
            Destroy(this);
            return;
        }
        // Each frame re-aims at a point 5 units ahead along dir, so the target stays ahead of the
        // object and is never reached while the push lasts.
        ctrl.SetTargetPos(ctrl.transform.position + dir * 5f);
	}
}
