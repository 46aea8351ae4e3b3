// Stand-in for Unity's UnityEngine.Gizmos: editor debug drawing. The colour is kept; the shapes draw nothing.
namespace UnityEngine {
    public static class Gizmos {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
