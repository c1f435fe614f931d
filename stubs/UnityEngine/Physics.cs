// Unity engine stand-in (the engine is not available here): colliders, bodies, rays and triggers.
// Each shape is a core (a point, an upright segment or a box) grown by a radius; a ground lies at
// y = 0. Bodies do not turn, and only a CharacterController is stopped by solid colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;

        /// <summary>The point of the shape's core nearest to p.</summary>
        internal abstract Vector3 Closest(Vector3 p);
        internal virtual float Radius => 0;
        internal float Distance(Vector3 p) => Vector3.Distance(p, Closest(p)) - Radius;
        /// <summary>How far the shape reaches below its object's position.</summary>
        internal float Depth => transform.position.y - Closest(transform.position + Vector3.down * 1e4f).y + Radius;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Closest(Vector3 p) => transform.position;

        internal override float Radius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Vector3 Closest(Vector3 p)
        {
            var half = Vector3.Scale(size, transform.lossyScale) / 2;
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            local = new Vector3(Clamp(local.x, half.x), Clamp(local.y, half.y), Clamp(local.z, half.z));
            return transform.position + transform.rotation * local;
        }

        static float Clamp(float value, float half) => Mathf.Clamp(value, -Math.Abs(half), Math.Abs(half));
    }

    /// <summary>An upright capsule that moves only by Move.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        public Vector3 velocity { get; private set; }

        // The radius scales with the wider of x and z, the height with y.
        internal override float Radius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.z));

        internal override Vector3 Closest(Vector3 p)
        {
            var center = transform.position;
            float half = Math.Max(0, height * Math.Abs(transform.lossyScale.y) / 2 - Radius);
            return new Vector3(center.x, Mathf.Clamp(p.y, center.y - half, center.y + half), center.z);
        }

        /// <summary>Moves at once, standing on the ground; a move into a solid collider is refused.</summary>
        public void Move(Vector3 motion)
        {
            var from = transform.position;
            var to = from + motion;
            to.y = Math.Max(to.y, Depth);
            transform.position = to;
            var solids = Physics.Solids(this, to);
            if (solids.Count > 0 && solids.Except(Physics.Solids(this, from)).Any())
                transform.position = from;
            velocity = (transform.position - from) / Time.deltaTime;
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public bool useGravity = true, isKinematic, freezeRotation;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force : force * Time.deltaTime;

        internal void Step(float dt)
        {
            if (useGravity)
                velocity += new Vector3(0, -9.81f, 0) * dt;
            velocity *= Math.Max(0, 1 - drag * dt);
            var p = transform.position + velocity * dt;
            float depth = collider ? collider.Depth : 0;
            if (p.y < depth)
            {
                p.y = depth;
                velocity.y = Math.Max(0, velocity.y);
            }
            transform.position = p;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // Unity's built-in layers, then the game's own from layer 8.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null, "Player", "Ghost", "Door Wall" };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, distance, layerMask);

        /// <summary>Hits the nearest solid collider in the mask, passing over one that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (var c in Colliders().Where(c => !c.isTrigger && (layerMask & 1 << c.gameObject.layer) != 0))
            {
                if (c.Distance(origin) <= 0)
                    continue;
                // Steps along the ray by the distance to the shape until it touches.
                float t = 0;
                for (int i = 0; i < 100 && t <= distance; i++)
                {
                    float gap = c.Distance(origin + direction * t);
                    if (gap < 1e-4f)
                    {
                        hitInfo.collider = c;
                        distance = t;
                        break;
                    }
                    t += gap;
                }
            }
            return hitInfo.collider;
        }

        internal static List<Collider> Colliders() =>
            Host.Live().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static bool Meets(Collider a, Collider b) => a.gameObject != b.gameObject && !ignored[a.gameObject.layer, b.gameObject.layer];

        /// <summary>Whether two shapes overlap: their cores' nearest points, found by turns, lie within both radii.</summary>
        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3 p = a.transform.position, q = b.Closest(p);
            for (int i = 0; i < 16; i++)
            {
                p = a.Closest(q);
                q = b.Closest(p);
            }
            return Vector3.Distance(p, q) <= a.Radius + b.Radius;
        }

        /// <summary>The solid colliders that the mover would overlap at the given position.</summary>
        internal static List<Collider> Solids(Collider mover, Vector3 position)
        {
            var at = mover.transform.position;
            mover.transform.position = position;
            var solids = Colliders().Where(c => !c.isTrigger && Meets(mover, c) && Overlap(mover, c)).ToList();
            mover.transform.position = at;
            return solids;
        }

        /// <summary>Moves the bodies, then sends the trigger messages of each pair with a trigger.</summary>
        internal static void Step()
        {
            foreach (var body in Host.Live().Select(g => g.rigidbody).Where(b => b && !b.isKinematic).ToList())
                body.Step(Time.deltaTime);

            var colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && Meets(a, b) && Overlap(a, b))
                        now.Add((a, b));
                }
            foreach (var pair in now)
                Notify(touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
            foreach (var pair in touching.Where(p => !now.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
                Notify("OnTriggerExit", pair);
            touching = now;
        }

        static void Notify(string message, (Collider a, Collider b) pair)
        {
            Host.Send(pair.a.gameObject, message, pair.b);
            Host.Send(pair.b.gameObject, message, pair.a);
        }

        internal static void Reset()
        {
            Array.Clear(ignored);
            touching.Clear();
        }
    }
}
