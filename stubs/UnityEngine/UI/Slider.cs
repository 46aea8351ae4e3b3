// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar: a value kept in its range (a slider's between 0 and
// maxValue, rounded with wholeNumbers; a scrollbar's between 0 and 1), onValueChanged on every change, and a move
// event along the control's own axis steps the value when there is nothing to navigate to that way.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float max = 1f, current;
        bool whole;
        Direction dir = Direction.LeftToRight;
        SliderEvent changed = new SliderEvent();

        public SliderEvent onValueChanged { get { return changed; } set { changed = value; } }
        public Direction direction { get { return dir; } set { dir = value; } }
        public float maxValue { get { return max; } set { if (max == value) return; max = value; Set(current); } }
        public bool wholeNumbers { get { return whole; } set { if (whole == value) return; whole = value; Set(current); } }
        public float value { get { return current; } set { Set(value); } }

        void Set(float v) {
            float lo = Mathf.Min(0f, max), hi = Mathf.Max(0f, max);
            v = Mathf.Clamp(v, lo, hi);
            if (whole) v = Mathf.Round(v);
            if (current == v) return;
            current = v;
            changed.Invoke(v);
        }

        bool Horizontal { get { return dir == Direction.LeftToRight || dir == Direction.RightToLeft; } }
        bool Reversed { get { return dir == Direction.RightToLeft || dir == Direction.TopToBottom; } }
        float StepSize { get { return whole ? 1f : max * 0.1f; } }

        // Along the slider's own axis automatic navigation finds nothing, so moves there change the value.
        public override Selectable FindSelectableOnLeft() { return navigation.mode == Navigation.Mode.Automatic && Horizontal ? null : base.FindSelectableOnLeft(); }
        public override Selectable FindSelectableOnRight() { return navigation.mode == Navigation.Mode.Automatic && Horizontal ? null : base.FindSelectableOnRight(); }
        public override Selectable FindSelectableOnUp() { return navigation.mode == Navigation.Mode.Automatic && !Horizontal ? null : base.FindSelectableOnUp(); }
        public override Selectable FindSelectableOnDown() { return navigation.mode == Navigation.Mode.Automatic && !Horizontal ? null : base.FindSelectableOnDown(); }

        public override void OnMove(AxisEventData eventData) {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            float towardsMax = UIMove.Step(eventData.moveDir, Horizontal, Reversed, this);
            if (towardsMax == 0f) base.OnMove(eventData);
            else Set(value + towardsMax * StepSize);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float current;
        ScrollEvent changed = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return changed; } set { changed = value; } }
        public float value { get { return current; } set { Set(value); } }

        void Set(float v) {
            v = Mathf.Clamp01(v);
            if (current == v) return;
            current = v;
            changed.Invoke(v);
        }

        // Nothing sets a scrollbar's direction, so it keeps Unity's default: left to right.
        public override Selectable FindSelectableOnLeft() { return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft(); }
        public override Selectable FindSelectableOnRight() { return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight(); }

        public override void OnMove(AxisEventData eventData) {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            float towardsMax = UIMove.Step(eventData.moveDir, true, false, this);
            if (towardsMax == 0f) base.OnMove(eventData);
            else Set(current + towardsMax * 0.1f);
        }
    }

    static class UIMove {
        // +1 or -1 when the move runs along the control's axis (towards its maximum or minimum) and there is no neighbour
        // to navigate to that way; 0 when the move should navigate instead.
        internal static float Step(MoveDirection move, bool horizontal, bool reversed, Selectable s) {
            float sign;
            Selectable neighbour;
            switch (move) {
                case MoveDirection.Left: if (!horizontal) return 0f; sign = -1f; neighbour = s.FindSelectableOnLeft(); break;
                case MoveDirection.Right: if (!horizontal) return 0f; sign = 1f; neighbour = s.FindSelectableOnRight(); break;
                case MoveDirection.Down: if (horizontal) return 0f; sign = -1f; neighbour = s.FindSelectableOnDown(); break;
                case MoveDirection.Up: if (horizontal) return 0f; sign = 1f; neighbour = s.FindSelectableOnUp(); break;
                default: return 0f;
            }
            if (neighbour != null) return 0f;
            return reversed ? -sign : sign;
        }
    }
}
