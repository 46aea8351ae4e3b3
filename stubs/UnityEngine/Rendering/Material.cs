// Stand-in for Unity's UnityEngine.Material and Shader: property holders that keep every colour, vector, float,
// texture and keyword set on them (and the shader globals), so a test can read them back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
    public class Shader : Object {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();

        internal Shader() { }

        // No shader files here: every name is found, and the same name gives the same shader.
        public static Shader Find(string name) {
            if (!found.TryGetValue(name, out Shader s) || !s) { s = new Shader { name = name }; found[name] = s; }
            return s;
        }

        public static void SetGlobalColor(string name, Color value) { globalVectors[name] = value; }
        public static Color GetGlobalColor(string name) { return globalVectors.TryGetValue(name, out Vector4 v) ? (Color)v : Color.clear; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() {
            FrameLoop.OnReset += () => { globalVectors.Clear(); };
        }
    }

    public class Material : Object {
        // Colours and vectors share one store, as in Unity (SetColor then GetVector reads the same value).
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly List<string> keywords = new List<string>();

        public Shader shader;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            keywords.AddRange(source.keywords);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        // A property never set reads as zero, except the main colour, which Unity's shaders start white.
        public void SetColor(string name, Color value) { vectors[name] = value; }
        public Color GetColor(string name) { return vectors.TryGetValue(name, out Vector4 v) ? (Color)v : name == "_Color" ? Color.white : Color.clear; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out Vector4 v) ? v : name == "_Color" ? (Vector4)Color.white : Vector4.zero; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }

        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }
}
