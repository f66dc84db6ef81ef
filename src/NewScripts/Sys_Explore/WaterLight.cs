/*
 * Before each render of this camera, casts a ray from a fixed viewport point of the main camera
 * onto a horizontal plane at m_height and moves the effect to the hit point.
 */
using UnityEngine;

public class WaterLight : MonoBehaviour
{
    public Transform m_effect;
    public float m_height;

    [Range(0f, 1.0f)]
    public float m_viewPosX;
    [Range(0f, 1.0f)]
    public float m_viewPosY;

    private Plane m_plane;

    void Start ()
    {
        m_plane = new Plane(Vector3.up, new Vector3(0f, m_height, 0f));
    }
	
    void OnValidate()
    {
        // Rebuilds the same plane so that editor changes to m_height take effect.
        m_plane = new Plane(Vector3.up, new Vector3(0f, m_height, 0f));
    }

	void OnPreRender ()
    {
        Ray ray = Camera.main.ViewportPointToRay(new Vector3(m_viewPosX, m_viewPosY, 0));

        float dist = 0f;
        // If there is no hit, because the ray is parallel to the plane or points away from it, the
        // effect stays where it was.
        if (m_plane.Raycast(ray, out dist))
        {
            Vector3 hitPoint = ray.GetPoint(dist);
            m_effect.position = hitPoint;
        }
    }
}
