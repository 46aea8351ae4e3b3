// Stand-in for Unity's UnityEngine.Screen, Resolution and QualitySettings: a display that has a list of resolutions
// and takes SetResolution, and the quality level with the settings that GraphicSettings applies.
namespace UnityEngine {
    public struct Resolution {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen {
        /// <summary>
        /// This list is fixed here; Unity lists the display's real modes.
        /// </summary>
        public static Resolution[] resolutions = {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };
        static Resolution current = resolutions[2];
        public static Resolution currentResolution { get { return current; } }
        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        public static bool fullScreen = true;
        internal static void ResetDisplay() { current = resolutions[2]; fullScreen = true; QualitySettings.ResetLevel(); }
        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, current.refreshRate); }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
            // The change applies at once and is not checked; Unity switches when the current frame
            // ends.
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            fullScreen = fullscreen;
        }
    }

    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public static class QualitySettings {
        public static string[] names = { "Low", "Medium", "High", "VeryHigh" };
        static int level = 2;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// Only the index changes, clamped to the range of names; Unity also applies that level's
        /// shadow, LOD, texture, vSync and anti-aliasing values.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static float shadowDistance = 100f;
        public static ShadowResolution shadowResolution = ShadowResolution.High;
        public static int shadowCascades = 4;
        public static float lodBias = 1f;
        public static int masterTextureLimit;
        public static int vSyncCount = 1;
        public static int antiAliasing;
        // Not Unity: a fresh run starts from the High level's settings.
        internal static void ResetLevel() {
            level = 2; shadowDistance = 100f; shadowResolution = ShadowResolution.High; shadowCascades = 4;
            lodBias = 1f; masterTextureLimit = 0; vSyncCount = 1; antiAliasing = 0;
        }
    }
}
