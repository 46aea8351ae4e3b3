// Stand-in for Unity's UnityEngine.ParticleSystem: play state and particle count over time (scaled). A playing system
// emits at its rate, looping over its duration (Unity's defaults: the game sets neither); once stopped it counts as
// playing until its last particle has lived out its start lifetime. Modules are structs that write through to it.
using System.Collections.Generic;

namespace UnityEngine {
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component {
        const int maxParticles = 1000;

        bool playing, emitting;
        // Whether activation should start the system: a script's own Play/Stop before that decides instead.
        bool awakePlay = true;
        float systemTime, emitRemainder;
        readonly List<float> lifeLeft = new List<float>();

        // Module settings (Unity's defaults for a new system).
        const float duration = 5f;
        bool awakeStart = true;
        MinMaxCurve startLifetime = new MinMaxCurve(5f), emissionRate = new MinMaxCurve(10f);

        /// <summary>
        /// Only a constant is kept. Unity's curve modes and min/max values are not modelled, so a
        /// rate or lifetime always stays fixed.
        /// </summary>
        public struct MinMaxCurve {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        public struct EmissionModule {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        // Unity 5's own copy of main.playOnAwake.
        public bool playOnAwake { get { return awakeStart; } set { awakeStart = value; } }
        // Seconds into the current cycle of the duration.
        public float time { get { return systemTime; } set { systemTime = Mathf.Clamp(value, 0f, duration); } }

        public bool isPlaying { get { return playing; } }
        public bool isEmitting { get { return playing && emitting; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem s in Systems(withChildren)) s.PlaySelf(); }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem s in Systems(withChildren)) s.StopSelf(stopBehavior); }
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
            if (playing && emitting) return;
            systemTime = 0f; emitRemainder = 0f;
            playing = true;
            emitting = true;
        }
        void StopSelf(ParticleSystemStopBehavior behavior) {
            awakePlay = false;
            emitting = false;
            systemTime = 0f;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) lifeLeft.Clear();
            if (lifeLeft.Count == 0) playing = false;
        }

        // Unity starts a system that plays on awake when it becomes active (before the scripts' Awake, so a script that
        // stops it there wins), and stops and clears it when deactivated.
        void OnEnable() { if (awakeStart && awakePlay) PlaySelf(); awakePlay = false; }
        void OnDisable() { StopSelf(ParticleSystemStopBehavior.StopEmittingAndClear); awakePlay = true; }

        void Update() {
            float dt = Time.deltaTime;
            for (int i = lifeLeft.Count - 1; i >= 0; i--) {
                lifeLeft[i] -= dt;
                if (lifeLeft[i] <= 0f) lifeLeft.RemoveAt(i);
            }
            if (playing && emitting) {
                if (dt > 0f) {
                    emitRemainder += emissionRate.constant * dt;
                    int n = (int)emitRemainder;
                    emitRemainder -= n;
                    Emit(n);
                }
                systemTime = (systemTime + dt) % duration;
            }
            if (playing && !emitting && lifeLeft.Count == 0) playing = false;
        }
    }
}
