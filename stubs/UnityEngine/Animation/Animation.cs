// Stand-in for Unity's legacy UnityEngine.Animation, AnimationState and AnimationClip: clips have a length and no
// curves, so playing one runs its state's time over that length (in scaled time, with the state's wrap mode).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationClip : Object {
        // not Unity: settable so a test can give a clip its length (Unity derives it from the curves). Placeholders: 1 s.
        public float length { get; set; } = 1f;
    }

    [Serializable]
    public class AnimationState {
        [SerializeField] string stateName;
        [SerializeField] AnimationClip stateClip;
        [SerializeField] float stateTime;
        [SerializeField] WrapMode mode;
        [SerializeField] bool playing;
        [SerializeField] internal bool queuedClone, waiting;

        AnimationState() { }
        internal AnimationState(AnimationClip clip, string name) { stateClip = clip; stateName = name; }

        public string name { get { return stateName; } }
        public float length { get { return stateClip != null ? stateClip.length : 0f; } }
        public float time { get { return stateTime; } set { stateTime = value; } }
        public float normalizedTime { get { return length > 0f ? stateTime / length : 0f; } set { stateTime = value * length; } }
        public WrapMode wrapMode { get { return mode; } set { mode = value; } }
        public bool enabled { get { return playing; } set { playing = value; if (value) waiting = false; } }

        internal AnimationState QueuedCopy() {
            return new AnimationState(stateClip, stateName + " - Queued Clone") { mode = mode, queuedClone = true };
        }
        // Advances a playing state; returns false when it has run out (Once/Clamp/Default: stop and rewind at the end).
        internal bool Advance(float deltaTime) {
            stateTime += deltaTime;
            float l = length;
            if (mode == WrapMode.Loop) { if (l > 0f) stateTime = Mathf.Repeat(stateTime, l); return true; }
            if (mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
            if (stateTime < l) return true;
            playing = false; stateTime = 0f;
            return false;
        }
    }

    public class Animation : Behaviour {
        static readonly List<Animation> running = new List<Animation>();

        List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;
        bool autoPlay = true;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() {
            FrameLoop.AfterUpdate += UpdateAll;
            FrameLoop.OnReset += running.Clear;
        }

        public bool playAutomatically { get { return autoPlay; } set { autoPlay = value; } }
        // The default clip (Play() plays it); setting it also adds it under its name.
        public AnimationClip clip {
            get { return defaultClip; }
            set { defaultClip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }
        public bool isPlaying { get { return states.Exists(s => s.enabled); } }
        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName) {
            if (clip == null) { Debug.LogError("Animation.AddClip: the clip is null"); return; }
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(clip, newName));
        }

        // Plays the default clip, stopping the others; one already playing goes on without rewinding.
        public bool Play() {
            AnimationState state = defaultClip != null ? this[defaultClip.name] : null;
            if (state == null) return false;
            foreach (AnimationState s in states) if (s != state) { s.enabled = false; s.time = 0f; }
            states.RemoveAll(s => s.queuedClone);
            state.enabled = true;
            return true;
        }

        // Stops and rewinds every animation.
        public void Stop() {
            states.RemoveAll(s => s.queuedClone);
            foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; }
        }

        // Plays a copy of the named state once the others are done (CompleteOthers) or at once (PlayNow).
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers) {
            AnimationState source = this[animation];
            if (source == null) { Debug.LogWarning("Animation.PlayQueued: no animation named '" + animation + "'"); return null; }
            AnimationState copy = source.QueuedCopy();
            states.Add(copy);
            if (queue == QueueMode.PlayNow || !isPlaying) copy.enabled = true; else copy.waiting = true;
            return copy;
        }

        static void UpdateAll() {
            foreach (Animation a in running.ToArray())
                if (!a.destroyed && a.IsRunning) a.Tick(Time.deltaTime);
        }

        void Tick(float deltaTime) {
            foreach (AnimationState s in states.ToArray())
                if (s.enabled && !s.Advance(deltaTime) && s.queuedClone) states.Remove(s);
            if (!isPlaying) {
                AnimationState next = states.Find(s => s.waiting);
                if (next != null) next.enabled = true;
            }
        }

        // A copy made by Instantiate starts stopped, like a fresh one.
        void Awake() { Stop(); }
        void OnEnable() {
            if (!running.Contains(this)) running.Add(this);
            if (autoPlay) Play();
        }
        void OnDisable() { running.Remove(this); Stop(); }
    }
}
