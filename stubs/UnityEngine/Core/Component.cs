// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: the component side of the object model,
// enabled state, and coroutines (run by the stand-in's FrameLoop).
using System.Collections;

namespace UnityEngine {
    /// <summary>
    /// Component passes its lookups, name, tag and SendMessage to its GameObject, and Behaviour's
    /// enabled setter reaches FrameLoop only once the component has had Awake on an active object;
    /// unlike Unity, MonoBehaviour offers just StartCoroutine(IEnumerator) and
    /// StopCoroutine(Coroutine), with no Invoke, StopAllCoroutines or string overloads.
    /// </summary>
    public class Component : Object {
        internal bool awoken, started, enabledCalled;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }

        // Whether the frame loop runs this component's messages (Behaviours: when enabled).
        internal virtual bool IsRunning { get { return gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class Behaviour : Component {
        bool isEnabled = true;
        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && awoken) {
                    if (value) FrameLoop.ComponentActivated(this); else FrameLoop.ComponentDisabled(this);
                }
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
        internal override bool IsRunning { get { return isEnabled && base.IsRunning; } }
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) { return FrameLoop.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { FrameLoop.StopCoroutine(this, c => c == routine); }
    }

    public enum Space { World = 0, Self = 1 }
}
