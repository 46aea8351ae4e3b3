// Stand-in for Unity's UnityEngine.GameObject: active state, layer, tag, components, messages and the Find calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal SceneManagement.SceneData sceneData;
        bool active = true;
        Transform cachedTransform;

        /// <summary>
        /// Any int is accepted here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws for a tag not defined
        /// in the project.
        /// </summary>
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) {
            this.name = name;
            sceneData = SceneManagement.SceneManager.activeSceneData;
            FrameLoop.Register(this);
            bool rect = components.Any(c => c == typeof(RectTransform));
            cachedTransform = rect ? new RectTransform() : new Transform();
            Attach(cachedTransform);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool asset) : this(name) { if (asset) { FrameLoop.Unregister(this); sceneData = null; } }

        public Transform transform { get { return cachedTransform; } }
        public GameObject gameObject { get { return this; } }
        internal bool isAsset { get { return sceneData == null; } }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get { return active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy;
            var before = Subtree().Where(g => g.activeInHierarchy).ToList();
            active = value;
            if (value && !was) foreach (GameObject g in Subtree()) { if (g.activeInHierarchy) g.Activated(); }
            if (!value && was) foreach (GameObject g in before) g.Deactivated();
        }

        internal IEnumerable<GameObject> Subtree() {
            yield return this;
            foreach (Transform c in transform.children.ToArray())
                foreach (GameObject g in c.gameObject.Subtree()) yield return g;
        }

        internal void Activated() {
            foreach (Component c in components.ToArray()) FrameLoop.ComponentActivated(c);
        }
        internal void Deactivated() {
            foreach (Component c in components.ToArray()) FrameLoop.ComponentDeactivated(c);
        }
        internal void ActivateOnCreate() {
            foreach (GameObject g in Subtree()) if (g.activeInHierarchy) g.Activated();
        }

        void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// A DisallowMultipleComponent type already on the object is added a second time here,
        /// unlike Unity, which refuses it.
        /// </summary>
        public Component AddComponent(Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type.IsInstanceOfType(cachedTransform)) return cachedTransform;
                Transform replacement = (Transform)Activator.CreateInstance(type, true);
                replacement.TakeOver(cachedTransform);
                components[components.IndexOf(cachedTransform)] = replacement;
                replacement.gameObject = this;
                cachedTransform.destroyed = true;
                cachedTransform = replacement;
                return replacement;
            }
            foreach (var req in type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()) {
                Type r = req.m_Type0;
                if (r != null && !r.IsAbstract && GetComponent(r) == null) AddComponent(r);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Serialization.FillDefaults(c);
            Attach(c);
            if (activeInHierarchy) FrameLoop.ComponentActivated(c);
            return c;
        }

        internal void RemoveComponent(Component c) { components.Remove(c); }

        public T GetComponent<T>() { object c = GetComponent(typeof(T)); return c == null ? default(T) : (T)c; }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return InChildren(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
        IEnumerable<GameObject> InChildren(bool includeInactive) {
            if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
            yield return this;
            foreach (Transform c in transform.children.ToArray()) {
                if (!includeInactive && !c.gameObject.activeSelf) continue;
                foreach (GameObject g in c.gameObject.InChildren(includeInactive)) yield return g;
            }
        }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy || t.gameObject.isAsset) list.AddRange(t.gameObject.components.OfType<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= FrameLoop.Message(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in FrameLoop.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0])) {
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) t = root.transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return FrameLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            return FrameLoop.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return FrameLoop.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        // Instantiate: a copy of the hierarchy whose components are new instances; fields are copied afterwards.
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map) {
            var copy = new GameObject(source.name);
            copy.active = false;
            map[source] = copy;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.isStatic = source.isStatic;
            if (source.transform is RectTransform) copy.AddComponent(source.transform.GetType());
            copy.transform.CopyLocal(source.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components) {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Serialization.FillDefaults(cc);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) {
                GameObject cc = CloneHierarchy(child.gameObject, map);
                cc.transform.SetParentLocal(copy.transform);
            }
            copy.active = source.active;
            return copy;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
