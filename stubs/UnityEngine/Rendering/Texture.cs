// Stand-in for Unity's UnityEngine.Texture family (Texture, Texture2D, RenderTexture, Cubemap) and their enums:
// property holders that keep their size and sampling settings; nothing is drawn.
namespace UnityEngine {
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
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
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }

        // As in Unity, the size of a created render texture can't change: Release() it first.
        public override int width { get { return base.width; } set { if (created) Debug.LogError("Setting width of already created render texture is not supported!"); else base.width = value; } }
        public override int height { get { return base.height; } set { if (created) Debug.LogError("Setting height of already created render texture is not supported!"); else base.height = value; } }

        public bool IsCreated() { return created; }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public void DiscardContents() { }
    }

    public class Cubemap : Texture {
        public TextureFormat format = TextureFormat.RGBA32;
        readonly Color[][] faces = new Color[6][];

        internal Cubemap() { }
        public Cubemap(int width, TextureFormat format, bool mipmap) { base.width = width; base.height = width; this.format = format; }

        // Keeps the pixels of each face (mip level 0), so a test can read them back with GetPixels.
        public void SetPixels(Color[] colors, CubemapFace face) { SetPixels(colors, face, 0); }
        public void SetPixels(Color[] colors, CubemapFace face, int miplevel) {
            if (face == CubemapFace.Unknown || miplevel != 0) return;
            if (colors.Length != width * height) { Debug.LogError("SetPixels: the array contains the wrong number of pixels"); return; }
            faces[(int)face] = (Color[])colors.Clone();
        }
        public Color[] GetPixels(CubemapFace face) {
            Color[] stored = face == CubemapFace.Unknown ? null : faces[(int)face];
            return stored != null ? (Color[])stored.Clone() : new Color[width * height];
        }
    }
}

namespace UnityEngine.Rendering {
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
}
