// Stand-in for Unity's UnityEngine.RenderSettings, DynamicGI and ReflectionProbe, with the UnityEngine.Rendering enums
// they use: holders of the scene's lighting settings (reset with each FrameLoop.Reset); nothing is rendered.
using System.Runtime.CompilerServices;

namespace UnityEngine.Rendering {
    public enum AmbientMode { Skybox = 0, Trilight = 1 }
    public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce = 0, IndividualFaces = 1 }
}

namespace UnityEngine {
    public static class RenderSettings {
        static readonly Color defaultSky = new Color(0.212f, 0.227f, 0.259f), defaultEquator = new Color(0.114f, 0.125f, 0.133f), defaultGround = new Color(0.047f, 0.043f, 0.035f);

        public static Material skybox;
        public static Rendering.AmbientMode ambientMode = Rendering.AmbientMode.Skybox;
        public static Color ambientSkyColor = defaultSky, ambientEquatorColor = defaultEquator, ambientGroundColor = defaultGround;
        // In Unity the flat ambient colour is the sky colour under another name.
        public static Color ambientLight { get { return ambientSkyColor; } set { ambientSkyColor = value; } }

        [ModuleInitializer]
        internal static void Hook() {
            FrameLoop.OnReset += () => {
                skybox = null;
                ambientMode = Rendering.AmbientMode.Skybox;
                ambientSkyColor = defaultSky; ambientEquatorColor = defaultEquator; ambientGroundColor = defaultGround;
                DynamicGI.ResetState();
            };
        }
    }

    public static class DynamicGI {
        static readonly ConditionalWeakTable<Renderer, object> emissive = new ConditionalWeakTable<Renderer, object>();

        // not Unity: how many times UpdateEnvironment was called since FrameLoop.Reset.
        public static int environmentUpdates { get; private set; }

        public static void UpdateEnvironment() { environmentUpdates++; }
        public static void SetEmissive(Renderer renderer, Color color) {
            if (renderer == null) return;
            emissive.AddOrUpdate(renderer, color);
        }
        // not Unity: the emissive colour last given to SetEmissive for this renderer (clear if none).
        public static Color GetEmissive(Renderer renderer) {
            return renderer != null && emissive.TryGetValue(renderer, out object c) ? (Color)c : Color.clear;
        }

        internal static void ResetState() { environmentUpdates = 0; emissive.Clear(); }
    }

    public class ReflectionProbe : Behaviour {
        const int realtimeResolution = 128;
        RenderTexture realtimeTexture;
        int renders;

        public Rendering.ReflectionProbeMode mode = Rendering.ReflectionProbeMode.Baked;
        public Rendering.ReflectionProbeTimeSlicingMode timeSlicingMode = Rendering.ReflectionProbeTimeSlicingMode.AllFacesAtOnce;
        public Texture bakedTexture, customBakedTexture;

        // The cubemap the probe shows: its realtime render, or the baked / custom one.
        public Texture texture {
            get {
                switch (mode) {
                    case Rendering.ReflectionProbeMode.Realtime: return realtimeTexture;
                    case Rendering.ReflectionProbeMode.Custom: return customBakedTexture;
                    default: return bakedTexture;
                }
            }
        }

        // Renders the probe into its realtime cubemap (made on the first render); returns the render's id.
        public int RenderProbe() {
            if (realtimeTexture == null) {
                realtimeTexture = new RenderTexture(realtimeResolution, realtimeResolution, 16) { dimension = Rendering.TextureDimension.Cube, name = "ReflectionProbe" };
                realtimeTexture.Create();
            }
            return ++renders;
        }
    }
}
