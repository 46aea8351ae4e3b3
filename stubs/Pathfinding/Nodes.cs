// Stand-in for the A* Pathfinding Project's node types (Pathfinding: Int3, GraphNode, NNConstraint, NNInfo). A plain
// stand-in: the world is one walkable graph in one area, so every point (in AstarPath's walkable area, when a test
// sets one) has a walkable node right at it.
using UnityEngine;

namespace Pathfinding {
    // Integer coordinates: world units times Precision.
    public struct Int3 {
        public const int Precision = 1000;
        public int x, y, z;

        public Int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public static explicit operator Vector3(Int3 p) { return new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision); }
        public static explicit operator Int3(Vector3 v) { return new Int3(Mathf.RoundToInt(v.x * Precision), Mathf.RoundToInt(v.y * Precision), Mathf.RoundToInt(v.z * Precision)); }
    }

    public class GraphNode {
        public Int3 position;

        internal GraphNode(Vector3 at) { position = (Int3)at; }
        public bool Walkable { get { return true; } }
        public uint Area { get { return 1; } }
        public uint GraphIndex { get { return 0; } }
    }

    public class NNConstraint {
        public bool constrainWalkability = true;
        public bool walkable = true;

        public virtual bool Suitable(GraphNode node) { return !constrainWalkability || node.Walkable == walkable; }
    }

    public struct NNInfo {
        public GraphNode node;
        public Vector3 clampedPosition;
    }
}
