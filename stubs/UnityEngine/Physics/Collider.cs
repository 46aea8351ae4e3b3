// Stand-in for Unity's UnityEngine.Collider family (Box, Sphere, Capsule, Terrain): real shapes in world space that
// follow the transform's position, rotation and lossyScale; the queries and the step are in Physics.cs.
using System;
using System.Collections.Generic;
using UnityEngine.StandInPhysics;

namespace UnityEngine {
    public abstract class Collider : Component {
        internal static readonly List<Collider> all = new List<Collider>();
        protected Collider() { all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The Rigidbody on this GameObject or the nearest parent that has one.
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World-space axis-aligned box around the shape; empty when the collider is off, as in Unity.
        public Bounds bounds { get { return Live ? WorldShape().Bounds() : new Bounds(); } }

        internal bool Live { get { return !destroyed && enabled && gameObject != null && gameObject.activeInHierarchy; } }
        internal abstract Shape WorldShape();

        internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape WorldShape() {
            Transform t = transform; Quaternion rot = t.rotation; Vector3 s = t.lossyScale;
            return new Shape {
                kind = Core.Box, c = new V(t.TransformPoint(center)),
                ax = new V(rot * Vector3.right) * Math.Abs(size.x * s.x * 0.5),
                ay = new V(rot * Vector3.up) * Math.Abs(size.y * s.y * 0.5),
                az = new V(rot * Vector3.forward) * Math.Abs(size.z * s.z * 0.5)
            };
        }
    }

    public class SphereCollider : Collider {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape() {
            Vector3 s = transform.lossyScale;
            return new Shape { kind = Core.Point, c = new V(transform.TransformPoint(center)), r = Math.Abs(radius) * MaxAbs(s.x, MaxAbs(s.y, s.z)) };
        }
    }

    public class CapsuleCollider : Collider {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1; // 0 = X, 1 = Y, 2 = Z axis

        internal override Shape WorldShape() {
            Transform t = transform; Vector3 s = t.lossyScale;
            int d = Mathf.Clamp(direction, 0, 2);
            Vector3 axis = Vector3.zero; axis[d] = 1f;
            double r = Math.Abs(radius) * MaxAbs(s[(d + 1) % 3], s[(d + 2) % 3]);
            double half = Math.Max(Math.Abs(height * s[d]) * 0.5 - r, 0);
            V c = new V(t.TransformPoint(center)), a = new V(t.rotation * axis) * half;
            return new Shape { kind = Core.Segment, c = c, p = c - a, q = c + a, r = r };
        }
    }

    // Flat: the surface is the horizontal plane at the transform's height (the height map is not used), over the area
    // of the Terrain on the same GameObject (size.x by size.z from its position), solid size.y deep below it; without a
    // Terrain and its TerrainData it stretches without end.
    public class TerrainCollider : Collider {
        internal override Shape WorldShape() {
            Vector3 pos = transform.position;
            Terrain terrain = GetComponent<Terrain>();
            if (terrain == null || terrain.terrainData == null) return new Shape { kind = Core.Plane, c = new V(pos) };
            Vector3 size = terrain.terrainData.size;
            double hx = Math.Abs(size.x) * 0.5, hz = Math.Abs(size.z) * 0.5, hy = Math.Max(Math.Abs(size.y), 1f) * 0.5;
            return new Shape { kind = Core.Box, c = new V(pos) + new V(hx, -hy, hz), ax = new V(hx, 0, 0), ay = new V(0, hy, 0), az = new V(0, 0, hz) };
        }
    }
}
