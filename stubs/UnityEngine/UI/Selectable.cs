// Stand-in for Unity's UnityEngine.UI.Selectable and Navigation: the base of the UI controls that can be selected.
// It holds interactable and navigation, finds its neighbour in a direction (explicit targets, or the nearest active
// interactable selectable that way for the automatic modes) and moves the selection there when it gets a move event.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public struct Navigation {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : UIBehaviour, IMoveHandler {
        static readonly List<Selectable> active = new List<Selectable>();

        bool isInteractable = true;
        Navigation nav = new Navigation { mode = Navigation.Mode.Automatic };

        public Navigation navigation { get { return nav; } set { nav = value; } }

        // Making the selected object not interactable deselects it.
        public bool interactable {
            get { return isInteractable; }
            set {
                if (isInteractable == value) return;
                isInteractable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        public virtual bool IsInteractable() { return isInteractable; }

        protected virtual void OnEnable() { if (!active.Contains(this)) active.Add(this); }
        protected virtual void OnDisable() { active.Remove(this); }

        public virtual Selectable FindSelectableOnUp() { return Find(Navigation.Mode.Vertical, nav.selectOnUp, Vector3.up); }
        public virtual Selectable FindSelectableOnDown() { return Find(Navigation.Mode.Vertical, nav.selectOnDown, Vector3.down); }
        public virtual Selectable FindSelectableOnLeft() { return Find(Navigation.Mode.Horizontal, nav.selectOnLeft, Vector3.left); }
        public virtual Selectable FindSelectableOnRight() { return Find(Navigation.Mode.Horizontal, nav.selectOnRight, Vector3.right); }

        Selectable Find(Navigation.Mode axisMode, Selectable explicitTarget, Vector3 localDir) {
            if (nav.mode == Navigation.Mode.Explicit) return explicitTarget;
            if (nav.mode == Navigation.Mode.Automatic || nav.mode == axisMode) return FindNearest(transform.rotation * localDir);
            return null;
        }

        // The nearest active, interactable, navigable selectable in the world direction dir, favouring those straight ahead.
        Selectable FindNearest(Vector3 dir) {
            Vector3 from = Center(this);
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable s in active.ToArray()) {
                if (s == this || s == null || !s.IsActive() || !s.IsInteractable() || s.nav.mode == Navigation.Mode.None) continue;
                Vector3 to = Center(s) - from;
                float along = Vector3.Dot(dir, to);
                if (along <= 0f) continue;
                float score = along / to.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }

        static Vector3 Center(Selectable s) {
            RectTransform rt = s.transform as RectTransform;
            return rt == null ? s.transform.position : rt.TransformPoint(rt.rect.center);
        }

        // A move event selects the neighbour in that direction, if it is active.
        public virtual void OnMove(AxisEventData eventData) {
            switch (eventData.moveDir) {
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
            }
        }

        static void Navigate(AxisEventData eventData, Selectable target) {
            if (target != null && target.IsActive()) eventData.selectedObject = target.gameObject;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() { FrameLoop.OnReset += () => active.Clear(); }
    }
}
