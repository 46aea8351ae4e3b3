// Stand-in for Unity's UnityEngine.AudioListener: the ears of the scene; its static volume and pause apply to every
// source (pause stops sources advancing unless they ignore it).
namespace UnityEngine {
    public class AudioListener : Behaviour {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() { FrameLoop.OnReset += () => { volume = 1f; pause = false; }; }
    }
}
