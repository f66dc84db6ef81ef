using UnityEngine;

/// <summary>
/// Explore camera (on the main camera of the maps): follows the dinosaur from behind, turned by the map's camera yaw
/// (ExploreMgr camera yaw, set by CameraYawArea), at a distance and height between the min and max of the current camera
/// area: min normally, max (times the factor given, if any) from OnCameraDistMax until OnCameraDistRestore.
/// OnCameraShake jolts it briefly.
/// </summary>
public class SmoothFollowEx : MonoBehaviour
{
    public Transform target;
    public float m_distanceMin = 5f;
    public float m_distanceMax = 10f;
    public float m_heightMin = 2f;
    public float m_heightMax = 5f;
    public float m_damping = 5f;        // per second: how fast the camera catches up
    public float m_zoomSpeed = 2f;      // per second: how fast it moves between min and max
    public float m_shakeTime = 0.3f;
    public float m_shakeAmount = 0.3f;

    float m_zoom;                       // 0: min, 1: max
    float m_targetZoom;
    float m_shakeTimer;

    void OnEnable()
    {
        Singleton<MsgMgr>.Instance.Attach(MsgType.OnCameraShake, OnCameraShake);
        Singleton<MsgMgr>.Instance.Attach(MsgType.OnCameraDistMax, OnCameraDistMax);
        Singleton<MsgMgr>.Instance.Attach(MsgType.OnCameraDistRestore, OnCameraDistRestore);
    }

    void OnDisable()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnCameraShake, OnCameraShake);
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnCameraDistMax, OnCameraDistMax);
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnCameraDistRestore, OnCameraDistRestore);
    }

    // Puts the camera at once where it follows from (level start).
    public void InitCamera()
    {
        m_zoom = m_targetZoom;
        m_shakeTimer = 0;
        if (target == null)
            return;
        transform.position = WantedPosition();
        transform.LookAt(target);
    }

    void LateUpdate()
    {
        if (target == null)
            return;
        float dt = Time.deltaTime;
        m_zoom = Mathf.Lerp(m_zoom, m_targetZoom, Mathf.Min(1f, m_zoomSpeed * dt));
        transform.position = Vector3.Lerp(transform.position, WantedPosition(), Mathf.Min(1f, m_damping * dt));
        transform.LookAt(target);
        if (m_shakeTimer > 0)
        {
            m_shakeTimer -= dt;
            transform.position += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * m_shakeAmount;
        }
    }

    Vector3 WantedPosition()
    {
        float yaw = ExploreMgr.Instance.CameraYawByTrigger + ExploreMgr.Instance.CameraFixedYaw;
        float distance = m_distanceMin + (m_distanceMax - m_distanceMin) * m_zoom;
        float height = m_heightMin + (m_heightMax - m_heightMin) * m_zoom;
        return target.position + Quaternion.Euler(0, yaw, 0) * new Vector3(0, height, -distance);
    }

    void OnCameraShake(params object[] param)
    {
        m_shakeTimer = m_shakeTime;
    }

    void OnCameraDistMax(params object[] param)
    {
        m_targetZoom = (param != null && param.Length > 0 && param[0] is float) ? (float)param[0] : 1f;
    }

    void OnCameraDistRestore(params object[] param)
    {
        m_targetZoom = 0f;
    }
}
