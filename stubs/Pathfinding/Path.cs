// Stand-in for the A* Pathfinding Project's paths (Pathfinding: Path, ABPath, FleePath, OnPathDelegate). A plain
// stand-in: an ABPath is the straight line from start to end through points one unit apart (as a grid graph's nodes),
// or an error when its end has no node; a FleePath runs straight away from the avoided point.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public delegate void OnPathDelegate(Path p);

    public abstract class Path {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
        public string errorLog = "";

        internal OnPathDelegate callback;
        internal Seeker owner;
        internal int requestFrame;
        internal bool done;
        readonly List<object> claimedBy = new List<object>();

        public IEnumerator WaitForPath() {
            while (!done) yield return null;
        }

        public void Claim(object o) { if (!claimedBy.Contains(o)) claimedBy.Add(o); }

        protected abstract void Calculate();

        internal void FailWithError(string message) {
            error = true;
            errorLog += message;
        }

        // Computes the path (unless it failed already) and hands it to whoever asked.
        internal void Complete() {
            if (!error) Calculate();
            else vectorPath.Clear();
            done = true;
            try { callback?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class ABPath : Path {
        internal Vector3 startPoint, endPoint;

        internal ABPath(Vector3 start, Vector3 end, OnPathDelegate callback) {
            startPoint = start; endPoint = end; this.callback = callback;
        }

        protected override void Calculate() {
            vectorPath.Clear();
            if (AstarPath.active.GetNearest(endPoint, null).node == null) { FailWithError("Couldn't find a close node to the end point"); return; }
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(startPoint, endPoint)));
            for (int i = 0; i <= steps; i++) vectorPath.Add(Vector3.Lerp(startPoint, endPoint, i / (float)steps));
        }
    }

    public class FleePath : Path {
        public Vector3 aim;
        public float aimStrength;
        internal Vector3 startPoint, avoidPoint;
        internal int searchLength;

        // searchLength is a path cost: Int3.Precision per world unit.
        public static FleePath Construct(Vector3 start, Vector3 avoid, int searchLength, OnPathDelegate callback = null) {
            return new FleePath { startPoint = start, avoidPoint = avoid, searchLength = searchLength, callback = callback };
        }

        // Straight away from the avoided point over the ground, searchLength long.
        protected override void Calculate() {
            Vector3 away = startPoint - avoidPoint;
            away.y = 0f;
            if (away.sqrMagnitude < 1e-8f) away = Vector3.forward;
            vectorPath.Clear();
            vectorPath.Add(startPoint);
            vectorPath.Add(startPoint + away.normalized * (searchLength / (float)Int3.Precision));
        }
    }
}
