// Stand-in for the Unity engine's physics, plain: colliders, layers, downward casts, rigidbodies that move by velocity, and contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "spline" };
        /// <summary>
        /// An unknown name gives -1 from NameToLayer, and 1 &lt;&lt; -1 sets bit 31 of the mask;
        /// Unity's GetMask skips names that have no layer.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | (1 << NameToLayer(n)));
        internal static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal bool isTrigger;

        internal bool Active => !destroyed && enabled && gameObject.activeInHierarchy && !gameObject.IsAsset;
        /// <summary>Nearest hit of a ray that starts outside this collider: distance along the unit direction, point and normal.</summary>
        internal virtual bool Ray(Vector3 origin, Vector3 dir, out float t, out Vector3 normal) { t = 0; normal = Vector3.up; return false; }
        internal virtual Vector3 Closest(Vector3 p) => transform.position;
    }

    public class BoxCollider : Collider
    {
        internal Vector3 center, size = Vector3.one;

        internal override bool Ray(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = inv * (origin - transform.position), d = inv * dir;
            o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z) - center;
            d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { size.x / 2, size.y / 2, size.z / 2 };
            t = 0; normal = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-9f) { if (Math.Abs(oo[i]) > hh[i]) return false; continue; }
                float a = (-hh[i] - oo[i]) / dd[i], b = (hh[i] - oo[i]) / dd[i];
                if (a > b) (a, b) = (b, a);
                if (a > near) { near = a; axis = i; }
                far = Math.Min(far, b);
            }
            if (near > far || near < 0f) return false;
            Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            if (dd[axis] > 0) n = -n;
            normal = transform.rotation * n;
            Vector3 local = o + d * near;
            t = (TransformLocal(local) - origin).magnitude;
            return true;
        }

        Vector3 TransformLocal(Vector3 p) => transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, p + center);

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 s = transform.lossyScale;
            Vector3 o = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z) - center;
            o = new Vector3(Math.Clamp(o.x, -size.x / 2, size.x / 2), Math.Clamp(o.y, -size.y / 2, size.y / 2), Math.Clamp(o.z, -size.z / 2, size.z / 2));
            return TransformLocal(o);
        }
    }

    public class SphereCollider : Collider
    {
        internal Vector3 center;
        internal float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal Vector3 WorldCenter => transform.TransformPoint(center);

        internal override bool Ray(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            Vector3 c = WorldCenter, oc = origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, dir), q = Vector3.Dot(oc, oc) - r * r;
            t = 0; normal = Vector3.up;
            if (q <= 0f) return false;
            float disc = b * b - q;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            normal = (origin + dir * t - c).normalized;
            return true;
        }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = WorldCenter, d = p - c;
            return d.magnitude <= WorldRadius ? p : c + d.normalized * WorldRadius;
        }
    }

    /// <summary>Triangles in world space: the surface of its object's ExtrudeMesh, else those the host gave.</summary>
    public class MeshCollider : Collider
    {
        internal List<Vector3> triangles;
        List<Vector3> Tris() => GetComponent<Dreamteck.Splines.ExtrudeMesh>()?.Surface() ?? triangles;

        internal override bool Ray(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity; normal = Vector3.up;
            var tris = Tris();
            if (tris == null) return false;
            for (int i = 0; i + 2 < tris.Count; i += 3)
            {
                Vector3 a = tris[i], e1 = tris[i + 1] - a, e2 = tris[i + 2] - a;
                Vector3 p = Vector3.Cross(dir, e2);
                float det = Vector3.Dot(e1, p);
                // Both faces of a triangle are hit, and the normal is turned toward the ray; by
                // default Unity's raycasts ignore the back faces of mesh colliders.
                if (Math.Abs(det) < 1e-9f) continue;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 qv = Vector3.Cross(s, e1);
                float v = Vector3.Dot(dir, qv) / det;
                if (v < 0f || u + v > 1f) continue;
                float d = Vector3.Dot(e2, qv) / det;
                if (d >= 0f && d < t)
                {
                    t = d;
                    normal = Vector3.Cross(e1, e2).normalized;
                    if (Vector3.Dot(normal, dir) > 0f) normal = -normal;
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        internal override Vector3 Closest(Vector3 p)
        {
            var tris = Tris();
            Vector3 best = transform.position;
            float bestD = float.PositiveInfinity;
            if (tris == null) return best;
            for (int i = 0; i + 2 < tris.Count; i += 3)
            {
                Vector3 c = ClosestOnTriangle(p, tris[i], tris[i + 1], tris[i + 2]);
                float d = (c - p).magnitude;
                if (d < bestD) { bestD = d; best = c; }
            }
            return best;
        }

        static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a).normalized;
            Vector3 q = p - n * Vector3.Dot(p - a, n);
            if (Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0 && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0 && Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0) return q;
            Vector3 best = Segment(p, a, b), o = Segment(p, b, c);
            if ((o - p).magnitude < (best - p).magnitude) best = o;
            o = Segment(p, c, a);
            return (o - p).magnitude < (best - p).magnitude ? o : best;
        }

        static Vector3 Segment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? a : a + ab * Math.Clamp(Vector3.Dot(p - a, ab) / l, 0f, 1f);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Component other => (Component)collider.GetComponent<Rigidbody>() ?? collider;
        public ContactPoint[] contacts { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position => transform.position;
        internal HashSet<Collider> touching = new HashSet<Collider>();
    }

    public class Physics
    {
        /// <summary>
        /// Triggers are always left out of these queries; in Unity, queries hit triggers by
        /// default.
        /// </summary>
        static IEnumerable<Collider> Colliders(int mask) =>
            EngineLoop.allObjects.Where(g => !g.destroyed && (mask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Active && !c.isTrigger);

        static bool Cast(Vector3 origin, Vector3 dir, float max, int mask, out RaycastHit hit)
        {
            hit = default;
            float best = max;
            bool found = false;
            foreach (var c in Colliders(mask))
                if (c.Ray(origin, dir, out float t, out Vector3 n) && t <= best)
                {
                    best = t; found = true;
                    hit = new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c };
                }
            return found;
        }

        /// <summary>
        /// The mask ~0 includes the Ignore Raycast layer, which Unity's default raycast mask leaves
        /// out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction) => Cast(origin, direction.normalized, float.PositiveInfinity, ~0, out _);

        /// <summary>A sphere moved along the direction: the rays of its centre and four points of its rim, the nearest hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // Unity sweeps the whole sphere, while here only five parallel rays are cast, so a
            // thin collider that lies between them is missed.
            Vector3 dir = direction.normalized;
            Vector3 side = Vector3.Cross(dir, Vector3.forward).magnitude > 0.1f ? Vector3.Cross(dir, Vector3.forward).normalized : Vector3.right;
            Vector3 side2 = Vector3.Cross(dir, side).normalized;
            hitInfo = default;
            bool found = false;
            float best = float.PositiveInfinity;
            Vector3[] offsets = { Vector3.zero, side * radius * 0.7f, -side * radius * 0.7f, side2 * radius * 0.7f, -side2 * radius * 0.7f };
            foreach (var off in offsets)
            {
                float lift = off == Vector3.zero ? radius : radius * 0.71f;
                if (Cast(origin + off, dir, maxDistance + lift, layerMask, out var h) && h.distance - lift < best)
                {
                    best = h.distance - lift;
                    hitInfo = new RaycastHit { point = h.point, normal = h.normal, distance = Math.Max(0f, best), collider = h.collider };
                    found = true;
                }
            }
            return found && hitInfo.distance <= maxDistance;
        }

        /// <summary>After a fixed step: moves rigidbodies by their velocity and sends the contact messages of new overlaps.</summary>
        internal static void Step()
        {
            // Unlike Unity, contacts never push bodies apart or change their velocity. Only a
            // body's own SphereCollider detects overlaps. Only the Enter messages are sent, never
            // Stay or Exit.
            float dt = Time.fixedDeltaTime;
            var bodies = EngineLoop.allObjects.Where(g => !g.destroyed && g.activeInHierarchy && !g.IsAsset).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
            foreach (var rb in bodies)
            {
                if (rb.useGravity) rb.velocity += new Vector3(0f, -9.81f, 0f) * dt;
                rb.transform.position += rb.velocity * dt;
            }
            var all = EngineLoop.allObjects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Active).ToList();
            foreach (var rb in bodies)
            {
                var sphere = rb.GetComponent<SphereCollider>();
                if (sphere == null || !sphere.Active) continue;
                Vector3 c = sphere.WorldCenter;
                float r = sphere.WorldRadius;
                var now = new HashSet<Collider>();
                foreach (var other in all)
                {
                    if (other.gameObject == rb.gameObject || other.destroyed) continue;
                    Vector3 p = other.Closest(c);
                    if ((p - c).magnitude > r) continue;
                    now.Add(other);
                    if (rb.touching.Contains(other)) continue;
                    if (sphere.isTrigger || other.isTrigger)
                    {
                        Tell(rb.gameObject, "OnTriggerEnter", other);
                        Tell(other.gameObject, "OnTriggerEnter", sphere);
                    }
                    else
                    {
                        Vector3 n = (c - p).magnitude > 1e-5f ? (c - p).normalized : Vector3.up;
                        Tell(rb.gameObject, "OnCollisionEnter", new Collision { collider = other, contacts = new[] { new ContactPoint { point = p, normal = n } } });
                        Tell(other.gameObject, "OnCollisionEnter", new Collision { collider = sphere, contacts = new[] { new ContactPoint { point = p, normal = -n } } });
                    }
                }
                rb.touching = now;
            }
        }

        static void Tell(GameObject go, string message, object arg)
        {
            if (go.destroyed) return;
            // Disabled behaviours are skipped here, whereas Unity sends collision and trigger
            // messages to disabled MonoBehaviours too.
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed && b.enabled) EngineLoop.Send(b, message, arg);
        }
    }
}
