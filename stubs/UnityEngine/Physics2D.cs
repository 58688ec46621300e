// Stand-in for UnityEngine's 2D physics, kept plain: bodies move by velocity in fixed steps,
// triggers report entries, casts return every collider they cross. No gravity, no collision
// response. Boxes are axis-aligned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collision { }
    public class Collider : Component { }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => transform.TransformPoint(offset);
        internal abstract Vector2 Closest(Vector2 point);
        /// <summary>Distance along a ray to this shape grown by radius; 0 when the origin is inside.</summary>
        internal abstract float Cast(Vector2 origin, Vector2 direction, float radius);

        public Vector2 ClosestPoint(Vector2 position) => Closest(position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 HalfSize
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2f;
            }
        }

        internal override Vector2 Closest(Vector2 point)
        {
            Vector2 c = Center, h = HalfSize;
            return new Vector2(Mathf.Clamp(point.x, c.x - h.x, c.x + h.x), Mathf.Clamp(point.y, c.y - h.y, c.y + h.y));
        }

        internal override float Cast(Vector2 origin, Vector2 direction, float radius)
        {
            Vector2 c = Center, h = HalfSize + new Vector2(radius, radius);
            float near = 0f, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                float min = (axis == 0 ? c.x : c.y) - (axis == 0 ? h.x : h.y), max = (axis == 0 ? c.x : c.y) + (axis == 0 ? h.x : h.y);
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < min || o > max) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal override Vector2 Closest(Vector2 point)
        {
            var offsetFromCenter = point - Center;
            return offsetFromCenter.magnitude <= WorldRadius ? point : Center + offsetFromCenter.normalized * WorldRadius;
        }

        internal override float Cast(Vector2 origin, Vector2 direction, float radius)
        {
            float r = WorldRadius + radius;
            var toOrigin = origin - Center;
            float c = toOrigin.sqrMagnitude - r * r;
            if (c <= 0f) return 0f;
            float b = Vector2.Dot(toOrigin, direction);
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return float.PositiveInfinity;
            return -b - Mathf.Sqrt(disc);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        public static bool autoSimulation = true;
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key);
            else ignoredLayers.Remove(key);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        internal static void Reset()
        {
            autoSimulation = true;
            ignoredLayers.Clear();
            contacts.Clear();
        }

        static List<Collider2D> Live() => GameObject.all.Where(go => go && !go.pendingDestroy && go.activeInHierarchy)
            .SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c && c.enabled).ToList();

        /// <summary>
        /// No layer mask is taken, so colliders on the Ignore Raycast layer are hit too, unlike
        /// Unity, whose default mask leaves that layer out.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
            => CircleCastAll(origin, 0f, direction, distance);

        /// <summary>Every collider the swept circle crosses, nearest first, triggers included.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var collider in Live())
            {
                float t = collider.Cast(origin, direction, radius);
                if (t > distance || float.IsPositiveInfinity(t)) continue;
                var at = origin + direction * t;
                hits.Add(new RaycastHit2D { collider = collider, distance = t, point = collider.Closest(at) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D circle) return (b.Closest(a.Center) - a.Center).magnitude < circle.WorldRadius;
            if (b is CircleCollider2D) return Overlaps(b, a);
            var boxA = (BoxCollider2D)a;
            var boxB = (BoxCollider2D)b;
            var d = boxA.Center - boxB.Center;
            var h = boxA.HalfSize + boxB.HalfSize;
            return Mathf.Abs(d.x) < h.x && Mathf.Abs(d.y) < h.y;
        }

        /// <summary>One fixed step: move bodies, then report new trigger entries to both sides.</summary>
        internal static void Simulate(float step)
        {
            foreach (var body in GameObject.all.Where(go => go && go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody2D>()).ToList())
                body.transform.position += (Vector3)(body.velocity * step);

            var live = Live();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB)) continue;
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || !Overlaps(a, b)) continue;
                    now.Add((a, b));
                    // Only entries are reported, unlike Unity, which also sends OnTriggerStay2D
                    // while a pair keeps overlapping and OnTriggerExit2D when it parts.
                    if (!contacts.Contains((a, b)))
                    {
                        Tell(a, b);
                        Tell(b, a);
                    }
                }
            contacts = now;
        }

        static void Tell(Collider2D self, Collider2D other)
        {
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                    if (b.isActiveAndEnabled) Messages.Send(b, "OnTriggerEnter2D", other);
        }
    }
}
