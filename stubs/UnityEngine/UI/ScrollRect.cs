// Stand-in for Unity's UnityEngine.UI.ScrollRect: the content rect scrolls within the scroll rect's own rectangle (the
// view). The vertical normalized position (0 = bottom edges aligned, 1 = top edges aligned) is read from where the
// content lies in the view and, when set, moves the content there. The vertical scrollbar follows the position, and
// moving it scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    /// <summary>
    /// Scrolls content vertically only, moving it so its bounds in the view's local space match a
    /// normalized position and keeping the scrollbar value in step; updatingBars stops the
    /// scrollbar's event feeding back. Unlike Unity's ScrollRect, it has no horizontal scrolling,
    /// dragging, inertia or elasticity.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour {
        RectTransform contentRect;
        Scrollbar vBar;
        bool updatingBars;

        public RectTransform content { get { return contentRect; } set { contentRect = value; } }

        public Scrollbar verticalScrollbar {
            get { return vBar; }
            set { Unhook(vBar, SetVerticalNormalizedPosition); vBar = value; if (isActiveAndEnabled) Hook(vBar, SetVerticalNormalizedPosition); UpdateScrollbars(); }
        }

        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        void SetVerticalNormalizedPosition(float v) { if (!updatingBars) SetNormalizedPosition(v, 1); }

        static void Hook(Scrollbar bar, Events.UnityAction<float> call) { if (bar != null) bar.onValueChanged.AddListener(call); }
        static void Unhook(Scrollbar bar, Events.UnityAction<float> call) { if (bar != null) bar.onValueChanged.RemoveListener(call); }

        RectTransform View { get { return transform as RectTransform; } }

        // Content and view rectangles, both in the view's local space.
        bool Bounds(out Rect contentBounds, out Rect viewBounds) {
            contentBounds = viewBounds = Rect.zero;
            RectTransform view = View;
            if (contentRect == null || view == null) return false;
            viewBounds = view.rect;
            Rect r = contentRect.rect;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue);
            foreach (Vector2 corner in new[] { r.min, r.max, new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMin) }) {
                Vector3 p = view.InverseTransformPoint(contentRect.TransformPoint(corner));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
            contentBounds = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
            return true;
        }

        static float Axis(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        float GetNormalizedPosition(int axis) {
            if (!Bounds(out Rect c, out Rect v)) return 0f;
            float hidden = Axis(c.size, axis) - Axis(v.size, axis);
            float offset = Axis(v.min, axis) - Axis(c.min, axis);
            if (Mathf.Abs(hidden) < 1e-4f) return offset > 0f ? 1f : 0f;
            return offset / hidden;
        }

        void SetNormalizedPosition(float value, int axis) {
            if (!Bounds(out Rect c, out Rect v)) return;
            float hidden = Axis(c.size, axis) - Axis(v.size, axis);
            float wantedMin = Axis(v.min, axis) - value * hidden;
            float delta = wantedMin - Axis(c.min, axis);
            if (Mathf.Abs(delta) < 1e-6f) { UpdateScrollbars(); return; }
            Vector3 localDelta = axis == 0 ? new Vector3(delta, 0f, 0f) : new Vector3(0f, delta, 0f);
            contentRect.position += View.TransformVector(localDelta);
            UpdateScrollbars();
        }

        // The scrollbar shows the position.
        void UpdateScrollbars() {
            if (updatingBars || !Bounds(out Rect c, out Rect v)) return;
            updatingBars = true;
            try {
                // Only the value is set here; Unity's ScrollRect also sizes the scrollbar by the
                // visible share of content.
                if (vBar != null) { vBar.value = GetNormalizedPosition(1); }
            } finally {
                updatingBars = false;
            }
        }

        protected virtual void OnEnable() { Hook(vBar, SetVerticalNormalizedPosition); }
        protected virtual void OnDisable() { Unhook(vBar, SetVerticalNormalizedPosition); }
        protected virtual void LateUpdate() { UpdateScrollbars(); }
    }
}
