using UnityEngine;

/// <summary>
/// Moves an animal's Rigidbody (the explore dinosaur, map animals, huge habitat dinosaurs) each physics step:
/// in the direction asked for this frame (SetMoveVec, re-asked every frame while the stick is held) or towards a
/// target point until it is reached (SetTargetPos), at m_movementSpeed times the speed multiplier, or at m_dashSpeed
/// while dashing. The body turns to face where it goes (or the direction set by SetTargetDir) at m_rotBlendSpeed
/// degrees per second. Icy ground (IcyArea) makes it slide, mud (MuddyArea) slows it and pushes from outside carry it,
/// each as much as its influence (0..1) says, unless the matching influence is ignored (dinosaur buffs).
/// </summary>
public class RigidMovementCtrl : MonoBehaviour
{
    public float m_movementSpeed = 5f;
    public float m_dashSpeed = 10f;
    public float m_rotBlendSpeed = 360f;
    public float m_slipInfluence;
    public float m_speedInfluence;
    public float m_externalForceInfluence;

    public float m_reachDistance = 0.2f;    // closer than this to the target point counts as arrived
    public float m_iceGrip = 1.5f;          // per second: how fast the velocity follows the wanted one on ice at full slip influence
    public float m_forceDamping = 2f;       // per second: how fast a push from outside dies away
    public float m_fallSpeed = 2f;          // sinking faster than this counts as falling

    Rigidbody m_rigidbody;
    Vector3 m_targetDir;                    // wanted facing, flat and normalized; zero keeps the current one
    Vector3 m_moveVec;                      // direction asked by SetMoveVec
    int m_moveVecFrame = -10;               // frame it was asked in
    Vector3 m_targetPos;
    bool m_hasTargetPos;
    bool m_isDashing;
    float m_speedMul = 1f;
    Vector3 m_velocity;                     // own horizontal velocity
    Vector3 m_externalVelocity;             // horizontal velocity given by pushes from outside
    Vector3 m_lastSetVelocity;              // horizontal velocity handed to the Rigidbody last step
    bool m_onIce;
    bool m_inMud;
    float m_mudMultiply = 1f;
    bool m_ignoreSlip;
    bool m_ignoreSpeed;
    bool m_ignoreForce;

    public void SetMoveVec(Vector3 vec)
    {
        vec.y = 0;
        // A zero vector is ignored, so it neither stops the dino nor refreshes the frame stamp.
        if (vec.sqrMagnitude == 0)
            return;
        m_moveVec = vec.normalized;
        m_moveVecFrame = Time.frameCount;
        // Asking for a direction cancels a point move. SetTargetPos does not clear m_moveVec, but
        // a target point wins in FixedUpdate.
        m_hasTargetPos = false;
        m_targetDir = m_moveVec;
    }

    public void SetTargetPos(Vector3 pos)
    {
        m_targetPos = pos;
        m_hasTargetPos = true;
    }

    public void SetTargetDir(Vector3 dir)
    {
        dir.y = 0;
        if (dir.sqrMagnitude > 0)
            m_targetDir = dir.normalized;
    }

    public Vector3 GetTargetDir()
    {
        if (m_targetDir.sqrMagnitude > 0)
            return m_targetDir;
        Vector3 forward = transform.forward;
        forward.y = 0;
        return forward.normalized;
    }

    public void StopMoving()
    {
        m_hasTargetPos = false;
        // A stamp this old never passes the one-frame window in FixedUpdate.
        m_moveVecFrame = -10;
        m_velocity = Vector3.zero;
        m_externalVelocity = Vector3.zero;
        m_lastSetVelocity = Vector3.zero;
        if (m_rigidbody == null)
            m_rigidbody = GetComponent<Rigidbody>();
        // Vertical velocity is kept so that falling continues.
        if (m_rigidbody != null && !m_rigidbody.isKinematic)
            m_rigidbody.velocity = new Vector3(0, m_rigidbody.velocity.y, 0);
    }

    public void BeginDash()
    {
        m_isDashing = true;
    }

    public void StopDash()
    {
        m_isDashing = false;
    }

    public float GetDashSpeed()
    {
        return m_dashSpeed;
    }

    public float GetCurrentSpeed()
    {
        return m_velocity.magnitude;
    }

    public void SetSpeedMultiply(float mul)
    {
        m_speedMul = mul;
    }

    public bool HasReachTarget()
    {
        return !m_hasTargetPos;
    }

    public bool IsRotating()
    {
        if (m_rotBlendSpeed <= 0 || m_targetDir.sqrMagnitude == 0)
            return false;
        return Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, Yaw(m_targetDir))) > 1f;
    }

    public bool IsFalling()
    {
        if (m_rigidbody == null)
            m_rigidbody = GetComponent<Rigidbody>();
        return m_rigidbody != null && !m_rigidbody.isKinematic && m_rigidbody.velocity.y < -m_fallSpeed;
    }

    public void SetIgnoreSlipInfluence(bool ignore)
    {
        m_ignoreSlip = ignore;
    }

    public void SetIgnoreSpeedInfluence(bool ignore)
    {
        m_ignoreSpeed = ignore;
    }

    public void SetIgnoreForceInfluence(bool ignore)
    {
        m_ignoreForce = ignore;
    }

    // Sent by IcyArea / MuddyArea from OnTriggerStay: they hold for the next physics step.
    public void OnIcyAreaDetected()
    {
        m_onIce = true;
    }

    public void OnMuddyAreaDetected(float multiply)
    {
        m_inMud = true;
        m_mudMultiply = multiply;
    }

    void OnDisable()
    {
        StopMoving();
    }

    void FixedUpdate()
    {
        float dt = Time.deltaTime;
        // A zero dt would divide by zero at dist / dt.
        if (dt <= 0)
            return;
        if (m_rigidbody == null)
            m_rigidbody = GetComponent<Rigidbody>();

        bool onIce = m_onIce && !m_ignoreSlip;
        bool inMud = m_inMud && !m_ignoreSpeed;
        // The flags are cleared every step, so the areas must report again each step while the
        // body stays inside.
        m_onIce = false;
        m_inMud = false;

        // A dash ignores the speed multiply, including the overload slowdown, but mud still slows
        // it.
        float speed = m_isDashing ? m_dashSpeed : m_movementSpeed * m_speedMul;
        if (inMud)
            speed *= Mathf.Lerp(1f, m_mudMultiply, Mathf.Clamp(m_speedInfluence, 0f, 1f));

        Vector3 wanted = Vector3.zero;
        if (m_hasTargetPos)
        {
            Vector3 toTarget = m_targetPos - transform.position;
            toTarget.y = 0;
            float dist = toTarget.magnitude;
            if (dist <= m_reachDistance)
            {
                m_hasTargetPos = false;
                m_velocity = Vector3.zero;
            }
            else
            {
                m_targetDir = toTarget / dist;
                // The speed is capped so one step never carries the body past the target.
                wanted = m_targetDir * Mathf.Min(speed, dist / dt);
            }
        }
        else if (Time.frameCount - m_moveVecFrame <= 1)
        {
            wanted = m_moveVec * speed;
        }

        // On ice the velocity only slowly follows the wanted one: the animal slides.
        float grip = 1f;
        if (onIce)
            grip = Mathf.Lerp(1f, Mathf.Min(1f, m_iceGrip * dt), Mathf.Clamp(m_slipInfluence, 0f, 1f));
        m_velocity = Vector3.Lerp(m_velocity, wanted, grip);

        if (m_rigidbody != null && !m_rigidbody.isKinematic)
        {
            // Whatever the body gained beyond what was handed to it last step came from outside.
            Vector3 current = m_rigidbody.velocity;
            Vector3 pushed = new Vector3(current.x - m_lastSetVelocity.x, 0, current.z - m_lastSetVelocity.z);
            float force = m_ignoreForce ? 0f : Mathf.Clamp(m_externalForceInfluence, 0f, 1f);
            // With damping 2 and dt = 0.02, a push loses 4% per step.
            m_externalVelocity = Vector3.Lerp(m_externalVelocity + pushed * force, Vector3.zero, Mathf.Min(1f, m_forceDamping * dt));
            m_lastSetVelocity = m_velocity + m_externalVelocity;
            m_rigidbody.velocity = new Vector3(m_lastSetVelocity.x, current.y, m_lastSetVelocity.z);
        }
        else
        {
            // A kinematic body is moved directly, so pushes from outside have no effect on it.
            transform.position += m_velocity * dt;
        }

        if (m_targetDir.sqrMagnitude > 0 && m_rotBlendSpeed > 0)
        {
            float yaw = transform.eulerAngles.y;
            float step = m_rotBlendSpeed * dt;
            // The turn is limited per step. At 360 degrees per second and dt = 0.02, that is 7.2
            // degrees.
            transform.rotation = Quaternion.Euler(0, yaw + Mathf.Clamp(Mathf.DeltaAngle(yaw, Yaw(m_targetDir)), -step, step), 0);
        }
    }

    static float Yaw(Vector3 dir)
    {
        return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
    }
}
