// Stand-in for Unity's UnityEngine.EventSystems.EventSystem, UIBehaviour and the event data classes: the event system
// holds the current selection and tells the old and new selected objects (OnDeselect/OnSelect through ExecuteEvents).
// The game has no input module in its scripts, so nothing here reads input: the game (or a test, as an input module
// would) moves the selection and sends submit, move and pointer events with ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    public abstract class UIBehaviour : MonoBehaviour {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;
        bool selecting;

        // The first enabled event system.
        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool alreadySelecting { get { return selecting; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) {
            if (selecting) { Debug.LogError("Attempting to select " + (selected == null ? "null" : selected.name) + " while already selecting an object."); return; }
            selecting = true;
            try {
                if (selected == this.selected) return;
                GameObject old = this.selected;
                if (old != null) ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
                this.selected = selected;
                if (selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            } finally {
                selecting = false;
            }
        }

        protected virtual void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected virtual void OnDisable() { systems.Remove(this); }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() { FrameLoop.OnReset += () => systems.Clear(); }
    }

    public class BaseEventData {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        // Reading and setting it reads and moves the event system's selection.
        public GameObject selectedObject {
            get { return system.currentSelectedGameObject; }
            set { system.SetSelectedGameObject(value, this); }
        }
    }

    /// <summary>
    /// Holds none of Unity's pointer fields, such as position, button or clickCount.
    /// </summary>
    public class PointerEventData : BaseEventData {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>
    /// There is no moveVector field here, unlike Unity's AxisEventData.
    /// </summary>
    public class AxisEventData : BaseEventData {
        public MoveDirection moveDir = MoveDirection.None;
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }
}
