// Stand-in for Unity's UnityEngine.Time, driven by the stand-in's FrameLoop (deterministic frame and fixed steps).
namespace UnityEngine {
    public static class Time {
        static float frameTime, frameDelta, unscaledFrameTime, unscaledFrameDelta, fixedClock, levelLoadTime;
        static int frames;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;

        public static float time { get { return FrameLoop.inFixedUpdate ? fixedClock : frameTime; } }
        public static float deltaTime { get { return FrameLoop.inFixedUpdate ? fixedDeltaTime : frameDelta; } }
        /// <summary>
        /// Gives this frame's delta unsmoothed, whereas Unity's smoothDeltaTime is a smoothed value
        /// over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return frameDelta; } }
        public static float unscaledTime { get { return unscaledFrameTime; } }
        public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
        public static float timeSinceLevelLoad { get { return frameTime - levelLoadTime; } }
        public static int frameCount { get { return frames; } }

        internal static void ResetClock() {
            frameTime = frameDelta = unscaledFrameTime = unscaledFrameDelta = fixedClock = levelLoadTime = 0f;
            frames = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
        internal static void BeginFrame(float unscaled) {
            frames++;
            unscaledFrameDelta = unscaled;
            unscaledFrameTime += unscaled;
            frameDelta = Mathf.Min(unscaled, maximumDeltaTime) * timeScale;
            frameTime += frameDelta;
        }
        internal static void BeginFixedStep() { fixedClock += fixedDeltaTime; }
        internal static void LevelLoaded() { levelLoadTime = frameTime; }
    }
}
