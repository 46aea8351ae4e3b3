// Stand-in for Unity's UnityEngine.ParticleSystem: play state and particle count over time (scaled). A playing system
// emits at its rate while its duration runs, wraps if looping, else stops emitting; it counts as playing until its
// last particle has lived out its start lifetime. Modules are structs whose setters write through to the system.
using System.Collections.Generic;

namespace UnityEngine {
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public class ParticleSystem : Component {
        const int maxParticles = 1000;

        bool playing, paused, emitting;
        // Whether activation should start the system: a script's own Play/Stop/Pause before that decides instead.
        bool awakePlay = true;
        float systemTime, emitRemainder;
        readonly List<float> lifeLeft = new List<float>();

        // Module settings (Unity's defaults for a new system).
        float duration = 5f;
        bool loop = true, awakeStart = true, emissionEnabled = true;
        MinMaxCurve startLifetime = new MinMaxCurve(5f), emissionRate = new MinMaxCurve(10f);

        public struct MinMaxCurve {
            public ParticleSystemCurveMode mode;
            public float constant;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.duration; } set { if (system.playing) Debug.LogError("Setting the duration while the system is still playing is not supported."); else system.duration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
            public bool playOnAwake { get { return system.awakeStart; } set { system.awakeStart = value; } }
            public MinMaxCurve startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
        }

        public struct EmissionModule {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.emissionRate; } set { system.emissionRate = value; } }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // Unity 5's own copy of main.playOnAwake.
        public bool playOnAwake { get { return awakeStart; } set { awakeStart = value; } }
        // Seconds into the current cycle of the duration.
        public float time { get { return systemTime; } set { systemTime = Mathf.Clamp(value, 0f, duration); } }

        public bool isPlaying { get { return playing && !paused; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing && !paused; } }
        public bool isEmitting { get { return playing && !paused && emitting; } }
        public int particleCount { get { return lifeLeft.Count; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem s in Systems(withChildren)) s.PlaySelf(); }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem s in Systems(withChildren)) s.StopSelf(stopBehavior); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem s in Systems(withChildren)) { s.awakePlay = false; if (s.playing) s.paused = true; } }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem s in Systems(withChildren)) s.ClearSelf(); }
        // Emits particles at once, whatever the play state.
        public void Emit(int count) { for (int i = 0; i < count && lifeLeft.Count < maxParticles; i++) lifeLeft.Add(startLifetime.constant); }

        IEnumerable<ParticleSystem> Systems(bool withChildren) {
            if (!withChildren) return new[] { this };
            var list = new List<ParticleSystem> { this };
            foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>(true)) if (s != this) list.Add(s);
            return list;
        }

        void PlaySelf() {
            if (!gameObject.activeInHierarchy) return;
            awakePlay = false;
            if (paused) { paused = false; return; }
            if (playing && emitting) return;
            systemTime = 0f; emitRemainder = 0f;
            playing = true;
            emitting = true;
        }
        void StopSelf(ParticleSystemStopBehavior behavior) {
            awakePlay = false;
            paused = false;
            emitting = false;
            systemTime = 0f;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) lifeLeft.Clear();
            if (lifeLeft.Count == 0) playing = false;
        }
        void ClearSelf() {
            lifeLeft.Clear();
            if (playing && !emitting) playing = false;
        }

        // Unity starts a system that plays on awake when it becomes active (before the scripts' Awake, so a script that
        // stops it there wins), and stops and clears it when deactivated.
        void OnEnable() { if (awakeStart && awakePlay) PlaySelf(); awakePlay = false; }
        void OnDisable() { StopSelf(ParticleSystemStopBehavior.StopEmittingAndClear); awakePlay = true; }

        void Update() {
            if (paused) return;
            float dt = Time.deltaTime;
            for (int i = lifeLeft.Count - 1; i >= 0; i--) {
                lifeLeft[i] -= dt;
                if (lifeLeft[i] <= 0f) lifeLeft.RemoveAt(i);
            }
            if (playing && emitting) {
                float emitTime = loop ? dt : Mathf.Min(dt, duration - systemTime);
                if (emissionEnabled && emitTime > 0f) {
                    emitRemainder += emissionRate.constant * emitTime;
                    int n = (int)emitRemainder;
                    emitRemainder -= n;
                    Emit(n);
                }
                systemTime += dt;
                if (systemTime >= duration) {
                    if (loop) systemTime %= duration;
                    else { systemTime = duration; emitting = false; }
                }
            }
            if (playing && !emitting && lifeLeft.Count == 0) playing = false;
        }
    }
}
