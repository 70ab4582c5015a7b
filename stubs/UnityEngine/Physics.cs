// Stand-in for Unity's physics (the Unity engine is not here), plain: a Rigidbody moves by its
// velocity (and gravity) each fixed step and is pushed out of active colliders along the axis it
// moved (and the shortest way out of one it starts inside); triggers get OnTriggerEnter/Stay/Exit;
// raycasts answer from active colliders' bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true, isKinematic, freezeRotation;
        public float mass = 1, drag;
        public RigidbodyConstraints constraints;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force * Time.fixedDeltaTime / mass; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }
    }

    public class Collider : Component
    {
        bool _enabled = true;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
        /// <summary>
        /// All contacts and queries below work on this world-space axis-aligned box, so a rotated
        /// BoxCollider or a SphereCollider fills its whole box, unlike Unity, which tests the
        /// collider's real shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var lb = LocalBounds; var t = transform;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
        internal bool Live { get { return _enabled && !destroyed && gameObject.activeInHierarchy; } }
        public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.ClosestPoint(p); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center; public float radius = 0.5f;
        internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2); } }
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    /// <summary>
    /// Empty, and nothing here sends OnCollisionEnter, OnCollisionStay or OnCollisionExit for solid
    /// contacts, which Unity does; only trigger messages are sent.
    /// </summary>
    public class Collision { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        static readonly HashSet<int> ignoredLayers = new HashSet<int>();

        /// <summary>The layer collision matrix: bodies on these two layers pass through each other.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2);
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers.Contains(Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2)); }

        static List<Collider> Colliders() { return Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToList(); }

        internal static RaycastHit Hit(Collider c, Ray ray, float d)
        {
            var b = c.bounds; var dir = ray.direction;
            var n = Vector3.zero; float best = float.NegativeInfinity;
            // The face the ray enters through: the axis whose slab it enters last.
            for (int i = 0; i < 3; i++) { if (dir[i] == 0) continue; var f = ((dir[i] > 0 ? b.min[i] : b.max[i]) - ray.origin[i]) / dir[i]; if (f > best) { best = f; n = Vector3.zero; n[i] = -Mathf.Sign(dir[i]); } }
            return new RaycastHit { normal = n, distance = d, collider = c };
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders())
            {
                float d;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.bounds.IntersectRay(ray, out d) || d > distance) continue;
                hits.Add(Hit(c, ray, d));
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        /// <summary>One fixed step: each moving rigidbody goes axis by axis and is pushed out of the solid colliders it enters.</summary>
        internal static void Step(float dt)
        {
            var all = Colliders();
            var boxes = all.ToDictionary(c => c, c => c.bounds);
            var bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
                var own = all.Where(c => bodies[c] == rb && !c.isTrigger).ToList();
                // Only colliders within this step's reach can be touched (a block of margin for those moved before).
                var reach = own.Select(c => c.bounds).ToList();
                var others = all.Where(c => bodies[c] != rb && !c.isTrigger && !GetIgnoreLayerCollision(rb.gameObject.layer, c.gameObject.layer) && reach.Any(b => { b.Expand(rb.velocity.magnitude * dt * 2 + 2); return b.Intersects(boxes[c]); })).ToList();
                foreach (var mine in own)
                    foreach (var other in others) Depenetrate(rb, mine.bounds, other.bounds);
                var v = rb.velocity;
                for (int axis = 0; axis < 3; axis++)
                {
                    if (((int)rb.constraints & (2 << axis)) != 0) { v[axis] = 0; continue; }
                    var move = v[axis] * dt;
                    if (move == 0) continue;
                    var delta = Vector3.zero; delta[axis] = move;
                    rb.transform.position += delta;
                    foreach (var mine in own)
                        foreach (var other in others)
                        {
                            Bounds a = mine.bounds, b = other.bounds;
                            if (!Overlap(a, b)) continue;
                            float push = move > 0 ? b.min[axis] - a.max[axis] : b.max[axis] - a.min[axis];
                            if (Mathf.Abs(push) > Mathf.Abs(move) + 1e-4f) continue;
                            var back = Vector3.zero; back[axis] = push;
                            rb.transform.position += back;
                            v[axis] = 0;
                        }
                }
                rb.velocity = v;
            }
            Triggers(all);
        }

        /// <summary>A body found inside a solid collider is pushed out the shortest free way, as PhysX does.</summary>
        static void Depenetrate(Rigidbody rb, Bounds a, Bounds b)
        {
            if (!Overlap(a, b)) return;
            var back = Vector3.zero; float best = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                if (((int)rb.constraints & (2 << axis)) != 0) continue;
                float up = b.max[axis] - a.min[axis], down = b.min[axis] - a.max[axis];
                float push = up < -down ? up : down;
                if (Mathf.Abs(push) < best) { best = Mathf.Abs(push); back = Vector3.zero; back[axis] = push; }
            }
            rb.transform.position += back;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            const float e = 1e-4f;
            return a.min.x < b.max.x - e && a.max.x > b.min.x + e && a.min.y < b.max.y - e && a.max.y > b.min.y + e && a.min.z < b.max.z - e && a.max.z > b.min.z + e;
        }

        static void Triggers(List<Collider> all)
        {
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            var boxes = all.ToDictionary(c => c, c => c.bounds);
            var bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (var trigger in all.Where(c => c.isTrigger))
                foreach (var other in all)
                    if (other != trigger && Overlap(boxes[trigger], boxes[other]) && (bodies[trigger] != null || bodies[other] != null) && bodies[other] != bodies[trigger])
                        now.Add(new KeyValuePair<Collider, Collider>(trigger, other));
            foreach (var pair in now)
            {
                var msg = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                pair.Key.gameObject.SendMessage(msg, pair.Value, SendMessageOptions.DontRequireReceiver);
                pair.Value.gameObject.SendMessage(msg, pair.Key, SendMessageOptions.DontRequireReceiver);
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (pair.Key != null && pair.Key.gameObject != null) pair.Key.gameObject.SendMessage("OnTriggerExit", pair.Value, SendMessageOptions.DontRequireReceiver);
                if (pair.Value != null && pair.Value.gameObject != null) pair.Value.gameObject.SendMessage("OnTriggerExit", pair.Key, SendMessageOptions.DontRequireReceiver);
            }
            touching.Clear();
            foreach (var p in now) touching.Add(p);
        }
    }
}
