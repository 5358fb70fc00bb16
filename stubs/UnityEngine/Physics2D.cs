// Stand-in for Unity's 2D physics: bodies move by velocity, a spring joint holds its distance, and
// overlapping colliders send trigger and collision messages. No response forces, no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class SpringJoint2D : Joint2D
    {
        /// <summary>
        /// Ignored in this stub, so distance keeps its set value; Unity, with this true, takes the
        /// distance from the bodies' separation when the joint starts.
        /// </summary>
        public bool autoConfigureDistance = true;
        public float distance = 1;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal bool Moving => attachedRigidbody is Rigidbody2D rb && rb && !rb.isKinematic;

        /// <summary>The world outline: a circle (centre, radius) or a polyline, closed for boxes.</summary>
        internal virtual (Vector2 centre, float radius, Vector2[] points, bool closed) Shape() => (Vector2.zero, 0, null, false);

        protected Vector2 World(Vector2 local) => transform.TransformPoint(local);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override (Vector2, float, Vector2[], bool) Shape()
        {
            var h = size / 2;
            return (Vector2.zero, 0, new[]
            {
                World(offset + new Vector2(-h.x, -h.y)), World(offset + new Vector2(h.x, -h.y)),
                World(offset + new Vector2(h.x, h.y)), World(offset + new Vector2(-h.x, h.y))
            }, true);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override (Vector2, float, Vector2[], bool) Shape()
        {
            var s = transform.lossyScale;
            return (World(offset), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), null, false);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override (Vector2, float, Vector2[], bool) Shape() =>
            (Vector2.zero, 0, points.Select(p => World(p + offset)).ToArray(), false);
    }

    /// <summary>
    /// Carries only the other GameObject; Unity's Collision2D also gives the contacts, the collider
    /// and the relative velocity.
    /// </summary>
    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> LiveColliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        internal static void Step(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (!rb.isKinematic)
                {
                    var p = rb.transform.position;
                    rb.transform.position = new Vector3(p.x + rb.velocity.x * dt, p.y + rb.velocity.y * dt, p.z);
                }
            foreach (var joint in Object.FindObjectsOfType<SpringJoint2D>().Where(j => j.enabled && j.connectedBody))
            {
                var body = joint.transform;
                Vector2 anchor = joint.connectedBody.transform.position;
                Vector2 away = (Vector2)body.position - anchor;
                if (away.sqrMagnitude < 1e-10f) continue;
                var placed = anchor + away.normalized * joint.distance;
                body.position = new Vector3(placed.x, placed.y, body.position.z);
            }
            var colliders = LiveColliders();
            foreach (var a in colliders.Where(c => c.Moving).ToList())
            {
                var shape = a.Shape();
                foreach (var b in colliders)
                {
                    if (a == b || a.gameObject == b.gameObject || (b.Moving && a.GetHashCode() > b.GetHashCode())) continue;
                    var key = (a, b);
                    if (!Overlap(shape, b.Shape()))
                    {
                        contacts.Remove(key);
                        continue;
                    }
                    if (!a || !b || !a.enabled || !b.enabled || !contacts.Add(key)) continue;
                    Touch(a, b);
                }
            }
            contacts.RemoveWhere(k => !k.Item1 || !k.Item2);
        }

        /// <summary>
        /// Only the Enter messages are sent; Unity also sends Stay and Exit messages, and nothing
        /// here sends them when a contact ends.
        /// </summary>
        static void Touch(Collider2D a, Collider2D b)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self) continue;
                object arg = trigger ? (object)other : new Collision2D { gameObject = other.gameObject };
                foreach (var script in self.GetComponents<MonoBehaviour>())
                    Engine.Send(script, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", arg);
            }
        }

        /// <summary>Every enabled collider overlapping the circle, nearest first; the direction is not cast.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            var probe = (origin, radius, (Vector2[])null, false);
            return LiveColliders().Where(c => Overlap(probe, c.Shape()))
                .OrderBy(c => Vector2.Distance(origin, c.transform.position))
                .Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        static bool Overlap((Vector2 c, float r, Vector2[] pts, bool closed) a, (Vector2 c, float r, Vector2[] pts, bool closed) b)
        {
            if (a.pts == null && b.pts == null) return Vector2.Distance(a.c, b.c) < a.r + b.r;
            if (a.pts == null) return CircleTouches(a.c, a.r, b.pts, b.closed);
            if (b.pts == null) return CircleTouches(b.c, b.r, a.pts, a.closed);
            foreach (var (p1, p2) in Segments(a.pts, a.closed))
                foreach (var (q1, q2) in Segments(b.pts, b.closed))
                    if (Cross(p1, p2, q1, q2)) return true;
            return (b.closed && Inside(a.pts[0], b.pts)) || (a.closed && Inside(b.pts[0], a.pts));
        }

        static bool CircleTouches(Vector2 c, float r, Vector2[] pts, bool closed) =>
            (closed && Inside(c, pts)) || Segments(pts, closed).Any(s => SegmentDistance(c, s.Item1, s.Item2) < r);

        static IEnumerable<(Vector2, Vector2)> Segments(Vector2[] pts, bool closed)
        {
            for (int i = 0; i + 1 < pts.Length; i++) yield return (pts[i], pts[i + 1]);
            if (closed && pts.Length > 2) yield return (pts[pts.Length - 1], pts[0]);
        }

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return Vector2.Distance(p, a + ab * t);
        }

        static float Side(Vector2 a, Vector2 b, Vector2 p) => (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);

        static bool Cross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2) =>
            Side(p1, p2, q1) * Side(p1, p2, q2) <= 0 && Side(q1, q2, p1) * Side(q1, q2, p2) <= 0;

        static bool Inside(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }
    }
}
