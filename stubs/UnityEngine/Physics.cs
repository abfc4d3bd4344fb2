// Stand-in for the Unity engine: plain axis-aligned 2D physics (gravity, forces, solid push-out,
// trigger messages and a zero-distance BoxCast).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [NonSerialized] internal Vector2 force;

        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public bool freezeRotation { get; set; }

        public void AddForce(Vector2 f) => force += f;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public abstract Bounds bounds { get; }

        /// <summary>The nearest Rigidbody2D on this object or a parent.</summary>
        internal Rigidbody2D body => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, 0));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(radius * s.x), Math.Abs(radius * s.y), 0));
            }
        }
    }

    public struct RaycastHit2D
    {
        internal Collider2D collider;
        public Vector2 point;
        public Vector2 normal;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider is not null;
    }

    public static class Physics2D
    {
        private const float Gravity = 9.81f;
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>With distance 0: the first solid collider on a layer of the mask that overlaps the turned box.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            // Direction and distance are ignored: unlike Unity, which sweeps the box along the
            // direction, this stub only tests overlap at the origin and returns the origin as the
            // point and (0, 1) as the normal.
            float rad = angle * MathF.PI / 180f, cos = Math.Abs(MathF.Cos(rad)), sin = Math.Abs(MathF.Sin(rad));
            var box = new Bounds(origin, new Vector3((size.x * cos + size.y * sin) / 2, (size.x * sin + size.y * cos) / 2, 0));
            foreach (var c in Colliders())
                if (!c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0 && box.Overlaps(c.bounds))
                    return new RaycastHit2D { collider = c, point = origin, normal = new Vector2(0, 1) };
            return default;
        }

        private static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in Host.objects)
                foreach (var c in go.components)
                    if (c is Collider2D col && col.enabled) list.Add(col);
            return list;
        }

        internal static void Reset() => touching.Clear();

        internal static void Step(float dt)
        {
            foreach (var go in Host.objects)
            {
                var rb = go.GetComponent<Rigidbody2D>();
                if (rb is null) continue;
                rb.velocity += new Vector2(0, -Gravity * rb.gravityScale * dt) + rb.force * dt;
                rb.force = Vector2.zero;
                go.transform.position += (Vector3)(rb.velocity * dt);
            }

            var colliders = Colliders();
            var bodies = colliders.ConvertAll(c => c.body);
            var walls = new List<Bounds>();
            for (int i = 0; i < colliders.Count; i++)
                if (!colliders[i].isTrigger && bodies[i] is null) walls.Add(colliders[i].bounds);
            // Only bodies are pushed out of static solids; unlike Unity, two bodies never collide
            // with each other and no collision messages are sent.
            for (int i = 0; i < colliders.Count; i++)
                if (!colliders[i].isTrigger && bodies[i] is not null)
                    foreach (var wall in walls) PushOut(colliders[i], bodies[i], wall);

            var bounds = colliders.ConvertAll(c => c.bounds);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if ((!a.isTrigger && !b.isTrigger) || (bodies[i] is null && bodies[j] is null)
                        || ReferenceEquals(bodies[i], bodies[j]) || !bounds[i].Overlaps(bounds[j])) continue;
                    now.Add((a, b));
                    string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    Host.SendAll(a.gameObject, message, b);
                    Host.SendAll(b.gameObject, message, a);
                }
            // Pairs that stopped overlapping just drop out; unlike Unity, no OnTriggerExit2D is
            // sent.
            touching = now;
        }

        /// <summary>Pushes the body out along the shallower axis and stops it on that axis.</summary>
        private static void PushOut(Collider2D solid, Rigidbody2D rb, Bounds wall)
        {
            var own = solid.bounds;
            if (!own.Overlaps(wall)) return;
            float dx = own.center.x - wall.center.x, dy = own.center.y - wall.center.y;
            float overlapX = own.extents.x + wall.extents.x - Math.Abs(dx);
            float overlapY = own.extents.y + wall.extents.y - Math.Abs(dy);
            var t = rb.transform;
            if (overlapX < overlapY)
            {
                t.position += new Vector3(dx >= 0 ? overlapX : -overlapX, 0);
                rb.velocity = new Vector2(0, rb.velocity.y);
            }
            else
            {
                t.position += new Vector3(0, dy >= 0 ? overlapY : -overlapY);
                rb.velocity = new Vector2(rb.velocity.x, 0);
            }
        }
    }
}
