// Stand-in for the game engine's physics: axis-aligned boxes (a collider's rotation is not used),
// gravity and velocity on rigidbodies, contacts reported as the engine's messages, bodies pushed out of
// solid colliders, and rays against the boxes. Only what the game's scripts and example/ call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1;
        public bool isKinematic;

        // The engine's default force mode over its 0.02 s physics step.
        public void AddForce(Vector3 force)
        {
            velocity = velocity + force * (0.02f / mass);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 extents = Vector3.Scale(size, scale) * 0.5f;
                return new Bounds
                {
                    center = transform.position + Vector3.Scale(center, scale),
                    extents = new Vector3(Math.Abs(extents.x), Math.Abs(extents.y), Math.Abs(extents.z))
                };
            }
        }
    }

    public class CapsuleCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        internal float Min(int axis)
        {
            return Physics.Axis(center, axis) - Physics.Axis(extents, axis);
        }

        internal float Max(int axis)
        {
            return Physics.Axis(center, axis) + Physics.Axis(extents, axis);
        }
    }

    /// <summary>
    /// Carries only the other object, unlike the engine's Collision, which also gives contact
    /// points and relative velocity.
    /// </summary>
    public class Collision
    {
        public GameObject gameObject { get; }

        public Transform transform { get { return gameObject.transform; } }

        internal Collision(GameObject other)
        {
            gameObject = other;
        }
    }

    public struct RaycastHit
    {
    }

    public struct LayerMask
    {
        int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics
    {
        const float gravity = 9.81f;
        const float contactSlop = 1e-3f;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // hitInfo stays empty whatever is hit, unlike the engine, whose hit carries the point,
            // normal, distance and collider.
            hitInfo = new RaycastHit();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Bounds box = collider.bounds;
                double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    double start = Axis(origin, axis), step = Axis(direction, axis);
                    if (Math.Abs(step) < 1e-9)
                    {
                        if (start < box.Min(axis) || start > box.Max(axis))
                        {
                            exit = double.NegativeInfinity;
                        }
                        continue;
                    }
                    double near = (box.Min(axis) - start) / step, far = (box.Max(axis) - start) / step;
                    enter = Math.Max(enter, Math.Min(near, far));
                    exit = Math.Min(exit, Math.Max(near, far));
                }
                double length = Math.Sqrt(direction.sqrMagnitude);
                if (enter <= exit && enter >= 0 && enter * length <= maxDistance)
                {
                    return true;
                }
            }
            return false;
        }

        internal static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        static Vector3 AlongAxis(int axis, float length)
        {
            return new Vector3(axis == 0 ? length : 0, axis == 1 ? length : 0, axis == 2 ? length : 0);
        }

        // The smallest overlap of two boxes over the three axes and the axis it lies on; below zero
        // where they are apart.
        static float Overlap(Bounds a, Bounds b, out int axis)
        {
            float least = float.PositiveInfinity;
            axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(a.Max(i) - b.Min(i), b.Max(i) - a.Min(i));
                if (overlap < least)
                {
                    least = overlap;
                    axis = i;
                }
            }
            return least;
        }

        internal static void Clear()
        {
            touching.Clear();
        }

        /// <summary>
        /// EngineLoop calls this once per frame with that frame's time, unlike the engine, which
        /// steps physics on a fixed 0.02 s clock.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                if (body.useGravity)
                {
                    body.velocity = body.velocity + new Vector3(0, -gravity * deltaTime, 0);
                }
                body.transform.position = body.transform.position + body.velocity * deltaTime;
            }

            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = a.GetComponent<Rigidbody>(), bodyB = b.GetComponent<Rigidbody>();
                    if ((bodyA == null && bodyB == null) || a.gameObject == b.gameObject || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy
                        || Overlap(a.bounds, b.bounds, out _) < -contactSlop)
                    {
                        continue;
                    }
                    now.Add((a, b));
                    // Only Enter messages are sent. Unlike the engine, a pair that stays in
                    // contact or comes apart gets no Stay or Exit message.
                    if (!touching.Contains((a, b)))
                    {
                        if (a.isTrigger || b.isTrigger)
                        {
                            MonoBehaviour.Send(a.gameObject, "OnTriggerEnter", b);
                            MonoBehaviour.Send(b.gameObject, "OnTriggerEnter", a);
                        }
                        else
                        {
                            MonoBehaviour.Send(a.gameObject, "OnCollisionEnter", new Collision(b.gameObject));
                            MonoBehaviour.Send(b.gameObject, "OnCollisionEnter", new Collision(a.gameObject));
                        }
                    }
                    // Only one body of a pair moves, the first non-kinematic one, and it takes the
                    // whole push. The engine instead shares the response between two dynamic
                    // bodies by mass.
                    Rigidbody pushed = bodyA != null && !bodyA.isKinematic ? bodyA : bodyB != null && !bodyB.isKinematic ? bodyB : null;
                    if (pushed != null && !a.isTrigger && !b.isTrigger && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                    {
                        PushOut(pushed, pushed == bodyA ? a : b, pushed == bodyA ? b : a);
                    }
                }
            }
            touching = now;
        }

        // Moves the body out of the other box along the axis of least overlap and stops it on that axis.
        static void PushOut(Rigidbody body, Collider own, Collider other)
        {
            Bounds mine = own.bounds, theirs = other.bounds;
            float overlap = Overlap(mine, theirs, out int axis);
            if (overlap <= 0)
            {
                return;
            }
            float direction = Axis(mine.center, axis) < Axis(theirs.center, axis) ? -1 : 1;
            body.transform.position = body.transform.position + AlongAxis(axis, overlap * direction);
            body.velocity = body.velocity - AlongAxis(axis, Axis(body.velocity, axis));
        }

        // A particle system's reach is marked by a collider on its own object; whatever overlaps it is
        // told of the particles' collision.
        internal static void ParticleCollisions(ParticleSystem system)
        {
            List<Collider> reach = system.gameObject.components.OfType<Collider>().ToList();
            if (reach.Count == 0 || !system.gameObject.activeInHierarchy)
            {
                return;
            }
            List<GameObject> hit = Object.FindObjectsOfType<Collider>()
                .Where(c => c.gameObject != system.gameObject && reach.Any(r => Overlap(r.bounds, c.bounds, out _) >= 0))
                .Select(c => c.gameObject).Distinct().ToList();
            foreach (GameObject target in hit)
            {
                MonoBehaviour.Send(target, "OnParticleCollision", system.gameObject);
            }
        }
    }
}
