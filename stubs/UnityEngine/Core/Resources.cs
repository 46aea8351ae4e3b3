// Stand-in for Unity's UnityEngine.Resources. Data files are read from Assets/Resources beside the game's assembly (the
// game ships them under src/Assets/Resources); a missing data file is an error and gives null. Art is not here:
// textures, sprites, fonts, clips, materials and prefabs come back as blank placeholders named after their path. A
// prefab the game ships as data (a .prefab file: its components' type names, one a line) is built with those components.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public static class Resources {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] dataExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };

        public static string folder { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance) {
            string key = systemTypeInstance.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object found) && found) return found;
            Object asset;
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)) {
                string file = null;
                foreach (string ext in dataExtensions) if (File.Exists(Path.Combine(folder, path + ext))) { file = Path.Combine(folder, path + ext); break; }
                if (file == null) { Debug.LogError("Resources.Load: no data file at Resources/" + path); return null; }
                asset = new TextAsset(File.ReadAllText(file));
            } else if (systemTypeInstance == typeof(GameObject)) {
                GameObject prefab = new GameObject(Path.GetFileName(path), true);
                string file = Path.Combine(folder, path + ".prefab");
                if (File.Exists(file)) foreach (string type in File.ReadAllLines(file)) prefab.AddComponent(typeof(Object).Assembly.GetType(type, true));
                asset = prefab;
            } else {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            }
            asset.name = Path.GetFileName(path);
            loaded[key] = asset;
            return asset;
        }

        internal static void Clear() { loaded.Clear(); }
    }
}
