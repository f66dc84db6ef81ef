// Stand-in for UnityEngine.Physics, RaycastHit and QueryTriggerInteraction (Unity engine API): written from the game's calls.
// Plain physics: every collider is its world box (see Collider); rays, spheres and boxes test those boxes.
// Each fixed step rigidbodies move by their velocity, then trigger enter/stay/exit come from box overlaps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Answers ray, sphere and box queries against the world axis-aligned box of each active
    /// collider that passes the layer mask and the trigger filter. PhysicsWorld holds the collider
    /// and body lists and the fixed step that the engine loop calls: bodies move by Integrate, then
    /// the overlapping trigger pairs are compared with the previous step's set, and enter, stay or
    /// exit messages go to the scripts on both sides.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2); // every layer but "Ignore Raycast"

        // ---- rays ----
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit h in RayHits(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction))
                if (!found || h.m_Distance < hitInfo.m_Distance) { hitInfo = h; found = true; }
            return found;
        }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Every collider the swept sphere meets, nearest first; those it starts in have distance 0.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return RayHits(origin, direction.normalized, radius, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal)
                .OrderBy(h => h.m_Distance).ToArray();
        }

        static IEnumerable<RaycastHit> RayHits(Vector3 origin, Vector3 dir, float radius, float maxDistance, int layerMask, QueryTriggerInteraction qti)
        {
            Vector3 grow = new Vector3(radius, radius, radius);
            foreach (Collider c in PhysicsWorld.Query(layerMask, qti))
            {
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                min -= grow; max += grow;
                // Every shape is tested as its world axis-aligned box, so a ray can hit the empty
                // corners around a rotated box, a sphere or a capsule, where Unity, which tests
                // the exact shape, reports no hit.
                if (!RayBox(origin, dir, min, max, out float t))
                {
                    // A ray that starts inside a collider does not hit it; a sphere cast reports it at distance 0.
                    if (radius <= 0f || !Inside(origin, min, max)) continue;
                    t = 0f;
                }
                if (t > maxDistance) continue;
                yield return new RaycastHit { m_Collider = c, m_Distance = t };
            }
        }

        /// <summary>Slab test: the distance where the ray enters the box from outside.</summary>
        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter)
        {
            enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = Axis(o, axis), da = Axis(d, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                if (Math.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > enter) enter = t1;
                if (t2 < exit) exit = t2;
                if (enter > exit) return false;
            }
            return enter >= 0f;
        }

        static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static bool Inside(Vector3 p, Vector3 min, Vector3 max)
        {
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }
        static Vector3 Closest(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        // ---- overlaps ----
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return SphereOverlaps(position, radius, layerMask, queryTriggerInteraction).ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int n = 0;
            foreach (Collider c in SphereOverlaps(position, radius, layerMask, queryTriggerInteraction))
            {
                if (n >= results.Length) break;
                results[n++] = c;
            }
            return n;
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return SphereOverlaps(position, radius, layerMask, QueryTriggerInteraction.UseGlobal).Any();
        }
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            return CheckBox(center, halfExtents, orientation, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // The rotated query box becomes the axis-aligned box around it, so CheckBox can report
            // overlaps that Unity's oriented test does not.
            PhysicsWorld.Box(center, Vector3.one, orientation, halfExtents * 2f, out Vector3 min, out Vector3 max);
            foreach (Collider c in PhysicsWorld.Query(layerMask, queryTriggerInteraction))
            {
                c.GetWorldBox(out Vector3 cmin, out Vector3 cmax);
                if (PhysicsWorld.Overlap(min, max, cmin, cmax)) return true;
            }
            return false;
        }

        static IEnumerable<Collider> SphereOverlaps(Vector3 p, float radius, int layerMask, QueryTriggerInteraction qti)
        {
            foreach (Collider c in PhysicsWorld.Query(layerMask, qti))
            {
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                // The distance is measured to the nearest point of the collider's axis-aligned
                // box, not to its true shape as in Unity, so this can count colliders that Unity
                // would leave out.
                if ((Closest(p, min, max) - p).sqrMagnitude <= radius * radius) yield return c;
            }
        }
    }

    /// <summary>Stand-in-only: the colliders and bodies in play, and the fixed step the engine loop calls.</summary>
    internal static class PhysicsWorld
    {
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Engine.PhysicsStep = Step;
            Engine.ResetHooks += () => { Colliders.Clear(); Bodies.Clear(); s_touching.Clear(); };
        }

        static bool Alive(Component c) { return !c.m_destroyed && c.gameObject != null && !c.gameObject.m_destroyed; }

        /// <summary>Colliders that count now: alive, enabled, on an active object.</summary>
        internal static List<Collider> Active()
        {
            Colliders.RemoveAll(c => !Alive(c));
            return Colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
        }

        internal static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction qti)
        {
            foreach (Collider c in Active())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && qti == QueryTriggerInteraction.Ignore) continue; // UseGlobal: queries hit triggers
                yield return c;
            }
        }

        /// <summary>World axis-aligned box around a local box (center, size) placed by position, rotation and scale.</summary>
        internal static void Box(Vector3 pos, Vector3 scale, Quaternion rot, Vector3 size, out Vector3 min, out Vector3 max, Vector3 center = default(Vector3))
        {
            Vector3 h = size * 0.5f;
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 local = center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                Vector3 p = pos + rot * Vector3.Scale(scale, local);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        internal static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
        {
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        internal static void Step(float dt)
        {
            Bodies.RemoveAll(b => !Alive(b));
            foreach (Rigidbody b in Bodies.ToArray())
                if (b.gameObject.activeInHierarchy) b.Integrate(dt);
            Triggers();
        }

        /// <summary>Trigger pairs: at least one trigger and at least one rigidbody, not both on the same body.</summary>
        static void Triggers()
        {
            List<Collider> active = Active();
            int n = active.Count;
            var bodies = new Rigidbody[n];
            var boxes = new (Vector3 min, Vector3 max)?[n];
            for (int i = 0; i < n; i++) bodies[i] = active[i].AttachedBody;
            (Vector3 min, Vector3 max) BoxOf(int i)
            {
                if (boxes[i] == null) { active[i].GetWorldBox(out Vector3 min, out Vector3 max); boxes[i] = (min, max); }
                return boxes[i].Value;
            }
            var now = new HashSet<(Collider, Collider)>();
            var ordered = new List<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
            {
                if (bodies[i] == null) continue;
                Collider a = active[i];
                for (int j = 0; j < n; j++)
                {
                    Collider b = active[j];
                    if (j == i || !a.isTrigger && !b.isTrigger) continue;
                    if (bodies[j] != null && (j < i || bodies[j] == bodies[i])) continue; // a pair of two bodies is seen once
                    var (amin, amax) = BoxOf(i);
                    var (bmin, bmax) = BoxOf(j);
                    // Trigger contact is also box overlap, so enter and exit can come earlier or
                    // later than they would in Unity.
                    if (!Overlap(amin, amax, bmin, bmax)) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(pair); ordered.Add(pair);
                }
            }
            var counting = new HashSet<Collider>(active);
            var before = s_touching;
            s_touching = now;
            foreach (var (a, b) in ordered)
            {
                string msg = before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(a, b, msg); Send(b, a, msg);
            }
            // Pairs that stopped touching while both still count get an exit; a collider that was disabled,
            // deactivated or destroyed drops its pairs without one.
            foreach (var (a, b) in before)
            {
                if (now.Contains((a, b)) || !counting.Contains(a) || !counting.Contains(b)) continue;
                Send(a, b, "OnTriggerExit"); Send(b, a, "OnTriggerExit");
            }
        }

        /// <summary>Sends to the scripts of the collider's object and of its rigidbody's object (disabled scripts too, as Unity does).</summary>
        static void Send(Collider self, Collider other, string msg)
        {
            if (!Alive(self) || !Alive(other)) return;
            GameObject go = self.gameObject;
            Rigidbody body = self.AttachedBody;
            SendTo(go, msg, other);
            if (body != null && body.gameObject != go) SendTo(body.gameObject, msg, other);
        }

        static void SendTo(GameObject go, string msg, Collider other)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) Messages.Call(mb, msg, other, true);
        }
    }
}
