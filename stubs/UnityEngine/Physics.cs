// Stand-in for the Unity engine: physics types. Each fixed step moves every non-kinematic Rigidbody of an active object by
// plain Euler integration: its velocity takes the forces added since the last step (per ForceMode) and, where useGravity,
// Physics.gravity; its position takes its velocity. Nothing collides (no contacts, no drag, no rotation), and
// Physics.Raycast hits enabled BoxColliders/SphereColliders of active objects (world-axis boxes; rotation ignored), but for those in
// Physics.PassedThrough.
// Each frame, a trigger collider that comes to overlap another collider (one of the two with a rigidbody) sends both
// objects OnTriggerEnter, and OnTriggerExit once they part (their bounds, as world-axis boxes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Simulate, Triggers and the raycasts all gather their bodies or colliders through
    /// Object.FindObjectsOfType, so a destroyed or inactive object takes part in none of them.
    /// Simulate keeps the bodies it found for the rest of the frame, so a Rigidbody added partway
    /// through a frame first moves in the next frame's steps.
    /// </summary>
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, Abs(transform.lossyScale))); }
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

        internal override bool Intersect(Ray ray, out float distance)
        {
            var b = bounds;
            float tmin = 0f, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) { distance = 0f; return false; } continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) { distance = 0f; return false; }
            }
            // A ray that starts inside the box hits it here at distance 0, whereas Unity does not
            // report a collider that the ray starts inside.
            distance = tmin;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }

        internal override bool Intersect(Ray ray, out float distance)
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            var oc = ray.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r, disc = b * b - c;
            distance = 0f;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            // From inside the sphere this takes the exit point as a hit, which Unity would not
            // report.
            if (t < 0f) t = -b + Mathf.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            return true;
        }
    }

    /// <summary>
    /// Unlike Unity, these keep the base Intersect, so raycasts never hit them. Their bounds are a
    /// single point at the transform's position, which can still overlap another collider for
    /// triggers.
    /// </summary>
    public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }
    public class CapsuleCollider : Collider { public float radius { get; set; } public float height { get; set; } }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// This stub's Sleep does nothing, whereas Unity puts the body to sleep until something
        /// wakes it.
        /// </summary>
        public void Sleep() { }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

        Vector3 acceleration, velocityChange;   // what the forces added since the last fixed step give

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Force) acceleration += force / mass;
            else if (mode == ForceMode.Acceleration) acceleration += force;
            else if (mode == ForceMode.Impulse) velocityChange += force / mass;
            else velocityChange += force;
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt + velocityChange;
                transform.position += velocity * dt;
            }
            acceleration = velocityChange = Vector3.zero;
        }
    }

    public struct JointSpring { public float spring; public float damper; public float targetPosition; }
    public struct JointLimits { public float min; public float max; public float bounciness; }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public Vector3 anchor { get; set; }
    }

    public class HingeJoint : Joint
    {
        public JointSpring spring { get; set; }
        public JointLimits limits { get; set; }
        public bool useSpring { get; set; }
        public bool useLimits { get; set; }
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; }
        public float damper { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        // The project's layer names are kept in its settings, not here: a name is given the next free user layer (8..31).
        public static int NameToLayer(string layerName)
        {
            lock (layers)
            {
                int l;
                if (layers.TryGetValue(layerName, out l)) return l;
                int next = Math.Max(8, layers.Values.Max() + 1);
                if (next > 31) return -1;
                layers[layerName] = next;
                return next;
            }
        }

    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static Object[] bodies;
        static int bodiesFrame = -1;

        // The bodies are looked up once a frame, for its fixed steps.
        internal static void Simulate(float dt)
        {
            if (bodiesFrame != Time.frameCount) { bodies = Object.FindObjectsOfType(typeof(Rigidbody)); bodiesFrame = Time.frameCount; }
            foreach (Rigidbody body in bodies) if (!body.destroyed && body.gameObject.activeInHierarchy) body.Step(dt);
        }

        internal static void Triggers()
        {
            var colliders = Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToArray();
            var bodied = new HashSet<Collider>(colliders.Where(c => c.attachedRigidbody != null));
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (var t in colliders.Where(c => c.isTrigger))
                foreach (var c in colliders)
                {
                    var pair = new KeyValuePair<Collider, Collider>(t, c);
                    if (c == t || (c.isTrigger && now.Contains(new KeyValuePair<Collider, Collider>(c, t)))) continue;
                    if ((!bodied.Contains(t) && !bodied.Contains(c)) || !Overlap(t.bounds, c.bounds)) continue;
                    now.Add(pair);
                    if (touching.Contains(pair) || touching.Contains(new KeyValuePair<Collider, Collider>(c, t))) continue;
                    // Only enter and exit are sent; unlike Unity, no OnTriggerStay goes to pairs
                    // that keep overlapping.
                    t.gameObject.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
                    c.gameObject.SendMessage("OnTriggerEnter", t, SendMessageOptions.DontRequireReceiver);
                }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
                foreach (var c in new[] { pair.Key, pair.Value })
                    if (c != null && c.gameObject != null && c.gameObject.activeInHierarchy)
                        c.gameObject.SendMessage("OnTriggerExit", c == pair.Key ? pair.Value : pair.Key, SendMessageOptions.DontRequireReceiver);
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
                if (a.max[i] < b.min[i] || b.max[i] < a.min[i]) return false;
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray.origin, ray.direction, distance, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return RaycastAll(ray.origin, ray.direction, distance, layerMask); }

        /// <summary>Colliders that rays pass through for now: the start's finger sets aside what would cover the object it touches.</summary>
        public static readonly HashSet<Collider> PassedThrough = new HashSet<Collider>();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (!c.enabled || PassedThrough.Contains(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                // The hit normal is the reversed ray direction, not the surface normal that Unity
                // reports.
                if (c.Intersect(ray, out d) && d <= distance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            var hits = RaycastAll(ray.origin, ray.direction, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            RaycastHit h;
            return Raycast(new Ray(origin, direction), out h, distance, layerMask);
        }
    }
}
