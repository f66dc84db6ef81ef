// Stand-in for UnityEngine.Bounds (Unity engine API): written from the game's calls (Renderer.bounds).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 m_Center, m_Extents;

        // For the Renderer and Collider stand-ins that hand out bounds.
        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public bool Contains(Vector3 point)
        {
            Vector3 d = point - m_Center;
            return Math.Abs(d.x) <= m_Extents.x && Math.Abs(d.y) <= m_Extents.y && Math.Abs(d.z) <= m_Extents.z;
        }

        // Distance along the ray to where it enters the box (0 when it starts inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
            float tmin = 0f, tmax = float.PositiveInfinity;
            Vector3 lo = m_Center - m_Extents, hi = m_Center + m_Extents;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = At(ray.origin, i), d = At(ray.direction, i);
                if (Math.Abs(d) < 1E-12f)
                {
                    if (o < At(lo, i) || o > At(hi, i)) return false;
                    continue;
                }
                float t1 = (At(lo, i) - o) / d, t2 = (At(hi, i) - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }
    }
}
