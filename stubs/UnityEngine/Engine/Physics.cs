// Stands in for Unity's 3D physics: colliders, Rigidbody integration, trigger/collision messages, raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                    foreach (var c in t.go.comps) if (c is Rigidbody rb && !rb.dead) return rb;
                return null;
            }
        }
        public Bounds bounds { get { Shape(out var c, out var h, out _); return new Bounds(c, h * 2f); } }
        // World shape: r >= 0 is a sphere of radius r at c; otherwise an axis-aligned box of half extents h.
        internal virtual void Shape(out Vector3 c, out Vector3 h, out float r)
        {
            c = transform.position; var s = transform.lossyScale;
            h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f; r = -1;
        }
        internal static float MaxAbs(Vector3 s) => Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal override void Shape(out Vector3 c, out Vector3 h, out float r)
        {
            c = transform.TransformPoint(center); r = radius * MaxAbs(transform.lossyScale); h = new Vector3(r, r, r);
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public Vector3 center { get; set; }
        internal override void Shape(out Vector3 c, out Vector3 h, out float r)
        {
            // A capsule is treated as a sphere whose radius is the larger of radius and half the
            // height, and direction is ignored. Unity tests a real capsule along the chosen axis.
            c = transform.TransformPoint(center); r = Math.Max(radius, height * 0.5f) * MaxAbs(transform.lossyScale); h = new Vector3(r, r, r);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        /// <summary>
        /// A rotated box is tested as the axis-aligned box that encloses it, so overlaps and
        /// raycasts near its corners can hit where Unity's oriented box would not.
        /// </summary>
        internal override void Shape(out Vector3 c, out Vector3 h, out float r)
        {
            var t = transform; c = t.TransformPoint(center); r = -1;
            var e = QMath.Mul(size, t.lossyScale) * 0.5f; var q = t.rotation;
            Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
            h = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }
    }

    public class Rigidbody : Component
    {
        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        [NonSerialized] internal Vector3 acc, dv, angAcc, angDv;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// The pose is set at once here. Unity moves a kinematic body to this pose during the next
        /// physics step, with interpolation.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode) => Add(force, mode, ref acc, ref dv);
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        /// <summary>
        /// Torque is scaled by 1/mass, as a force would be, rather than by the inverse inertia
        /// tensor that Unity uses.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => Add(torque, mode, ref angAcc, ref angDv);
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { }

        void Add(Vector3 f, ForceMode mode, ref Vector3 a, ref Vector3 d)
        {
            if (isKinematic) return;
            float im = mass > 0 ? 1f / mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: a += f * im; break;
                case ForceMode.Acceleration: a += f; break;
                case ForceMode.Impulse: d += f * im; break;
                default: d += f; break;
            }
        }

        bool Frozen(int bit) => ((int)constraints & bit) != 0;

        internal void Integrate(float dt)
        {
            var v = velocity + (useGravity ? acc + Physics.gravity : acc) * dt + dv;
            acc = dv = Vector3.zero;
            v *= Mathf.Clamp01(1f - drag * dt);
            if (Frozen(2)) v.x = 0; if (Frozen(4)) v.y = 0; if (Frozen(8)) v.z = 0;
            velocity = v;
            // The angular speed has no cap here, unlike Unity, where maxAngularVelocity defaults
            // to 7 radians per second.
            var w = angularVelocity + angAcc * dt + angDv;
            angAcc = angDv = Vector3.zero;
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            if (Frozen(16)) w.x = 0; if (Frozen(32)) w.y = 0; if (Frozen(64)) w.z = 0;
            angularVelocity = w;
            if (v.sqrMagnitude > 0) transform.position = transform.position + v * dt;
            float a = w.magnitude;
            if (a > 1e-6f) transform.rotation = QMath.AngleAxis(a * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }

    public struct ContactPoint
    {
        internal Vector3 p, n; internal Collider self, other;
        public Vector3 point => p;
        public Vector3 normal => n;
        public Collider thisCollider => self;
        public Collider otherCollider => other;
        /// <summary>
        /// This is always 0 here, while Unity reports the actual penetration or separation
        /// distance.
        /// </summary>
        public float separation => 0f;
    }

    public class Collision
    {
        internal Collider self, other; internal Vector3 rel; internal ContactPoint[] cps;
        public Collider collider => other;
        public Rigidbody rigidbody => other.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : other.gameObject;
        public Transform transform => gameObject.transform;
        public Vector3 relativeVelocity => rel;
        public ContactPoint[] contacts => cps;
        public int contactCount => cps.Length;
        public ContactPoint GetContact(int index) => cps[index];
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        static readonly uint[] ignore = new uint[32];
        internal static Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();
        static Dictionary<long, Pair> next = new Dictionary<long, Pair>();
        static readonly List<Entry> entries = new List<Entry>();
        static readonly List<KeyValuePair<Pair, int>> events = new List<KeyValuePair<Pair, int>>();

        internal sealed class Pair { internal Collider a, b; internal Rigidbody ra, rb; internal bool trigger; }
        struct Entry { internal Collider c; internal Rigidbody rb; internal Vector3 c0, h; internal float r; }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return;
            if (ignore) { Physics.ignore[layer1] |= 1u << layer2; Physics.ignore[layer2] |= 1u << layer1; }
            else { Physics.ignore[layer1] &= ~(1u << layer2); Physics.ignore[layer2] &= ~(1u << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            layer1 >= 0 && layer1 < 32 && layer2 >= 0 && layer2 < 32 && (ignore[layer1] & (1u << layer2)) != 0;

        internal static void ResetAll() { Array.Clear(ignore, 0, 32); pairs.Clear(); next.Clear(); }

        static bool Live(Collider c) => !c.dead && c.enabled && !c.go.isAsset && c.go.activeInHierarchy;

        static void Gather(int mask, bool triggers)
        {
            entries.Clear();
            foreach (var c in World.colliders)
            {
                if (!Live(c) || (mask & (1 << (c.go.layer & 31))) == 0 || (!triggers && c.isTrigger)) continue;
                c.Shape(out var p, out var h, out var r);
                entries.Add(new Entry { c = c, rb = c.attachedRigidbody, c0 = p, h = h, r = r });
            }
        }

        static bool Overlap(in Entry a, in Entry b)
        {
            if (a.r >= 0 && b.r >= 0) { float s = a.r + b.r; return (a.c0 - b.c0).sqrMagnitude <= s * s; }
            if (a.r >= 0) return SphereBox(a.c0, a.r, b.c0, b.h);
            if (b.r >= 0) return SphereBox(b.c0, b.r, a.c0, a.h);
            return true; // AABB overlap already checked
        }

        static bool SphereBox(Vector3 s, float r, Vector3 c, Vector3 h)
        {
            float dx = Math.Max(0, Math.Abs(s.x - c.x) - h.x), dy = Math.Max(0, Math.Abs(s.y - c.y) - h.y), dz = Math.Max(0, Math.Abs(s.z - c.z) - h.z);
            return dx * dx + dy * dy + dz * dz <= r * r;
        }

        /// <summary>
        /// Bodies are only moved by their own velocity, and contacts only raise Enter, Stay and
        /// Exit messages: nothing is pushed apart, bounced or slowed, unlike Unity's solver, which
        /// resolves the contact.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var rb in World.bodies.ToArray())
                if (!rb.dead && !rb.isKinematic && !rb.go.isAsset && rb.go.activeInHierarchy) rb.Integrate(dt);

            Gather(-1, true);
            entries.Sort((p, q) => (p.c0.x - p.h.x).CompareTo(q.c0.x - q.h.x));
            next.Clear(); events.Clear();
            for (int i = 0; i < entries.Count; i++)
            {
                var a = entries[i]; float maxX = a.c0.x + a.h.x;
                for (int j = i + 1; j < entries.Count; j++)
                {
                    var b = entries[j];
                    if (b.c0.x - b.h.x > maxX) break;
                    if (Math.Abs(a.c0.y - b.c0.y) > a.h.y + b.h.y || Math.Abs(a.c0.z - b.c0.z) > a.h.z + b.h.z) continue;
                    if (a.c.go == b.c.go || (a.rb != null && a.rb == (object)b.rb)) continue;
                    if (GetIgnoreLayerCollision(a.c.go.layer, b.c.go.layer)) continue;
                    bool trig = a.c.isTrigger || b.c.isTrigger;
                    if (trig ? a.rb == null && b.rb == null : !Dynamic(a.rb) && !Dynamic(b.rb)) continue;
                    if (!Overlap(a, b)) continue;
                    int ia = a.c.GetInstanceID(), ib = b.c.GetInstanceID();
                    long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
                    int kind = 1;
                    if (!pairs.TryGetValue(key, out var pr) || pr.trigger != trig) { pr = new Pair { a = a.c, b = b.c, trigger = trig }; kind = 0; }
                    if (pr.a != a.c) { pr.ra = b.rb; pr.rb = a.rb; } else { pr.ra = a.rb; pr.rb = b.rb; }
                    next[key] = pr; events.Add(new KeyValuePair<Pair, int>(pr, kind));
                }
            }
            foreach (var kv in pairs)
                if (!next.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b)) events.Add(new KeyValuePair<Pair, int>(kv.Value, 2));
            var swap = pairs; pairs = next; next = swap;
            var evs = events.ToArray();
            foreach (var e in evs)
            {
                var p = e.Key; int k = e.Value + (p.trigger ? 0 : 3);
                if (e.Value != 2 && (!Live(p.a) || !Live(p.b))) continue;
                if (p.trigger) { Send(p.a, p.ra, k, p.b); Send(p.b, p.rb, k, p.a); }
                else
                {
                    if (Listens(p.a, p.ra, k)) Send(p.a, p.ra, k, MakeCollision(p.a, p.b));
                    if (Listens(p.b, p.rb, k)) Send(p.b, p.rb, k, MakeCollision(p.b, p.a));
                }
            }
        }

        static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        /// <summary>
        /// The Collision reports one contact point, at the middle of the overlap of the two
        /// bounding boxes, with a normal along the line between their centres. Unity reports the
        /// real contact points and surface normals.
        /// </summary>
        static Collision MakeCollision(Collider self, Collider other)
        {
            self.Shape(out var c1, out var h1, out _); other.Shape(out var c2, out var h2, out _);
            var lo = Vector3.Max(c1 - h1, c2 - h2); var hi = Vector3.Min(c1 + h1, c2 + h2);
            var n = (c1 - c2).normalized;
            Rigidbody r1 = self.attachedRigidbody, r2 = other.attachedRigidbody;
            var rel = (r2 != null ? r2.velocity : Vector3.zero) - (r1 != null ? r1.velocity : Vector3.zero);
            return new Collision { self = self, other = other, rel = rel,
                cps = new[] { new ContactPoint { p = (lo + hi) * 0.5f, n = n, self = self, other = other } } };
        }

        static bool Listens(Collider c, Rigidbody rb, int kind) => Has(c.go, kind) || (rb != null && rb.go != c.go && Has(rb.go, kind));

        static bool Has(GameObject g, int kind)
        {
            foreach (var c in g.comps) if (!c.dead && c.Info.phys[kind] != null) return true;
            return false;
        }

        static void Send(Collider to, Rigidbody rb, int kind, object arg)
        {
            SendTo(to.go, kind, arg);
            if (rb != null && rb.go != to.go) SendTo(rb.go, kind, arg);
        }

        static void SendTo(GameObject g, int kind, object arg)
        {
            if (g.dead || !Has(g, kind)) return;
            foreach (var c in g.comps.ToArray())
            {
                if (c.dead || !(c is MonoBehaviour)) continue;
                var m = c.Info.phys[kind];
                if (m != null) World.Call(c, m, arg, true);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var d = direction.normalized;
            if (d.sqrMagnitude == 0) return false;
            Gather(layerMask, queriesHitTriggers);
            float best = maxDistance; Entry hit = default; bool any = false; Vector3 normal = default;
            foreach (var e in entries)
            {
                if (!Ray(origin, d, e, out float t, out var n) || t > best) continue;
                best = t; hit = e; any = true; normal = n;
            }
            if (!any) return false;
            hitInfo.point = origin + d * best; hitInfo.normal = normal; hitInfo.distance = best;
            hitInfo.collider = hit.c;
            return true;
        }

        static bool Ray(Vector3 o, Vector3 d, in Entry e, out float t, out Vector3 n)
        {
            t = 0; n = default;
            if (e.r >= 0)
            {
                var m = o - e.c0; float b = Vector3.Dot(m, d), c = m.sqrMagnitude - e.r * e.r;
                if (c <= 0) return false;
                float disc = b * b - c;
                if (b > 0 || disc < 0) return false;
                t = -b - (float)Math.Sqrt(disc);
                n = (o + d * t - e.c0).normalized;
                return true;
            }
            float tmin = 0, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = e.c0[i] - e.h[i], hi = e.c0[i] + e.h[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di, s = -1;
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0) return false; // origin inside the box
            t = tmin;
            n = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            Gather(layerMask, queriesHitTriggers);
            var res = new List<Collider>();
            var probe = new Entry { c0 = position, r = radius, h = new Vector3(radius, radius, radius) };
            foreach (var e in entries)
            {
                bool box = Math.Abs(e.c0.x - position.x) <= e.h.x + radius && Math.Abs(e.c0.y - position.y) <= e.h.y + radius && Math.Abs(e.c0.z - position.z) <= e.h.z + radius;
                if (box && Overlap(probe, e)) res.Add(e.c);
            }
            return res.ToArray();
        }
    }
}
