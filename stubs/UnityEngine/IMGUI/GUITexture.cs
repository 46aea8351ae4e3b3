// Stand-in for Unity's legacy UnityEngine.GUITexture: a screen-space texture element that holds its texture, colour
// and pixel inset (Unity's defaults); nothing is drawn.
namespace UnityEngine {
    public class GUITexture : Behaviour {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }
}
