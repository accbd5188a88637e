// Stands in for the Unity engine: 2D physics for axis-aligned boxes only, with no rotation, friction, bounce
// or body-against-body response. Written from what src/, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D
    {
        FreezePosition = 3,
        FreezeRotation = 4
    }

    public struct ColliderDistance2D
    {
        public float distance;
        public Vector2 pointA, pointB, normal;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
    }

    public class ConstantForce2D : Component
    {
        public Vector2 force;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();

        // Bodies move and stop at the level; then each pair with a trigger and a body that starts to overlap
        // tells both objects.
        internal static void Simulate()
        {
            List<Collider2D> colliders = Engine.Active<Collider2D>().ToList();
            List<Collider2D> level = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            foreach (Rigidbody2D body in Engine.Active<Rigidbody2D>()) {
                body.Step(level);
            }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (a.attachedRigidbody ?? b.attachedRigidbody) != null
                        && a.gameObject != b.gameObject && a.Distance(b).distance < 0) {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now.Except(overlaps)) {
                a.gameObject.SendMessage("OnTriggerEnter2D", b);
                b.gameObject.SendMessage("OnTriggerEnter2D", a);
            }
            overlaps = now;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public RigidbodyConstraints2D constraints;
        Vector2 addedForce;

        public void AddForce(Vector2 force) => addedForce += force;

        // The forces change the velocity, the body moves, then each of its solid colliders is pushed out of
        // the level and told of every surface it touches.
        internal void Step(List<Collider2D> level)
        {
            Vector2 force = addedForce + (GetComponent<ConstantForce2D>()?.force ?? Vector2.zero);
            addedForce = Vector2.zero;
            if (constraints.HasFlag(RigidbodyConstraints2D.FreezePosition)) {
                velocity = Vector2.zero;
            } else {
                velocity += force * (Time.fixedDeltaTime / mass);
                transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
            }
            foreach (Collider2D own in gameObject.components.OfType<Collider2D>().Where(c => !c.isTrigger)) {
                foreach (Collider2D surface in level) {
                    ColliderDistance2D d = surface.Distance(own);
                    if (d.distance < 0) {
                        transform.position -= (Vector3)(d.normal * d.distance);
                        float into = Vector2.Dot(velocity, d.normal);
                        if (into < 0) {
                            velocity -= d.normal * into;
                        }
                    }
                    if (d.distance <= Collider2D.contactOffset) {
                        // The normal points away from the surface, towards the body.
                        gameObject.SendMessage("OnCollisionStay2D", new Collision2D { collider = surface, contacts = new[] { new ContactPoint2D { normal = d.normal } } });
                    }
                }
            }
        }
    }

    public class Collider2D : Component
    {
        internal const float contactOffset = 0.01f;
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 extents => Vector2.zero;
        internal Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();

        // distance is above 0 when apart, else minus the smallest overlap; normal points from this collider
        // towards the other, and pointB - pointA is normal * distance.
        public ColliderDistance2D Distance(Collider2D collider)
        {
            Vector2 a = (Vector2)transform.position + offset, b = (Vector2)collider.transform.position + collider.offset;
            float signX = b.x >= a.x ? 1 : -1, signY = b.y >= a.y ? 1 : -1;
            float gapX = (b.x - a.x) * signX - extents.x - collider.extents.x;
            float gapY = (b.y - a.y) * signY - extents.y - collider.extents.y;
            bool corner = gapX > 0 && gapY > 0, alongX = corner || gapX >= gapY;
            ColliderDistance2D result = new ColliderDistance2D {
                pointA = new Vector2(Point(a.x, extents.x, b.x, collider.extents.x, signX, alongX, out float bx),
                    Point(a.y, extents.y, b.y, collider.extents.y, signY, corner || !alongX, out float by)),
                pointB = new Vector2(bx, by)
            };
            Vector2 gap = result.pointB - result.pointA;
            result.distance = corner ? gap.magnitude : Math.Max(gapX, gapY);
            result.normal = corner ? gap.normalized : alongX ? new Vector2(signX, 0) : new Vector2(0, signY);
            return result;
        }

        // One axis of the two points: on the facing edges along the gap, else in the middle of the overlap.
        static float Point(float a, float extentA, float b, float extentB, float sign, bool along, out float pointB)
        {
            if (along) {
                pointB = b - sign * extentB;
                return a + sign * extentA;
            }
            return pointB = (Math.Max(a - extentA, b - extentB) + Math.Min(a + extentA, b + extentB)) / 2;
        }

        // True while a collider of another object on those layers touches or overlaps this one.
        public bool IsTouchingLayers(int layerMask) => Engine.Active<Collider2D>().Any(c =>
            c.gameObject != gameObject && (layerMask & 1 << c.gameObject.layer) != 0 && Distance(c).distance <= contactOffset);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 extents => size * 0.5f;
    }
}
