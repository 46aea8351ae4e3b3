// Stand-in for the A* Pathfinding Project's AstarPath (global namespace, as in the package). A plain stand-in: it
// answers nearest-node queries with a node at the point itself (no node outside the walkable area, when a test sets
// one), and completes path requests one frame after they are made (before that frame's Updates), calling back their
// Seekers.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour {
    static AstarPath instance;
    static readonly List<Path> queue = new List<Path>();

    // Made on first use (a scene with pathfinding always has one), kept across scene loads.
    public static AstarPath active {
        get {
            if (instance == null) {
                var go = new GameObject("AstarPath");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AstarPath>();
            }
            return instance;
        }
    }

    void Awake() { if (instance == null) instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }

    // not Unity: where the graph has nodes; unset, everywhere. A test sets it (e.g. a tall box over the ground).
    public Bounds? walkableArea;

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint) {
        if (walkableArea.HasValue && !walkableArea.Value.Contains(position)) return new NNInfo { node = null, clampedPosition = position };
        var node = new GraphNode(position);
        if (constraint != null && !constraint.Suitable(node)) return new NNInfo { node = null, clampedPosition = position };
        return new NNInfo { node = node, clampedPosition = position };
    }

    internal static void Enqueue(Path p) {
        p.requestFrame = Time.frameCount;
        queue.Add(p);
    }

    // Paths asked for before this frame are computed and returned now; those asked for meanwhile wait a frame.
    static void ProcessPaths() {
        foreach (Path p in queue.ToArray()) {
            if (p.requestFrame >= Time.frameCount) continue;
            queue.Remove(p);
            p.Complete();
        }
    }

    [ModuleInitializer]
    internal static void Hook() {
        FrameLoop.BeforeUpdate += ProcessPaths;
        FrameLoop.OnReset += () => { queue.Clear(); instance = null; };
    }
}
