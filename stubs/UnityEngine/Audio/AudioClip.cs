// Stand-in for Unity's UnityEngine.AudioClip: a clip with a sample count and frequency (hence a length) but no
// sample data; loading is immediate. Placeholders from Resources.Load last 1 s.
namespace UnityEngine {
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class AudioClip : Object {
        int sampleCount = 44100, sampleRate = 44100;
        bool preload = true;
        AudioDataLoadState state = AudioDataLoadState.Loaded;

        internal AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) {
                Debug.LogError("AudioClip.Create: length, channels and frequency must be larger than 0");
                return null;
            }
            return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
        }

        public float length { get { return (float)sampleCount / sampleRate; } }

        // not Unity (an import setting there): settable so a test can make a clip that loads on demand; a clip
        // without preloading starts unloaded.
        public bool preloadAudioData {
            get { return preload; }
            set { preload = value; state = value ? AudioDataLoadState.Loaded : AudioDataLoadState.Unloaded; }
        }
        public AudioDataLoadState loadState { get { return state; } }
        public bool LoadAudioData() { state = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { state = AudioDataLoadState.Unloaded; return true; }
    }
}
