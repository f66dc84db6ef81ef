/*
 * Makes the object sway when a solid Player or Animal collider enters its trigger. It swings about
 * a horizontal axis perpendicular to the push direction, back and forth between two rotations. The
 * amplitude shrinks by m_dampingCoe on each swing until it falls below 5 degrees. Player contact
 * also plays a grass sound.
 */
using UnityEngine;

public class ShakeOnCollision : MonoBehaviour
{
    public float m_maxAmplitudeAngle = 60;
    public float m_dampingCoe = 0.8f;
    public float m_shakeSpeed = 2.0f;

    private float m_curAmplitudeAngle;
    private bool m_flip;
    private Vector3 m_rotAxis;

    Quaternion m_lerpQuaternionA;
    Quaternion m_lerpQuaternionB;
    float m_lerpValue;

    Quaternion m_origRotateion;

    void Start ()
    {
        // Sway rotations are always built from this starting rotation, so repeated hits do not add
        // up to a lasting tilt.
        m_origRotateion = transform.rotation;
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.isTrigger)
        {
            return;
        }

        if(!col.gameObject.CompareTag("Player") && !col.gameObject.CompareTag("Animal"))
        {
            return;
        }

        // The direction is flattened to the ground plane, then turned 90 degrees about the up axis
        // to give the swing axis.
        Vector3 dir = transform.position - col.transform.position;
        dir.y = 0;
        m_rotAxis = Quaternion.Euler(0, 90, 0) * dir;
        m_curAmplitudeAngle = m_maxAmplitudeAngle;
        m_lerpQuaternionA = Quaternion.AngleAxis(-m_curAmplitudeAngle, m_rotAxis) * m_origRotateion;
        m_lerpQuaternionB = Quaternion.AngleAxis(m_curAmplitudeAngle, m_rotAxis) * m_origRotateion;
        // Starting midway between the two extremes means starting at the rest rotation, heading
        // toward B.
        m_lerpValue = 0.5f;

        m_flip = true;

        if (col.gameObject.CompareTag("Player")) {
            SoundMgr.instace.PlaySound (SoundType.CrossGrass, false);
        }



    }

    void Update()
    {

        // As a damping example, 60 with 0.8 gives 48, 38.4, 30.7 and so on, dropping below 5 after
        // twelve swings; the object then stays at its last rotation.
        if (Mathf.Abs(m_curAmplitudeAngle) < 5f)
        {
            return;
        }

        if(m_flip)
        {
            m_lerpValue += Time.deltaTime * m_shakeSpeed;
            transform.rotation = Quaternion.Lerp(m_lerpQuaternionA, m_lerpQuaternionB, m_lerpValue);
            // Passing 1 reverses direction and shrinks only the end A now being approached; B
            // keeps the old amplitude until the next reversal.
            if (m_lerpValue > 1f)
            {
                m_flip = false;
                m_curAmplitudeAngle *= m_dampingCoe;
                m_lerpQuaternionA = Quaternion.AngleAxis(-m_curAmplitudeAngle, m_rotAxis) * m_origRotateion;
            }
        }
        else
        {
            m_lerpValue -= Time.deltaTime * m_shakeSpeed;
            transform.rotation = Quaternion.Lerp(m_lerpQuaternionA, m_lerpQuaternionB, m_lerpValue);
            if (m_lerpValue < 0f)
            {
                m_flip = true;
                m_curAmplitudeAngle *= m_dampingCoe;
                m_lerpQuaternionB = Quaternion.AngleAxis(m_curAmplitudeAngle, m_rotAxis) * m_origRotateion;
            }
        }
    }
}
