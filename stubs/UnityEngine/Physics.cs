/*
 * Stand-in for the Unity engine: plain physics. Colliders are boxes and spheres in world space;
 * each fixed step moves rigidbodies by gravity and velocity, then sends OnTriggerEnter and
 * OnTriggerExit when a trigger starts or stops overlapping another collider, and OnCollisionEnter
 * when a moving rigidbody meets a solid collider, which stops its fall. No general dynamics.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public abstract Bounds bounds { get; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        internal override void OnLiveChanged(bool live) { Physics.Track(this, live); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, size);
                Vector3 half = s * 0.5f;
                Quaternion r = transform.rotation;
                // The world box that holds the rotated box.
                Vector3 ex = Abs(r * new Vector3(half.x, 0, 0)) + Abs(r * new Vector3(0, half.y, 0)) + Abs(r * new Vector3(0, 0, half.z));
                return new Bounds(transform.TransformPoint(center), ex * 2f);
            }
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { float d = WorldRadius * 2f; return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d)); }
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public Vector3 velocity;

        internal override void OnLiveChanged(bool live) { Physics.Track(this, live); }
    }

    /// <summary>
    /// Carries no contact data, unlike Unity's Collision, which reports contacts, the other
    /// collider and relative velocity.
    /// </summary>
    public class Collision { }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Track(Component c, bool live)
        {
            if (c is Collider col)
            {
                if (live && !colliders.Contains(col)) colliders.Add(col);
                else if (!live && colliders.Remove(col))
                    touching.RemoveWhere(pair => pair.Item1 == col || pair.Item2 == col);
            }
            else if (c is Rigidbody rb)
            {
                if (live && !bodies.Contains(rb)) bodies.Add(rb);
                else if (!live) bodies.Remove(rb);
            }
        }

        static bool Valid(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody rb in bodies.ToArray())
            {
                if (!rb || !rb.gameObject.activeInHierarchy)
                    continue;
                if (rb.useGravity)
                    rb.velocity += gravity * dt;
                if (rb.velocity.sqrMagnitude > 0f)
                    rb.transform.position += rb.velocity * dt;
            }

            List<Collider> live = colliders.FindAll(Valid);
            Bounds[] bounds = new Bounds[live.Count];
            for (int i = 0; i < live.Count; i++)
                bounds[i] = live[i].bounds;

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // A trigger pair goes on even when neither collider has a rigidbody, so two
                    // static colliders, one of them a trigger, still get trigger messages. Unity
                    // needs a rigidbody on at least one side for that.
                    if (!a.isTrigger && !b.isTrigger && a.attachedRigidbody == null && b.attachedRigidbody == null)
                        continue;
                    if (Related(a.transform, b.transform) || !Overlap(a, bounds[i], b, bounds[j]))
                        continue;
                    now.Add((a, b));
                    if (!a.isTrigger && !b.isTrigger)
                        Rest(a, b);
                }
            }

            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider a, Collider b) in now)
            {
                if (before.Contains((a, b)) || before.Contains((b, a)))
                    continue;
                bool trigger = a.isTrigger || b.isTrigger;
                Notify(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
                Notify(b, a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
            }
            foreach ((Collider a, Collider b) in before)
            {
                if (now.Contains((a, b)) || now.Contains((b, a)) || !Valid(a) || !Valid(b))
                    continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, b, "OnTriggerExit", true);
                    Notify(b, a, "OnTriggerExit", true);
                }
            }
        }

        // A falling body that meets a solid collider stops falling.
        static void Rest(Collider a, Collider b)
        {
            foreach (Rigidbody rb in new[] { a.attachedRigidbody, b.attachedRigidbody })
            {
                if (rb != null && rb.velocity.y < 0f)
                    rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
            }
        }

        static void Notify(Collider self, Collider other, string message, bool trigger)
        {
            if (!Valid(self))
                return;
            object arg = trigger ? other : (object)new Collision();
            Engine.Send(self.gameObject, message, arg);
        }

        static bool Related(Transform a, Transform b)
        {
            for (Transform t = a; t != null; t = t.parent)
                if (t == b) return true;
            for (Transform t = b; t != null; t = t.parent)
                if (t == a) return true;
            return false;
        }

        static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (ba.center - bb.center).sqrMagnitude <= r * r;
            }
            if (sa != null || sb != null)
            {
                Bounds box = sa != null ? bb : ba;
                Bounds sphere = sa != null ? ba : bb;
                float r = (sa ?? sb).WorldRadius;
                return (box.ClosestPoint(sphere.center) - sphere.center).sqrMagnitude <= r * r;
            }
            return ba.Intersects(bb);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            // Each collider is tested as its world bounds box, so a sphere or a rotated box is hit
            // wherever its box is. Only the collider is set in the hit. A ray that starts inside a
            // box hits it at distance 0, where Unity skips colliders that contain the ray's
            // origin.
            foreach (Collider c in colliders.FindAll(Valid))
            {
                if (IntersectRay(c.bounds, ray, out float d) && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        static bool IntersectRay(Bounds b, Ray ray, out float distance)
        {
            float tmin = 0f, tmax = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                if (tmin > tmax)
                    return false;
            }
            distance = tmin;
            return true;
        }
    }
}
