// Stand-in for the engine (Unity): a light physics. Bodies fall and take forces; colliders that
// start or stop touching send their messages; rays find the nearest collider. Nothing is pushed
// apart, except that a falling body comes to rest on a box with no body of its own below it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionY = 4,
        FreezeRotation = 112,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += mode == ForceMode.Impulse ? force / mass : force;
        }

        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public abstract class Collider : Component
    {
        bool isEnabled = true;
        /// <summary>Changes with layer, enabling and activation, so that a touching pair starts afresh.</summary>
        internal int epoch;

        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled != value) epoch++;
                isEnabled = value;
            }
        }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal Vector3 worldCenter => transform.TransformPoint(center);
        internal virtual float worldRadius => 0;
        internal virtual Vector3 halfSize => Vector3.zero;
        internal bool isBox => this is BoxCollider;

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = worldCenter, h = halfSize;
            if (isBox) return new Vector3(Mathf.Clamp(position.x, c.x - h.x, c.x + h.x), Mathf.Clamp(position.y, c.y - h.y, c.y + h.y), Mathf.Clamp(position.z, c.z - h.z, c.z + h.z));
            Vector3 d = position - c;
            return d.magnitude <= worldRadius ? position : c + d.normalized * worldRadius;
        }

        internal bool Contains(Vector3 p) => (ClosestPoint(p) - p).magnitude < 1e-4f;

        internal bool Touches(Collider other)
        {
            if (isBox && other.isBox)
            {
                Vector3 d = worldCenter - other.worldCenter, s = halfSize + other.halfSize;
                return Math.Abs(d.x) <= s.x && Math.Abs(d.y) <= s.y && Math.Abs(d.z) <= s.z;
            }
            if (isBox) return other.Touches(this);
            return (other.ClosestPoint(worldCenter) - worldCenter).magnitude <= worldRadius;
        }

        /// <summary>Distance along a unit ray to this collider's surface, or -1.</summary>
        internal float Cast(Vector3 origin, Vector3 direction)
        {
            Vector3 c = worldCenter;
            if (!isBox)
            {
                Vector3 m = origin - c;
                float b = Vector3.Dot(m, direction), q = Vector3.Dot(m, m) - worldRadius * worldRadius, disc = b * b - q;
                return disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
            }
            float near = float.MinValue, far = float.MaxValue;
            Vector3 h = halfSize;
            float[] o = { origin.x - c.x, origin.y - c.y, origin.z - c.z }, d = { direction.x, direction.y, direction.z }, e = { h.x, h.y, h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i]) > e[i]) return -1;
                    continue;
                }
                float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > far ? -1 : near;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    /// <summary>Taken as a sphere of its radius.</summary>
    public class CapsuleCollider : SphereCollider { }

    /// <summary>Axis-aligned, sized by the scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 halfSize
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };

        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider, int, int)> contacts = new HashSet<(Collider, Collider, int, int)>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        /// <summary>The layer collision matrix of the project's settings.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        /// <summary>The nearest enabled collider on the mask's layers, leaving out one that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Engine.Live<Collider>(false))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || c.Contains(origin)) continue;
                float d = c.Cast(origin, direction);
                if (d < 0 || d > best) continue;
                best = d;
                hitInfo = new RaycastHit { point = origin + direction * d, collider = c };
            }
            return hitInfo.collider != null;
        }

        internal static void Simulate(float dt)
        {
            List<Collider> colliders = Engine.Live<Collider>(false).FindAll(c => c.enabled);
            foreach (Rigidbody body in Engine.Live<Rigidbody>(false))
            {
                if (body.isKinematic) continue;
                bool frozenY = (body.constraints & RigidbodyConstraints.FreezePositionY) != 0;
                Vector3 v = body.velocity + (frozenY ? Vector3.zero : gravity * dt);
                if (frozenY) v.y = 0;
                body.velocity = v;
                body.transform.position += v * dt;
                if (v.y < 0) Rest(body, colliders);
            }
            List<Rigidbody> bodies = colliders.ConvertAll(c => c.attachedRigidbody);
            HashSet<(Collider, Collider, int, int)> now = new HashSet<(Collider, Collider, int, int)>();
            List<(Collider, Collider, bool)> events = new List<(Collider, Collider, bool)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    int la = a.gameObject.layer, lb = b.gameObject.layer;
                    if ((ra == null && rb == null) || ra == rb || ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb))) || !a.Touches(b)) continue;
                    var key = (a, b, a.epoch, b.epoch);
                    now.Add(key);
                    if (!contacts.Contains(key)) events.Add((a, b, true));
                }
            }
            foreach (var (a, b, ea, eb) in contacts)
            {
                if (!now.Contains((a, b, ea, eb)) && a.epoch == ea && b.epoch == eb && a && b && (a.isTrigger || b.isTrigger)) events.Add((a, b, false));
            }
            contacts = now;
            foreach (var (a, b, enter) in events)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                string message = trigger ? (enter ? "OnTriggerEnter" : "OnTriggerExit") : "OnCollisionEnter";
                Notify(a, message, trigger ? (object)b : new Collision { collider = b });
                Notify(b, message, trigger ? (object)a : new Collision { collider = a });
            }
        }

        static void Notify(Collider self, string message, object other)
        {
            GameObject own = self.gameObject, body = self.attachedRigidbody?.gameObject;
            foreach (GameObject go in body == null || body == own ? new[] { own } : new[] { own, body })
            {
                foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
                {
                    if (go.activeInHierarchy) Engine.Send(m, message, other);
                }
            }
        }

        /// <summary>A falling body whose own collider sinks into the top of a box with no body stops on it.</summary>
        static void Rest(Rigidbody body, List<Collider> colliders)
        {
            Collider own = body.GetComponent<Collider>();
            if (own == null || own.isTrigger || own.isBox) return;
            Vector3 p = own.worldCenter;
            foreach (Collider c in colliders)
            {
                if (!c.isBox || c.isTrigger || c.attachedRigidbody != null) continue;
                Vector3 cc = c.worldCenter, h = c.halfSize;
                float top = cc.y + h.y;
                if (Math.Abs(p.x - cc.x) > h.x || Math.Abs(p.z - cc.z) > h.z || p.y < top || p.y - own.worldRadius >= top) continue;
                body.transform.position += Vector3.up * (top + own.worldRadius - p.y);
                body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
                return;
            }
        }
    }
}
