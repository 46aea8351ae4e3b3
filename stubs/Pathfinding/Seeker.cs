// Stand-in for the A* Pathfinding Project's Seeker (global namespace, as in A* 3.x like AstarPath): a plain stand-in. It hands path requests
// to AstarPath, which answers on the next frame; a new request cancels the Seeker's unfinished one (no call back).
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour {
    Path current;
    OnPathDelegate currentCallback;

    public Path StartPath(Vector3 start, Vector3 end) { return StartPath(start, end, null, -1); }
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback, int graphMask) {
        return StartPath(new ABPath(start, end, null), callback, graphMask);
    }

    public Path StartPath(Path p, OnPathDelegate callback = null, int graphMask = -1) {
        if (current != null && !current.done && current.owner == this) current.FailWithError("Canceled path because a new one was requested.");
        current = p;
        p.owner = this;
        currentCallback = callback;
        OnPathDelegate own = p.callback;
        p.callback = path => Returned(path, own);
        AstarPath.Enqueue(p);
        return p;
    }

    void Returned(Path p, OnPathDelegate own) {
        if (p != current || p.owner != this || this == null) return;
        own?.Invoke(p);
        currentCallback?.Invoke(p);
    }
}
