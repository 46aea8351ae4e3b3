// Stand-in for Unity's UnityEngine.AudioSource: plays its clip over the clip's length in real (unscaled) time at its
// pitch, held while AudioListener.pause is on; no sound is made, the settings that shape the sound are only held.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public class AudioSource : Behaviour {
        static readonly List<AudioSource> playing = new List<AudioSource>();

        AudioClip currentClip;
        bool isPlayingNow;
        float position, sourceVolume = 1f, blend, pan;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() {
            FrameLoop.BeforeUpdate += AdvanceAll;
            FrameLoop.OnReset += playing.Clear;
        }

        // Changing the clip stops the source.
        public AudioClip clip {
            get { return currentClip; }
            set { if (!ReferenceEquals(value, currentClip)) { Stop(); currentClip = value; } }
        }
        public bool isPlaying { get { return isPlayingNow; } }
        // Seconds into the clip; set while stopped, it is where the next Play starts.
        public float time {
            get { return position; }
            set { position = currentClip != null ? Mathf.Clamp(value, 0f, currentClip.length) : 0f; }
        }

        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get { return blend; } set { blend = Mathf.Clamp01(value); } }
        public float panStereo { get { return pan; } set { pan = Mathf.Clamp(value, -1f, 1f); } }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Plays the clip: from the start if it was already playing, else from time.
        public void Play() {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (currentClip == null) return;
            if (isPlayingNow) position = 0f;
            isPlayingNow = true;
            if (!playing.Contains(this)) playing.Add(this);
        }

        // Stops and rewinds.
        public void Stop() {
            isPlayingNow = false;
            position = 0f;
            playing.Remove(this);
        }

        static void AdvanceAll() {
            float deltaTime = Time.unscaledDeltaTime;
            foreach (AudioSource s in playing.ToArray()) {
                if (s.destroyed || !s.isPlayingNow) { playing.Remove(s); continue; }
                if (AudioListener.pause && !s.ignoreListenerPause) continue;
                s.Advance(deltaTime);
            }
        }

        void Advance(float deltaTime) {
            float length = currentClip != null ? currentClip.length : 0f;
            position += deltaTime * pitch;
            if (position >= 0f && position < length) return;
            if (loop && length > 0f) position = Mathf.Repeat(position, length);
            else Stop();
        }

        // A copy made by Instantiate starts stopped, like a fresh one; a source already started before its Awake plays on.
        void Awake() { if (!playing.Contains(this)) { isPlayingNow = false; position = 0f; } }
        void OnEnable() { if (playOnAwake && currentClip != null) Play(); }
        void OnDisable() { Stop(); }
    }
}
