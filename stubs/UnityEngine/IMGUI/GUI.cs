// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUIStyle, GUIStyleState, ScaleMode): nothing is drawn on a
// screen, but each Label and DrawTexture of the frame's OnGUI pass is kept in GUI.drawn, so a test can read a prompt.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    public enum ScaleMode { StretchToFill = 0, ScaleToFit = 2 }

    public class GUIStyleState {
        public Color textColor = Color.black;
    }

    public class GUIStyle {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle = FontStyle.Normal;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI {
        // not Unity: one thing the OnGUI pass drew; text for a label, texture for a texture. The colour is the one it
        // showed in (GUI.color times the style's text colour for a label).
        public sealed class Drawn {
            public Rect rect;
            public string text;
            public Texture texture;
            public Color color;
            public override string ToString() { return (text ?? (texture != null ? "texture " + texture.name : "")) + " at " + rect; }
        }

        static readonly List<Drawn> items = new List<Drawn>();
        // not Unity: what this frame's OnGUI pass drew, in order (cleared before each pass and at FrameLoop.Reset).
        public static IReadOnlyList<Drawn> drawn { get { return items; } }

        public static Color color = Color.white;

        public static void Label(Rect position, string text, GUIStyle style) {
            Color tint = style != null ? style.normal.textColor * color : color;
            items.Add(new Drawn { rect = position, text = text ?? "", color = tint });
        }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) {
            if (image == null) { Debug.LogWarning("null texture passed to GUI.DrawTexture"); return; }
            items.Add(new Drawn { rect = position, texture = image, color = color });
        }

        // Each OnGUI pass starts with a clean list and Unity's default GUI state.
        [ModuleInitializer]
        internal static void Hook() {
            FrameLoop.BeforeGUI += () => { items.Clear(); color = Color.white; };
            FrameLoop.OnReset += () => { items.Clear(); color = Color.white; };
        }
    }
}
