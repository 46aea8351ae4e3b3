// Stand-in for Unity's UnityEngine.Debug: messages go to FrameLoop.log (and the console when FrameLoop.echoLog is set);
// the drawing calls draw nothing.
using System;

namespace UnityEngine {
    public static class Debug {
        static void Write(string kind, object message) {
            string line = kind + ": " + message;
            FrameLoop.log.Add(line);
            if (FrameLoop.echoLog) Console.WriteLine(line);
        }
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        /// <summary>
        /// The context object is dropped here, unlike Unity, which links the logged message to that
        /// object.
        /// </summary>
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
