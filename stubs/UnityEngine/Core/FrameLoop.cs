// Not a Unity API: the stand-in's frame loop, which plays the part of Unity's player loop. The host and the tests
// drive it: Reset() starts a run, Step()/Run() advance frames. It calls the scripts' messages in Unity's order
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), found by reflection
// whatever their visibility, resumes coroutines, advances Time, loads scenes and destroys objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// A host or test calls Reset, then Step, Run or RunUntil. Each frame sets Time, processes
    /// scene loads and input, and runs pending Starts. It then runs as many fixed steps as the
    /// accumulated time allows, each with FixedUpdate, physics and WaitForFixedUpdate coroutines.
    /// After that come Update, ready coroutines, LateUpdate, OnGUI, end-of-frame coroutines and due
    /// destroys. Components enter through ComponentActivated, which calls Awake once, then
    /// OnEnable, and queues Start. Message methods are looked up on the type chain below
    /// MonoBehaviour and cached, including a null result.
    /// </summary>
    public static class FrameLoop {
        // Unscaled seconds one frame takes. Fixed steps follow Time.fixedDeltaTime.
        public static float frameTime = 0.02f;
        // Every Debug message of the run, "Log: ...", "Warning: ...", "Error: ...", "Exception: ...".
        public static readonly List<string> log = new List<string>();
        // Whether Debug messages are also written to the console as they come (the host turns this on).
        public static bool echoLog;
        public static bool quitRequested;

        // Hooks for the other parts of the stand-in.
        internal static event Action PhysicsStep, BeforeUpdate, AfterUpdate, BeforeGUI, OnReset;

        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        internal static bool inFixedUpdate;
        static float fixedAccumulator;

        // Starts a fresh run: no objects, time zero, input released, the given scenes as the build list
        // (the first one open), and Application.dataPath and persistentDataPath pointed at dataPath.
        public static void Reset(string dataPath = null, params string[] buildScenes) {
            // Unlike a scene unload in Unity, Reset only marks the old objects and components
            // destroyed, so no OnDisable or OnDestroy runs.
            foreach (GameObject g in sceneObjects.ToArray()) g.destroyed = true;
            foreach (Component c in live) c.destroyed = true;
            sceneObjects.Clear(); live.Clear(); pendingStart.Clear(); coroutines.Clear(); destroyQueue.Clear(); log.Clear();
            quitRequested = false; fixedAccumulator = 0f; inFixedUpdate = false;
            Time.ResetClock();
            // The fixed seed makes every run repeat the same random values, whereas Unity seeds
            // differently at each start.
            Random.InitState(12345);
            Input.ResetState();
            Screen.ResetDisplay();
            Resources.Clear();
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            if (dataPath != null) { Application.dataPath = dataPath; }
            SceneManagement.SceneManager.ResetScenes(buildScenes);
            OnReset?.Invoke();
        }

        public static void Step() { Step(1); }
        public static void Step(int frames) { for (int i = 0; i < frames; i++) Frame(); }
        // Runs frames until the given unscaled seconds have passed.
        public static void Run(float seconds) { Step(Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime))); }
        // Runs frames until the condition holds, at most maxSeconds; returns whether it held.
        public static bool RunUntil(Func<bool> condition, float maxSeconds) {
            int frames = Mathf.RoundToInt(maxSeconds / frameTime);
            for (int i = 0; i < frames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        static void Frame() {
            // Every frame lasts exactly frameTime, unlike Unity, whose frame time is measured.
            Time.BeginFrame(frameTime);
            SceneManagement.SceneManager.ProcessLoads();
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f) {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedUpdate = true;
                Time.BeginFixedStep();
                Broadcast("FixedUpdate");
                PhysicsStep?.Invoke();
                ResumeCoroutines(y => y is WaitForFixedUpdate);
                inFixedUpdate = false;
                RunStarts();
            }
            BeforeUpdate?.Invoke();
            Broadcast("Update");
            ResumeCoroutines(Ready);
            AfterUpdate?.Invoke();
            Broadcast("LateUpdate");
            BeforeGUI?.Invoke();
            // OnGUI runs once a frame here, unlike Unity, which calls it several times a frame,
            // once per GUI event such as layout and repaint.
            Broadcast("OnGUI");
            ResumeCoroutines(y => y is WaitForEndOfFrame);
            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
        }

        static void Broadcast(string message) {
            foreach (Component c in live.ToArray())
                if (c.started && !c.destroyed && c.IsRunning) Message(c, message, null, false);
        }

        static void RunStarts() {
            foreach (Component c in pendingStart.ToArray()) {
                if (c.destroyed) { pendingStart.Remove(c); continue; }
                if (!c.IsRunning || c.started) continue;
                c.started = true;
                pendingStart.Remove(c);
                Message(c, "Start", null, false);
            }
        }

        // ---- objects and lifecycle ----
        internal static void Register(GameObject go) { sceneObjects.Add(go); }
        internal static void Unregister(GameObject go) { sceneObjects.Remove(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.Where(g => !g.destroyed && !g.isAsset).ToArray(); }

        internal static void ComponentActivated(Component c) {
            if (c.destroyed) return;
            if (!live.Contains(c)) live.Add(c);
            if (!c.awoken) {
                c.awoken = true;
                Message(c, "Awake", null, false);
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c.IsRunning && !c.enabledCalled) {
                c.enabledCalled = true;
                Message(c, "OnEnable", null, false);
                if (!c.started && !pendingStart.Contains(c)) pendingStart.Add(c);
            }
        }
        internal static void ComponentDisabled(Component c) {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Message(c, "OnDisable", null, false);
        }
        internal static void ComponentDeactivated(Component c) {
            ComponentDisabled(c);
            coroutines.RemoveAll(co => co.owner == c);
        }

        internal static void ScheduleDestroy(Object obj, float delay) {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.transform.SetParentLocal(null);
                go.destroyed = true;
                sceneObjects.Remove(go);
            } else if (obj is Transform t) {
                DestroyNow(t.gameObject);
            } else if (obj is Component c) {
                DestroyComponent(c);
                c.gameObject.RemoveComponent(c);
            } else {
                obj.destroyed = true;
            }
        }
        static void DestroyComponent(Component c) {
            if (c.destroyed) return;
            ComponentDeactivated(c);
            if (c.awoken) Message(c, "OnDestroy", null, false);
            c.destroyed = true;
            live.Remove(c);
            pendingStart.Remove(c);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name) {
            var key = new KeyValuePair<Type, string>(type, name);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        // Calls the named message on a component; an IEnumerator result runs as a coroutine. Returns whether it had one.
        internal static bool Message(Component c, string name, object arg, bool withArgument) {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { withArgument || arg != null ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try {
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            } catch (ArgumentException e) {
                Debug.LogException(e);
            }
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Predicate<Coroutine> which) {
            foreach (Coroutine co in coroutines.Where(co => co.owner == owner && which(co)).ToArray()) { co.done = true; coroutines.Remove(co); }
        }

        static void Advance(Coroutine co) {
            while (true) {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!more) {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = y;
                co.yieldFrame = Time.frameCount;
                co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }
        // A coroutine that waits on this one goes on at once, as in Unity.
        static void Finish(Coroutine co) {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine parent in coroutines.Where(p => p.waitingOn == co && !p.done).ToArray()) Advance(parent);
        }

        static bool Ready(object y) {
            if (y is WaitForFixedUpdate || y is WaitForEndOfFrame) return false;
            if (y is Coroutine child) return child.done;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }

        static void ResumeCoroutines(Func<object, bool> kind) {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { if (!co.done && co.owner.destroyed) Finish(co); continue; }
                object y = co.waitingOn;
                if (!kind(y)) continue;
                if (y is WaitForSeconds && Time.time < co.resumeAt - 1e-5f) continue;
                if (!(y is WaitForEndOfFrame || y is WaitForFixedUpdate || y is Coroutine || y is AsyncOperation) && co.yieldFrame >= Time.frameCount) continue;
                Advance(co);
            }
        }
    }
}
