// Stand-in for Unity's UnityEngine.LayerMask. Layer names come from the game's tag-and-layer settings
// (ProjectSettings/TagManager.json beside the game's assembly).
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    /// <summary>
    /// Unlike Unity, layer names come from TagManager.json, a missing file throws, and there is no
    /// GetMask, LayerToName or value.
    /// </summary>
    public struct LayerMask {
        int mask;
        static string[] layerNames;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

        static string[] Names() {
            if (layerNames != null) return layerNames;
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.json");
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                layerNames = doc.RootElement.GetProperty("layers").EnumerateArray().Select(e => e.GetString()).ToArray();
            return layerNames;
        }
        public static int NameToLayer(string layerName) { return Array.IndexOf(Names(), layerName); }
    }
}
