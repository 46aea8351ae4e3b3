// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents and the event handler interfaces: Execute calls a handler
// method on every active and enabled component of the target that implements the handler interface.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    /// <summary>
    /// Only five of Unity's event functions; Unity also has pointer down, up, enter and exit, drag,
    /// scroll and more, and ExecuteHierarchy.
    /// </summary>
    public static class ExecuteEvents {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick(As<PointerEventData>(e));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, e) => h.OnSubmit(e);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, e) => h.OnMove(As<AxisEventData>(e));

        static T As<T>(BaseEventData data) where T : class {
            T typed = data as T;
            if (typed == null) throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
            return typed;
        }

        // Returns whether the target had a handler for the event.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
            if (target == null) return false;
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>()) {
                if (!(c is T handler)) continue;
                if (c is Behaviour b ? !b.isActiveAndEnabled : !target.activeInHierarchy) continue;
                handlers.Add(handler);
            }
            foreach (T handler in handlers) {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }
}
