// Stand-in for Unity's UnityEngine.SceneManagement: a build list of scene names (set by FrameLoop.Reset), the active
// scene, LoadScene (done at the start of the next frame) and LoadSceneAsync (progress over frames, then the switch).
// Loading a scene destroys every object that is not marked DontDestroyOnLoad. Scene content is not stored anywhere:
// a loaded scene is empty unless a handler of sceneLoaded (a test or the host) builds it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    internal class SceneData {
        public string name;
        public int buildIndex;
    }

    public struct Scene {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data == null ? null : data.name; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
    }

    public enum LoadSceneMode { Single = 0 }

    public static class SceneManager {
        static string[] buildScenes = new string[0];
        internal static SceneData activeSceneData = new SceneData { name = "Untitled", buildIndex = -1 };
        internal static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings { get { return buildScenes.Length; } }
        public static Scene GetActiveScene() { return new Scene(activeSceneData); }

        internal static void ResetScenes(string[] scenes) {
            buildScenes = scenes ?? new string[0];
            loading.Clear();
            sceneLoaded = null;
            activeSceneData = buildScenes.Length > 0 ? new SceneData { name = buildScenes[0], buildIndex = 0 } : new SceneData { name = "Untitled", buildIndex = -1 };
        }

        static int IndexOf(string sceneName) {
            for (int i = 0; i < buildScenes.Length; i++) if (buildScenes[i] == sceneName) return i;
            return -1;
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(sceneBuildIndex, 0); }
        public static void LoadScene(string sceneName) { Queue(IndexOf(sceneName), 0); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(sceneBuildIndex, 3); }

        // A synchronous load completes at the start of the next frame; an asynchronous one reads for a few frames first.
        static AsyncOperation Queue(int index, int frames) {
            if (index < 0 || index >= buildScenes.Length) {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { framesLeft = frames, sceneIndex = index };
            loading.Add(op);
            return op;
        }

        internal static void ProcessLoads() {
            foreach (AsyncOperation op in loading.ToArray()) {
                if (op.framesLeft > 0) { op.framesLeft--; op.progress = Mathf.Min(0.9f, op.progress + 0.3f); continue; }
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                loading.Remove(op);
                Open(op.sceneIndex);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        static void Open(int index) {
            foreach (GameObject g in FrameLoop.SceneObjects().Where(g => g.transform.parent == null && g.sceneData != dontDestroyScene).ToArray())
                FrameLoop.DestroyNow(g);
            activeSceneData = new SceneData { name = buildScenes[index], buildIndex = index };
            Time.LevelLoaded();
            sceneLoaded?.Invoke(new Scene(activeSceneData), LoadSceneMode.Single);
        }
    }
}
