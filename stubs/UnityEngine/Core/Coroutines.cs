// Stand-in for Unity's coroutine types: Coroutine, the WaitFor* instructions and AsyncOperation. The stand-in's
// FrameLoop resumes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Unlike Unity's, none of these derive from YieldInstruction, and AsyncOperation has no
    /// completed event or priority.
    /// </summary>
    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }
    public sealed class WaitForFixedUpdate { }

    public class AsyncOperation {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
        internal int framesLeft, sceneIndex;
    }
}
