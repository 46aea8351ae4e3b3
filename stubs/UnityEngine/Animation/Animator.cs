// Stand-in for Unity's UnityEngine.Animator and its parameter and state-info types: a controller with no graph and
// no clips. Parameters exist once set, triggers stay set (no transition consumes them), states are entered by Play.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo {
        int fullHash;
        float stateLength;

        internal AnimatorStateInfo(int fullHash, float length) {
            this.fullHash = fullHash; stateLength = length;
        }
        public int fullPathHash { get { return fullHash; } }
        public float length { get { return stateLength; } }
    }

    public class Animator : Behaviour {
        struct Parameter { public string name; public AnimatorControllerParameterType type; public float f; public int i; public bool b; }
        // state "" is the unnamed state a layer starts in (the stand-in has no graph, so no default state of its own).
        struct Layer { public string name, state, pending; public float weight, time, pendingTime; public bool hasPending; }
        struct StateBehaviour { public string state; public StateMachineBehaviour behaviour; }

        const float stateLength = 1f; // a state without a motion lasts one second
        static readonly List<Animator> running = new List<Animator>();

        List<Parameter> parameterList = new List<Parameter>();
        List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer", state = "", weight = 1f } };
        List<StateBehaviour> behaviours = new List<StateBehaviour>();
        float playbackSpeed = 1f;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() {
            FrameLoop.AfterUpdate += UpdateAll;
            FrameLoop.OnReset += running.Clear;
        }

        // Id of a name (CRC-32 of its UTF-8 bytes), as used for state hashes.
        public static int StringToHash(string name) {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        // ---- parameters ----
        int IndexOf(string name) {
            for (int i = 0; i < parameterList.Count; i++) if (parameterList[i].name == name) return i;
            return -1;
        }
        // A never-set parameter reads as its default, quietly (Unity warns; here parameters only exist once set).
        Parameter Read(string name, AnimatorControllerParameterType type) {
            int i = IndexOf(name);
            if (i < 0) return default(Parameter);
            Parameter p = parameterList[i];
            if (p.type == type || type == AnimatorControllerParameterType.Bool && p.type == AnimatorControllerParameterType.Trigger) return p;
            Debug.LogWarning("Parameter type mismatch: '" + name + "' is a " + p.type + ", read as " + type);
            return default(Parameter);
        }
        void Write(string name, AnimatorControllerParameterType type, float f, int n, bool b) {
            int i = IndexOf(name);
            if (i >= 0 && parameterList[i].type != type) {
                Debug.LogWarning("Parameter type mismatch: '" + name + "' is a " + parameterList[i].type + ", set as " + type);
                return;
            }
            var p = new Parameter { name = name, type = type, f = f, i = n, b = b };
            if (i < 0) parameterList.Add(p); else parameterList[i] = p;
        }

        public float GetFloat(string name) { return Read(name, AnimatorControllerParameterType.Float).f; }
        public void SetFloat(string name, float value) { Write(name, AnimatorControllerParameterType.Float, value, 0, false); }
        public int GetInteger(string name) { return Read(name, AnimatorControllerParameterType.Int).i; }
        public void SetInteger(string name, int value) { Write(name, AnimatorControllerParameterType.Int, 0f, value, false); }
        // Also reads a trigger: true while it is set.
        public bool GetBool(string name) { return Read(name, AnimatorControllerParameterType.Bool).b; }
        public void SetBool(string name, bool value) { Write(name, AnimatorControllerParameterType.Bool, 0f, 0, value); }
        public void SetTrigger(string name) { Write(name, AnimatorControllerParameterType.Trigger, 0f, 0, true); }

        public AnimatorControllerParameter[] parameters {
            get {
                var result = new AnimatorControllerParameter[parameterList.Count];
                for (int i = 0; i < result.Length; i++) result[i] = new AnimatorControllerParameter { name = parameterList[i].name, type = parameterList[i].type };
                return result;
            }
        }

        // ---- layers ----
        // The base layer always weighs 1; other layers exist once their weight is set.
        public int layerCount { get { return layers.Count; } }
        public float GetLayerWeight(int layerIndex) {
            return layerIndex >= 0 && layerIndex < layers.Count ? layers[layerIndex].weight : 0f;
        }
        public void SetLayerWeight(int layerIndex, float weight) {
            if (layerIndex <= 0) return;
            while (layers.Count <= layerIndex) layers.Add(new Layer { name = "Layer " + layers.Count, state = "" });
            Layer l = layers[layerIndex]; l.weight = weight; layers[layerIndex] = l;
        }

        // ---- state ----
        public bool isInitialized { get { return enabledCalled && !destroyed; } }
        public float speed { get { return playbackSpeed; } set { playbackSpeed = value; } }
        // No clips, so no root motion.
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            if (layerIndex < 0 || layerIndex >= layers.Count) return default(AnimatorStateInfo);
            Layer l = layers[layerIndex];
            if (l.state == "") return new AnimatorStateInfo(0, stateLength);
            return new AnimatorStateInfo(StringToHash(l.name + "." + l.state), stateLength);
        }

        // Enters the state at the animator's next update (layer -1: the base layer). normalizedTime -infinity: from the
        // start, or on from where it is if it is already the current state.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
            if (layer < 0) layer = 0;
            if (layer >= layers.Count) { Debug.LogWarning("Animator.Play: invalid layer index " + layer); return; }
            Layer l = layers[layer];
            if (stateName.StartsWith(l.name + ".")) stateName = stateName.Substring(l.name.Length + 1);
            l.pending = stateName; l.pendingTime = normalizedTime; l.hasPending = true;
            layers[layer] = l;
        }

        // not Unity: attaches a StateMachineBehaviour to a state (null: to every state of the animator), as the
        // controller asset would; its OnStateEnter runs when Play enters that state.
        public void AddStateBehaviour(StateMachineBehaviour behaviour, string stateName = null) {
            behaviours.Add(new StateBehaviour { state = stateName, behaviour = behaviour });
        }

        // ---- update ----
        static void UpdateAll() {
            foreach (Animator a in running.ToArray())
                if (!a.destroyed && a.IsRunning) a.Tick(Time.deltaTime);
        }

        void Tick(float deltaTime) {
            for (int i = 0; i < layers.Count; i++) {
                Layer l = layers[i];
                l.time += deltaTime * playbackSpeed;
                layers[i] = l;
            }
            for (int i = 0; i < layers.Count; i++) {
                Layer l = layers[i];
                if (!l.hasPending) continue;
                bool stay = l.pending == l.state && float.IsNegativeInfinity(l.pendingTime);
                l.hasPending = false;
                if (!stay) { l.state = l.pending; l.time = float.IsNegativeInfinity(l.pendingTime) ? 0f : l.pendingTime * stateLength; }
                layers[i] = l;
                if (stay) continue;
                AnimatorStateInfo info = GetCurrentAnimatorStateInfo(i);
                foreach (StateBehaviour sb in behaviours.ToArray())
                    if (sb.behaviour != null && (sb.state == null || sb.state == l.state)) sb.behaviour.OnStateEnter(this, info, i);
            }
            // Scripts on the animator's object get OnAnimatorMove (in place of root motion) and the IK pass of the base layer.
            foreach (Component c in gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && c.IsRunning) FrameLoop.Message(c, "OnAnimatorMove", null, false);
            foreach (Component c in gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && c.IsRunning) FrameLoop.Message(c, "OnAnimatorIK", 0, true);
        }

        void OnEnable() { if (!running.Contains(this)) running.Add(this); }

        // Like Unity (keepAnimatorControllerStateOnDisable off): a disabled animator forgets its state, parameter
        // values and layer weights.
        void OnDisable() {
            running.Remove(this);
            for (int i = 0; i < parameterList.Count; i++) parameterList[i] = new Parameter { name = parameterList[i].name, type = parameterList[i].type };
            for (int i = 0; i < layers.Count; i++) layers[i] = new Layer { name = layers[i].name, state = "", weight = i == 0 ? 1f : 0f };
        }
    }
}
