// Stand-in for Unity's UnityEngine.Light: a holder of the light's settings (Unity's defaults for a new light); nothing is lit.
namespace UnityEngine {
    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public enum LightShadows { None = 0, Soft = 2 }
    public enum LightShadowResolution { FromQualitySettings = -1 }

    public class Light : Behaviour {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float bounceIntensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public LightShadows shadows = LightShadows.None;
        public LightShadowResolution shadowResolution = LightShadowResolution.FromQualitySettings;
        public Texture cookie;
    }
}
