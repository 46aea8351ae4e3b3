// Stand-in for Unity's UnityEngine.RectTransform: a Transform with a rectangle given by anchors (fractions of the parent's
// rect), size delta, pivot and anchored position; the rect is computed from them and the parent's rect.
namespace UnityEngine {
    public class RectTransform : Transform {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        // The pivot's position relative to the anchor reference point (the point of the anchor rectangle at the pivot's fractions).
        public Vector2 anchoredPosition {
            get { return (Vector2)localPosition - AnchorReference(); }
            set { Vector2 p = AnchorReference() + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }

        // Local rectangle around the pivot; stretched anchors add the parent's size between them to sizeDelta.
        public Rect rect {
            get {
                Rect p = ParentRect();
                Vector2 size = p.size * (anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        Rect ParentRect() { return parent is RectTransform r ? r.rect : Rect.zero; }
        Vector2 AnchorReference() {
            Rect p = ParentRect();
            Vector2 anchor = anchorMin + (anchorMax - anchorMin) * pivot;
            return p.position + p.size * anchor;
        }
    }
}
