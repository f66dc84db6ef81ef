using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Camera of the huge habitat. Dragging the screen (UIEventForCamera) pans it over the habitat. When a dinosaur is
/// shown it moves to look at it (from the facility's camera point when the dinosaur is in a facility) and a drag turns
/// it around the dinosaur; ResetCamera brings back the habitat view. CheckOverlap tells the facilities that stand
/// between the camera and the shown dinosaur, so they turn see-through.
/// </summary>
public class HugeHabitatCameraCtrl : MonoBehaviour
{
    public static HugeHabitatCameraCtrl Instance { get; private set; }

    public float m_panSpeed = 0.05f;                            // world units per dragged pixel
    public float m_orbitSpeed = 0.3f;                           // degrees per dragged pixel
    public float m_damping = 4f;                                // per second
    public Vector3 m_showOffset = new Vector3(0f, 4f, 10f);     // camera offset from a shown dinosaur, in its facing

    Vector3 m_homePos;
    Quaternion m_homeRot;
    Vector3 m_wantedPos;
    Transform m_focus;

    void Awake()
    {
        Instance = this;
        m_homePos = transform.position;
        m_homeRot = transform.rotation;
        m_wantedPos = m_homePos;
    }

    void OnEnable()
    {
        UIEventForCamera.OnInput_Drag += OnDrag;
    }

    void OnDisable()
    {
        UIEventForCamera.OnInput_Drag -= OnDrag;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void ShowTarget(Transform target, Transform cameraPos)
    {
        m_focus = target;
        if (cameraPos != null)
            m_wantedPos = cameraPos.position;
        else
            m_wantedPos = target.position + Quaternion.Euler(0, target.eulerAngles.y, 0) * m_showOffset;
    }

    public void ResetCamera()
    {
        m_focus = null;
        m_wantedPos = m_homePos;
    }

    public bool CheckOverlap(Transform facility)
    {
        if (m_focus == null || facility == null)
            return false;
        Renderer renderer = facility.GetComponent<Renderer>();
        if (renderer == null)
            return false;
        Vector3 from = transform.position;
        Vector3 toFocus = m_focus.position - from;
        float length = toFocus.magnitude;
        if (length <= 0)
            return false;
        Bounds bounds = renderer.bounds;
        if (bounds.Contains(from))
            return true;
        float hit;
        return bounds.IntersectRay(new Ray(from, toFocus / length), out hit) && hit < length;
    }

    void OnDrag(PointerEventData data)
    {
        Vector2 delta = data.delta;
        if (m_focus != null)
        {
            m_wantedPos = m_focus.position + Quaternion.Euler(0, delta.x * m_orbitSpeed, 0) * (m_wantedPos - m_focus.position);
            return;
        }
        Vector3 right = transform.right;
        right.y = 0;
        Vector3 forward = transform.forward;
        forward.y = 0;
        m_wantedPos -= (right.normalized * delta.x + forward.normalized * delta.y) * m_panSpeed;
    }

    void LateUpdate()
    {
        float blend = Mathf.Min(1f, m_damping * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, m_wantedPos, blend);
        if (m_focus != null)
            transform.LookAt(m_focus);
        else
            transform.rotation = Quaternion.Lerp(transform.rotation, m_homeRot, blend);
    }
}
