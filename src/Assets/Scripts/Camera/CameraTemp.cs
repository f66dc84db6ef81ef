using UnityEngine;

/// <summary>
/// On the island camera: while a lifted building is dragged (MovingForUI, target given by SetRay) and it comes near a screen border,
/// pans the camera rig that way so the building can be dragged beyond the visible part of the island.
/// CameraCtrl keeps the rig inside its pan bounds.
/// </summary>
public class CameraTemp : MonoBehaviour
{
    /// <summary>Width of the border band, as a fraction of the screen size.</summary>
    public float m_edge = 0.1f;

    /// <summary>Pan speed in world units per second.</summary>
    public float m_speed = 20f;

    private Transform m_target;

    public bool MovingForUI { get; set; }

    public void SetRay(Transform target)
    {
        m_target = target;
    }

    private void LateUpdate()
    {
        if (!MovingForUI || m_target == null)
            return;

        Vector3 screenPos = GetComponent<Camera>().WorldToScreenPoint(m_target.position);
        float dx = 0f;
        float dz = 0f;
        if (screenPos.x < Screen.width * m_edge) dx = -1f;
        else if (screenPos.x > Screen.width * (1f - m_edge)) dx = 1f;
        if (screenPos.y < Screen.height * m_edge) dz = -1f;
        else if (screenPos.y > Screen.height * (1f - m_edge)) dz = 1f;

        if (dx == 0f && dz == 0f)
            return;

        Vector3 right = transform.right;
        right.y = 0f;
        Vector3 forward = transform.forward;
        forward.y = 0f;

        Transform rig = transform.parent != null ? transform.parent : transform;
        rig.position += (right.normalized * dx + forward.normalized * dz) * m_speed * Time.deltaTime;
    }
}
