// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (Unity engine API):
// written from the game's calls. Each collider is a local box (from center/size, radius, height, or the mesh)
// placed by its transform; queries and triggers use the world axis-aligned box around it.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool m_colliderEnabled = true;

        protected Collider() { PhysicsWorld.Colliders.Add(this); }

        public bool enabled { get { return m_colliderEnabled; } set { m_colliderEnabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        internal Rigidbody AttachedBody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        /// <summary>The collider's shape as a box in local space.</summary>
        internal abstract void GetLocalBox(out Vector3 center, out Vector3 size);

        internal virtual void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            GetLocalBox(out Vector3 center, out Vector3 size);
            Transform t = transform;
            PhysicsWorld.Box(t.position, t.lossyScale, t.rotation, size, out min, out max, center);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void GetLocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override void GetLocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (radius * 2f); }

        /// <summary>A sphere stays a sphere: the radius scales by the largest scale axis.</summary>
        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 ls = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
            Vector3 c = transform.TransformPoint(center), e = new Vector3(r, r, r);
            min = c - e; max = c + e;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>Upright (along local y).</summary>
        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            float d = radius * 2f;
            s = new Vector3(d, Math.Max(height, d), d);
        }
    }

    public class MeshCollider : Collider
    {
        Vector3[] m_boxOf;
        Vector3 m_center, m_size = Vector3.one;

        public Mesh sharedMesh { get; set; }

        /// <summary>The box around the mesh's vertices; a unit box without a mesh.</summary>
        internal override void GetLocalBox(out Vector3 c, out Vector3 s)
        {
            Vector3[] v = sharedMesh != null ? sharedMesh.vertices : null;
            if (v == null || v.Length == 0) { c = Vector3.zero; s = Vector3.one; return; }
            if (!ReferenceEquals(v, m_boxOf))
            {
                Vector3 min = v[0], max = v[0];
                foreach (Vector3 p in v)
                {
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                m_center = (min + max) * 0.5f; m_size = max - min; m_boxOf = v;
            }
            c = m_center; s = m_size;
        }
    }
}
