// Stand-in for Unity's physics, kept plain: box colliders as world boxes (position, center, size
// and lossy scale, rotations in quarter turns), rays against them, OnTriggerEnter to the
// behaviours of both objects when two boxes begin to overlap (touching faces do not), and
// rigidbodies that fall and spin. Only enabled colliders of active objects take part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool Live { get { return this && enabled && gameObject.inScene && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds
        {
            get
            {
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool detectCollisions = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>Acceleration and VelocityChange ignore mass (1 here); both change the spin at once.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity += mode == ForceMode.Acceleration || mode == ForceMode.Force ? torque * Time.fixedDeltaTime : torque;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        /// <summary>
        /// This always gives the collider's transform. Unity's RaycastHit.transform gives the
        /// transform of the hit rigidbody when there is one, which can be a parent of the collider.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static List<Collider> colliders = new List<Collider>();
        internal static List<Rigidbody> bodies = new List<Rigidbody>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            touching.Clear();
        }

        /// <summary>
        /// Layers are not checked here, so a collider on Ignore Raycast is still hit. Unity's
        /// default mask leaves that layer out.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in colliders.ToArray())
            {
                if (c.Live && Intersect(c.WorldBounds, origin, dir, out float dist, out Vector3 normal) && dist <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = dist, normal = normal });
            }
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        /// <summary>Slab test; a ray that starts inside a box does not hit it, as in Unity.</summary>
        static bool Intersect(Bounds b, Vector3 o, Vector3 d, out float dist, out Vector3 normal)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            dist = 0;
            float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z };
            float[] mins = { b.min.x, b.min.y, b.min.z }, maxs = { b.max.x, b.max.y, b.max.z };
            bool entered = false;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(da[i]) < 1e-8f)
                {
                    if (oa[i] < mins[i] || oa[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - oa[i]) / da[i], t2 = (maxs[i] - oa[i]) / da[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin)
                {
                    tmin = near;
                    entered = true;
                    var n = new float[3];
                    n[i] = da[i] > 0 ? -1 : 1;
                    normal = new Vector3(n[0], n[1], n[2]);
                }
                tmax = Math.Min(tmax, far);
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return entered;
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in bodies.ToArray())
            {
                // Gravity acts on every non-kinematic body with no damping. Unity skips gravity
                // when useGravity is off and slows bodies by drag and angularDrag.
                if (!rb || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                rb.velocity += gravity * dt;
                rb.position += rb.velocity * dt;
                float angle = rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (angle > 0) rb.rotation = Quaternion.AngleAxis(angle, rb.angularVelocity) * rb.rotation;
            }
            colliders.RemoveAll(c => !c);
            bodies.RemoveAll(b => !b);
            DetectTriggers();
        }

        /// <summary>
        /// Any two overlapping live colliders on different objects raise OnTriggerEnter here. Unity
        /// needs at least one of them to be a trigger and one to have a rigidbody, and this stub
        /// sends no OnTriggerStay or OnTriggerExit.
        /// </summary>
        static void DetectTriggers()
        {
            const float eps = 1e-4f;
            var live = colliders.Where(c => c.Live && Detects(c)).Select(c => (c, b: c.WorldBounds)).OrderBy(x => x.b.min.x).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length && live[j].b.min.x < live[i].b.max.x - eps; j++)
                {
                    Bounds a = live[i].b, b = live[j].b;
                    if (a.min.y < b.max.y - eps && b.min.y < a.max.y - eps && a.min.z < b.max.z - eps && b.min.z < a.max.z - eps
                        && live[i].c.gameObject != live[j].c.gameObject)
                        now.Add(Pair(live[i].c, live[j].c));
                }
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).OrderBy(p => p.Item1.GetInstanceID()).ThenBy(p => p.Item2.GetInstanceID()).ToArray())
            {
                SendTrigger(pair.Item1, pair.Item2);
                SendTrigger(pair.Item2, pair.Item1);
            }
            touching = now;
        }

        static bool Detects(Collider c)
        {
            Rigidbody rb = c.GetComponent<Rigidbody>();
            return rb == null || rb.detectCollisions;
        }

        static (Collider, Collider) Pair(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        static void SendTrigger(Collider self, Collider other)
        {
            if (!self || !other) return;
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (EngineLoop.IsRunning(mb)) EngineLoop.Send(mb, "OnTriggerEnter", other);
        }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "PlayerBullet", "EnemyBullet", "Cube", "Enemy", "Floor" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
    }
}
