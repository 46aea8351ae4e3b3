// Stand-in for Unity's UnityEngine.Input, KeyCode and Cursor. The physical state (keys, mouse buttons, mouse movement,
// joystick axes) is set by the host or a test through the members marked "not Unity"; it takes effect at the next
// frame, as a real key press would. Named axes are read from the input-axis settings that ship with the game
// (ProjectSettings/InputManager.json beside the game's assembly), with Unity's sensitivity, gravity, dead zone and snap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public static class Input {
        class Axis {
            public string name, positiveButton, negativeButton, altPositiveButton, altNegativeButton;
            public float gravity, dead, sensitivity = 1f;
            public bool snap, invert;
            public int type, axis;
            public float value;
        }

        static readonly HashSet<KeyCode> wanted = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        static readonly float[] joystick = new float[28];
        static Vector2 mouseDelta, wantedMouseDelta;
        static Vector3 wantedMousePosition;
        static List<Axis> axes;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Unity has no such field; GetJoystickNames returns whatever array is stored here, which
        /// is empty unless the host sets one.
        /// </summary>
        public static string[] joystickNames = new string[0];

        // ---- not Unity: the stand-in's physical input, set by the host or a test ----
        public static void SetKey(KeyCode key, bool down) { if (down) wanted.Add(key); else wanted.Remove(key); }
        public static void SetMouseMovement(float x, float y) { wantedMouseDelta = new Vector2(x, y); }
        public static void SetJoystickAxis(int axis, float value) { joystick[axis] = value; }
        public static void SetMousePosition(Vector3 position) { wantedMousePosition = position; }
        public static void ReleaseAll() { wanted.Clear(); Array.Clear(joystick, 0, joystick.Length); wantedMouseDelta = Vector2.zero; }

        internal static void ResetState() {
            ReleaseAll(); held.Clear(); previous.Clear(); mouseDelta = Vector2.zero; mousePosition = wantedMousePosition = Vector3.zero;
            joystickNames = new string[0];
            if (axes != null) foreach (Axis a in axes) a.value = 0f;
        }

        internal static void BeginFrame() {
            previous.Clear(); previous.UnionWith(held);
            held.Clear(); held.UnionWith(wanted);
            for (int b = 0; b < 20; b++) // a button of the first joystick is also "any joystick"'s button, and back
                if (held.Contains(KeyCode.JoystickButton0 + b) || held.Contains(KeyCode.Joystick1Button0 + b)) { held.Add(KeyCode.JoystickButton0 + b); held.Add(KeyCode.Joystick1Button0 + b); }
            mouseDelta = wantedMouseDelta;
            mousePosition = wantedMousePosition;
            float dt = Time.unscaledDeltaTime;
            foreach (Axis a in Axes()) {
                if (a.type != 0) continue;
                float target = Raw(a);
                if (a.snap && target != 0f && Mathf.Sign(target) != Mathf.Sign(a.value) && a.value != 0f) a.value = 0f;
                a.value = target != 0f ? Mathf.MoveTowards(a.value, target, a.sensitivity * dt) : Mathf.MoveTowards(a.value, 0f, a.gravity * dt);
            }
        }

        static List<Axis> Axes() {
            if (axes != null) return axes;
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "InputManager.json");
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
                axes = doc.RootElement.GetProperty("axes").EnumerateArray().Select(e => new Axis {
                    name = Str(e, "name"), positiveButton = Str(e, "positiveButton"), negativeButton = Str(e, "negativeButton"),
                    altPositiveButton = Str(e, "altPositiveButton"), altNegativeButton = Str(e, "altNegativeButton"),
                    gravity = Num(e, "gravity", 0f), dead = Num(e, "dead", 0f), sensitivity = Num(e, "sensitivity", 1f),
                    snap = e.TryGetProperty("snap", out JsonElement s) && s.GetBoolean(), invert = e.TryGetProperty("invert", out JsonElement i) && i.GetBoolean(),
                    type = (int)Num(e, "type", 0f), axis = (int)Num(e, "axis", 0f)
                }).ToList();
            }
            return axes;
        }
        static string Str(JsonElement e, string p) { return e.TryGetProperty(p, out JsonElement v) ? v.GetString() : null; }
        static float Num(JsonElement e, string p, float d) { return e.TryGetProperty(p, out JsonElement v) ? (float)v.GetDouble() : d; }

        static bool Held(string button) { return !string.IsNullOrEmpty(button) && held.Contains(KeyFromName(button)); }
        static float Raw(Axis a) {
            float v;
            if (a.type == 0) v = (Held(a.positiveButton) || Held(a.altPositiveButton) ? 1f : 0f) - (Held(a.negativeButton) || Held(a.altNegativeButton) ? 1f : 0f);
            else if (a.type == 1) v = (a.axis == 0 ? mouseDelta.x : a.axis == 1 ? mouseDelta.y : 0f) * a.sensitivity;
            else { v = joystick[a.axis]; v = Mathf.Abs(v) < a.dead ? 0f : v * a.sensitivity; }
            return a.invert ? -v : v;
        }
        static IEnumerable<Axis> Named(string axisName) {
            var found = Axes().Where(a => a.name == axisName).ToList();
            if (found.Count == 0) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            return found;
        }
        static float Largest(IEnumerable<float> values) { return values.OrderByDescending(Mathf.Abs).First(); }

        public static float GetAxis(string axisName) { return Largest(Named(axisName).Select(a => a.type == 0 ? (a.invert ? -a.value : a.value) : Raw(a))); }
        public static float GetAxisRaw(string axisName) { return Largest(Named(axisName).Select(Raw)); }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && previous.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKeyDown { get { return held.Any(k => !previous.Contains(k)); } }
        public static string[] GetJoystickNames() { return joystickNames; }

        // Unity's key names, as the input settings write them ("a", "left shift", "joystick button 0", "mouse 0", ...).
        public static KeyCode KeyFromName(string name) {
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
            if (n.StartsWith("joystick button ")) return KeyCode.JoystickButton0 + int.Parse(n.Substring(16));
            if (n.StartsWith("joystick 1 button ")) return KeyCode.Joystick1Button0 + int.Parse(n.Substring(18));
            if (n.Length > 1 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f)) return KeyCode.F1 + (f - 1);
            switch (n) {
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "enter": return KeyCode.KeypadEnter;
                case "escape": return KeyCode.Escape;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "delete": return KeyCode.Delete;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    /// <summary>
    /// Only some of Unity's keys are named here, with Unity's numbers; KeyFromName and
    /// GetMouseButton can still produce codes with no name here, such as Mouse0 + 1 for "mouse 1",
    /// and these work as plain numbers.
    /// </summary>
    public enum KeyCode {
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6,
        A = 97, D = 100, E, F, G, H, M = 109, O = 111, P, Q, R, S, T, U, W = 119, Y = 121,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F4 = 285, F5,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton7 = 337, JoystickButton9 = 339,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor {
        /// <summary>
        /// These are plain fields here, so setting them locks and hides nothing; in Unity, setting
        /// them changes the system cursor.
        /// </summary>
        public static CursorLockMode lockState = CursorLockMode.None;
        public static bool visible = true;
    }
}
