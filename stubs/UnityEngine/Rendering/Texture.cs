// Stand-in for Unity's UnityEngine.Texture family (Texture, Texture2D, RenderTexture, Cubemap) and their enums:
// property holders that keep their size and sampling settings; nothing is drawn.
namespace UnityEngine {
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FilterMode { Bilinear = 1 }
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGBHalf = 2, Default = 7 }
    public enum CubemapFace { Unknown = -1, PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

    public class Texture : Object {
        int w = 1, h = 1;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture {
        bool created;
        public int depth;
        public RenderTextureFormat format = RenderTextureFormat.Default;
        public Rendering.TextureDimension dimension = Rendering.TextureDimension.Tex2D;
        public int antiAliasing = 1;
        public bool generateMips, useMipMap;

        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { base.width = width; base.height = height; this.depth = depth; }

        // As in Unity, the size of a created render texture can't change: Release() it first.
        public override int width { get { return base.width; } set { if (created) Debug.LogError("Setting width of already created render texture is not supported!"); else base.width = value; } }
        public override int height { get { return base.height; } set { if (created) Debug.LogError("Setting height of already created render texture is not supported!"); else base.height = value; } }

        public bool IsCreated() { return created; }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public void DiscardContents() { }
    }

    public class Cubemap : Texture {
        internal Cubemap() { }
        public Cubemap(int width, TextureFormat format, bool mipmap) { base.width = width; base.height = width; }

        // No pixels are kept (Apply uploads nothing): as in Unity, the array must hold one colour per pixel of the face.
        public void SetPixels(Color[] colors, CubemapFace face) { SetPixels(colors, face, 0); }
        public void SetPixels(Color[] colors, CubemapFace face, int miplevel) {
            // Unity sets a mip level above 0, sized for that level. Here such a call is ignored
            // without a size check.
            if (face == CubemapFace.Unknown || miplevel != 0) return;
            if (colors.Length != width * height) { Debug.LogError("SetPixels: the array contains the wrong number of pixels"); return; }
        }
        public void Apply() { }
    }
}

namespace UnityEngine.Rendering {
    public enum TextureDimension { Tex2D = 2, Cube = 4 }
}
