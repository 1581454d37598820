// Stand-in for Unity's 2D physics (UnityEngine): bodies integrate forces and drag each step,
// distance joints hold their body at a distance, circle colliders report the start of an
// overlap with OnCollisionEnter2D and answer raycasts. Nothing bounces.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public float drag;
        public Vector2 velocity;
        internal Vector2 force;

        public void AddForce(Vector2 force) { this.force += force; }
    }

    public class DistanceJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float distance = 1;
    }

    public class Collider2D : Behaviour
    {
        internal int id;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float worldRadius { get { return radius * Math.Abs(transform.localScale.x); } }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static List<DistanceJoint2D> joints = new List<DistanceJoint2D>();
        static List<CircleCollider2D> colliders = new List<CircleCollider2D>();
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();
        static int nextId;

        internal static void Reset()
        {
            bodies.Clear();
            joints.Clear();
            colliders.Clear();
            touching.Clear();
            nextId = 0;
        }

        internal static void Register(Component component)
        {
            if (component is Rigidbody2D body) bodies.Add(body);
            if (component is DistanceJoint2D joint) joints.Add(joint);
            if (component is CircleCollider2D collider)
            {
                collider.id = nextId++;
                colliders.Add(collider);
            }
        }

        internal static void Unregister(Component component)
        {
            bodies.Remove(component as Rigidbody2D);
            joints.Remove(component as DistanceJoint2D);
            colliders.Remove(component as CircleCollider2D);
        }

        /// <summary>Returns the nearest collider the ray crosses, skipping those that hold the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            RaycastHit2D hit = new RaycastHit2D { distance = float.MaxValue };
            Vector2 d = direction.normalized;
            foreach (CircleCollider2D collider in colliders)
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy) continue;
                Vector2 f = origin - (Vector2)collider.transform.position;
                float r = collider.worldRadius;
                float c = f.sqrMagnitude - r * r;
                if (c <= 0) continue;
                float b = Vector2.Dot(f, d);
                float disc = b * b - c;
                if (disc < 0) continue;
                float t = -b - Mathf.Sqrt(disc);
                if (t >= 0 && t <= distance && t < hit.distance)
                    hit = new RaycastHit2D { collider = collider, distance = t };
            }
            return hit;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.gameObject.activeInHierarchy) continue;
                // No gravity is applied in this stub, unlike Unity, where a body's gravityScale
                // defaults to 1 and pulls it down each step.
                body.velocity += body.force / body.mass * dt;
                body.velocity *= 1f / (1f + body.drag * dt);
                body.force = Vector2.zero;
                Vector3 p = body.transform.position;
                body.transform.position = new Vector3(p.x + body.velocity.x * dt, p.y + body.velocity.y * dt, p.z);
            }

            foreach (DistanceJoint2D joint in joints)
            {
                if (!joint.enabled || joint.connectedBody == null || !joint.gameObject.activeInHierarchy) continue;
                Rigidbody2D body = joint.GetComponent<Rigidbody2D>();
                Vector2 centre = joint.connectedBody.transform.position;
                Vector2 offset = (Vector2)body.transform.position - centre;
                if (offset.magnitude < 1e-6f) continue;
                Vector2 n = offset.normalized;
                Vector2 p = centre + n * joint.distance;
                // Only the joint's own body is moved and its velocity along the joint removed; the
                // connected body is left as it is, whereas Unity's joint acts on both bodies.
                body.transform.position = new Vector3(p.x, p.y, body.transform.position.z);
                body.velocity -= n * Vector2.Dot(body.velocity - joint.connectedBody.velocity, n);
            }

            bool[] moves = new bool[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) moves[i] = colliders[i].GetComponent<Rigidbody2D>() != null;
            for (int i = 0; i < colliders.Count; i++)
            {
                if (!moves[i]) continue;
                CircleCollider2D a = colliders[i];
                for (int j = 0; j < colliders.Count; j++)
                {
                    CircleCollider2D b = colliders[j];
                    if (j == i || (j < i && moves[j])) continue;
                    var key = (Math.Min(a.id, b.id), Math.Max(a.id, b.id));
                    bool on = a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy;
                    Vector2 ca = a.transform.position, cb = b.transform.position;
                    float ra = a.worldRadius, rb = b.worldRadius;
                    // Only the start of an overlap is reported, and this stub sends no
                    // OnCollisionStay2D or OnCollisionExit2D, which Unity does.
                    if (!on || (cb - ca).magnitude >= ra + rb)
                        touching.Remove(key);
                    else if (touching.Add(key))
                    {
                        Vector2 point = ca + (cb - ca) * (ra / (ra + rb));
                        Collide(a, point);
                        Collide(b, point);
                    }
                }
            }
        }

        static void Collide(Collider2D self, Vector2 point)
        {
            Collision2D collision = new Collision2D { contacts = new[] { new ContactPoint2D { point = point } } };
            // Only started, enabled behaviours get the message here, unlike Unity, which also
            // sends collision messages to disabled MonoBehaviours.
            foreach (Component component in self.gameObject.components.ToArray())
                if (component is MonoBehaviour behaviour && behaviour.started && behaviour.enabled)
                    Engine.Send(behaviour, "OnCollisionEnter2D", collision);
        }
    }
}
