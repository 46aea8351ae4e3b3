// Stand-in for Unity's UnityEngine.Physics, RaycastHit, Collision and QueryTriggerInteraction: queries
// against the colliders' real shapes, and the fixed-step simulation with trigger and collision messages.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.StandInPhysics;

namespace UnityEngine {
    /// <summary>
    /// Unity's enum also has Ignore = 1, which lets a single query skip trigger colliders. This
    /// stub has only UseGlobal and Collide, so a call can either follow queriesHitTriggers or force
    /// triggers in, but never leave them out.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    /// <summary>
    /// Only point, normal, distance and collider are kept here. Unity's RaycastHit also reports the
    /// hit's rigidbody, transform, triangle index and texture coordinates, which this stub does not
    /// have.
    /// </summary>
    public struct RaycastHit {
        internal Collider hitCollider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return hitCollider; } }
    }

    // What OnCollisionEnter/Stay/Exit receive; everything describes the other side.
    public class Collision {
        /// <summary>
        /// Unity's Collision also gives the contact points, relative velocity, impulse, rigidbody
        /// and transform. This stub fills in only the other collider, and gameObject is derived
        /// from it.
        /// </summary>
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public static class Physics {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        // Bodies stop this far short of what they hit; solid pairs within Skin count as touching (Unity's contact offset).
        const double Gap = 0.001, Skin = 0.01, QueryGap = 1e-6;

        [ModuleInitializer]
        internal static void Hook() {
            FrameLoop.PhysicsStep += Step;
            FrameLoop.OnReset += () => {
                Collider.all.Clear(); Rigidbody.all.Clear(); touching.Clear(); entries.Clear();
                gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true;
            };
        }

        // ---- queries ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            RaycastHit hit;
            return Cast(origin, 0f, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            RaycastHit hit;
            return Cast(ray.origin, radius, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            var probe = new Shape { kind = Core.Point, c = new V(position), r = radius };
            foreach (Collider col in Queried(layerMask, queryTriggerInteraction)) {
                Contact c = Geometry.Distance(probe, col.WorldShape());
                if (c.deep || c.dist <= 0) return true;
            }
            return false;
        }

        static IEnumerable<Collider> Queried(int layerMask, QueryTriggerInteraction q) {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Collider.all.Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)).ToArray();
        }

        // Ray (radius 0) or sphere cast: the nearest collider met, skipping those the sphere already overlaps at the start.
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) {
            hitInfo = new RaycastHit();
            V dir = new V(direction);
            if (dir.Sqr < 1e-12) return false;
            dir = dir * (1 / dir.Len);
            var probe = new Shape { kind = Core.Point, c = new V(origin), r = radius };
            var ray = new Ray(origin, direction);
            double best = maxDistance;
            bool found = false;
            foreach (Collider col in Queried(layerMask, q)) {
                Shape s = col.WorldShape();
                if (s.kind != Core.Plane) {
                    Bounds b = s.Bounds(); b.Expand(2f * radius + 0.01f);
                    if (!b.IntersectRay(ray, out float enter) || enter > best) continue;
                }
                if (!Geometry.Cast(probe, dir, best, s, QueryGap, true, out double t, out Contact c)) continue;
                double slope = V.Dot(dir, c.n);
                if (slope > 1e-9) t += c.dist / slope; // from the stopping gap to the surface itself
                if (t > best) continue;
                best = t; found = true;
                hitInfo = new RaycastHit { hitCollider = col, distance = (float)t, point = c.pb.F, normal = (-c.n).F };
            }
            return found;
        }

        // ---- simulation ----
        static Dictionary<(int, int), Pair> touching = new Dictionary<(int, int), Pair>();

        class Pair {
            public Collider a, b;
            public bool trigger;
        }

        // A live collider during a step, with its body and its world shape.
        class Entry {
            public Collider col; public Rigidbody body; public Shape shape; public Bounds bounds;
            public Entry(Collider c) { col = c; body = c.attachedRigidbody; Refresh(); }
            public void Refresh() { shape = col.WorldShape(); bounds = shape.Bounds(); }
        }
        static List<Entry> entries = new List<Entry>();

        internal static void Step() {
            Collider.all.RemoveAll(c => c.destroyed);
            Rigidbody.all.RemoveAll(b => b.destroyed);
            entries = Collider.all.Where(c => c.Live).Select(c => new Entry(c)).ToList();
            foreach (Rigidbody rb in Rigidbody.all.ToArray()) {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                rb.Simulate(Time.fixedDeltaTime);
                foreach (Entry e in entries) if (e.col.transform.IsChildOf(rb.transform)) e.Refresh();
            }
            Contacts();
        }

        // Moves a non-kinematic body by velocity * dt: out of shallow overlaps first, then a sweep of its solid colliders
        // that stops Gap short of the first solid collider met and drops the motion into it. Returns the new velocity.
        internal static Vector3 Move(Rigidbody body, Vector3 velocity, float dt) {
            List<Entry> solid = entries.Where(e => !e.col.isTrigger).ToList();
            List<Collider> own = solid.Where(e => e.body == body).Select(e => e.col).ToList();
            List<Entry> others = solid.Where(e => e.body != body).ToList();
            Transform t = body.transform;
            if (own.Count == 0) { t.position += velocity * dt; return velocity; }
            V v = new V(velocity);
            foreach (Collider o in own) {
                Shape a = o.WorldShape(); Bounds ab = a.Bounds();
                foreach (Entry b in others) {
                    if (b.shape.kind != Core.Plane && !ab.Intersects(b.bounds)) continue;
                    Contact c = Geometry.Distance(a, b.shape);
                    if (c.deep || c.dist >= 0) continue;
                    t.position -= (c.n * (Gap - c.dist)).F;
                    // Clip removes only the part of the velocity that points into the surface and
                    // keeps the rest. No bounce or friction from physic materials is applied here,
                    // unlike Unity's solver, so this contact never makes the body rebound.
                    v = Clip(v, c.n);
                    a = o.WorldShape();
                }
            }
            V move = v * dt;
            for (int iter = 0; iter < 6; iter++) {
                double len = move.Len;
                if (len < 1e-9) break;
                V dir = move * (1 / len);
                double first = len; Contact hit = new Contact(); bool any = false;
                foreach (Collider o in own) {
                    Shape a = o.WorldShape();
                    Bounds sweep = a.Bounds(); sweep.Encapsulate(a.Moved(move).Bounds()); sweep.Expand((float)(4 * Gap));
                    foreach (Entry b in others) {
                        if (b.shape.kind != Core.Plane && !sweep.Intersects(b.bounds)) continue;
                        if (Geometry.Cast(a, dir, first, b.shape, Gap, false, out double toi, out Contact c) && toi <= first) { first = toi; hit = c; any = true; }
                    }
                }
                if (first > 0) t.position += (dir * first).F;
                if (!any) break;
                move = Clip(move - dir * first, hit.n);
                v = Clip(v, hit.n);
            }
            return v.F;
        }

        // Removes the part of v that goes along n (into the surface met).
        static V Clip(V v, V n) { double into = V.Dot(v, n); return into > 0 ? v - n * into : v; }

        // Pairs with a Rigidbody on at least one side that overlap (triggers) or touch (solids, one side non-kinematic),
        // found from the current transforms; enter/stay/exit messages go to both sides.
        static void Contacts() {
            var now = new Dictionary<(int, int), Pair>();
            for (int i = 0; i < entries.Count; i++) {
                Entry ei = entries[i];
                if (ei.body == null) continue;
                for (int j = 0; j < entries.Count; j++) {
                    Entry ej = entries[j];
                    if (ej.body == ei.body || ej.body != null && j < i) continue;
                    bool trigger = ei.col.isTrigger || ej.col.isTrigger;
                    if (!trigger && ei.body.isKinematic && (ej.body == null || ej.body.isKinematic)) continue;
                    double reach = trigger ? 0 : Skin;
                    if (ei.shape.kind != Core.Plane && ej.shape.kind != Core.Plane) {
                        Bounds bi = ei.bounds; bi.Expand((float)(2 * reach + 1e-4));
                        if (!bi.Intersects(ej.bounds)) continue;
                    }
                    Contact c = Geometry.Distance(ei.shape, ej.shape);
                    if (!c.deep && c.dist > reach) continue;
                    bool swap = ei.col.GetInstanceID() > ej.col.GetInstanceID();
                    var pair = new Pair { a = swap ? ej.col : ei.col, b = swap ? ei.col : ej.col, trigger = trigger };
                    now[(pair.a.GetInstanceID(), pair.b.GetInstanceID())] = pair;
                }
            }
            var before = touching;
            touching = now;
            foreach (var old in before) {
                Pair p = old.Value;
                bool still = now.TryGetValue(old.Key, out Pair cur) && cur.trigger == p.trigger;
                if (!still && p.a.Live && p.b.Live) Notify(p, "Exit");
            }
            foreach (var cur in now) {
                bool was = before.TryGetValue(cur.Key, out Pair p) && p.trigger == cur.Value.trigger;
                Notify(cur.Value, was ? "Stay" : "Enter");
            }
        }

        static void Notify(Pair p, string phase) {
            if (p.trigger) {
                Send(p.a, "OnTrigger" + phase, p.b);
                Send(p.b, "OnTrigger" + phase, p.a);
            } else {
                Send(p.a, "OnCollision" + phase, new Collision { collider = p.b });
                Send(p.b, "OnCollision" + phase, new Collision { collider = p.a });
            }
        }

        // To every script on the collider's GameObject, and on its Rigidbody's when that is another one (disabled
        // scripts too, as in Unity).
        static void Send(Collider self, string message, object arg) {
            GameObject g = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            SendTo(g, message, arg);
            if (rb != null && rb.gameObject != g) SendTo(rb.gameObject, message, arg);
        }
        static void SendTo(GameObject g, string message, object arg) {
            if (g == null || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && g.activeInHierarchy) FrameLoop.Message(c, message, arg, true);
        }
    }
}
