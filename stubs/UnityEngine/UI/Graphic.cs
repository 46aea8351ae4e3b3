// Stand-in for Unity's UnityEngine.UI.Graphic, Text and Image: UI components that keep what they would draw (colour,
// text, sprite, fill amount); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour {
        Color drawColor = Color.white;
        public virtual Color color { get { return drawColor; } set { drawColor = value; } }
    }

    public class Text : Graphic {
        string shown = "";
        public virtual string text { get { return shown; } set { shown = value ?? ""; } }
    }

    public class Image : Graphic {
        Sprite shownSprite;
        float fill = 1f;
        public Sprite sprite { get { return shownSprite; } set { shownSprite = value; } }
        // Part of the image shown, 0 to 1.
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}
