// Stand-in for Unity's UnityEngine.Terrain, TerrainData, SplatPrototype and DetailPrototype: a terrain holds its texture
// weights (alphamaps) and detail (grass) density maps; set them with Unity's own setters and read them back.
// Maps are indexed [y, x] as in Unity, y running along the terrain's z axis.
using System;

namespace UnityEngine {
    /// <summary>
    /// Unity's SplatPrototype also has tile size and offset, a normal map, metallic and smoothness.
    /// This stub keeps only the texture.
    /// </summary>
    public class SplatPrototype {
        public Texture2D texture;
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's DetailPrototype, which carries the prototype mesh or
    /// texture, width and height ranges, healthy and dry colours, and a render mode.
    /// </summary>
    public class DetailPrototype { }

    public class Terrain : Behaviour {
        public TerrainData terrainData;

        // The first enabled terrain on an active object.
        public static Terrain activeTerrain {
            get {
                foreach (Terrain t in FindObjectsOfType<Terrain>()) if (t.enabled) return t;
                return null;
            }
        }
    }

    public class TerrainData : Object {
        Vector3 terrainSize = new Vector3(1000f, 600f, 1000f);
        int alphaRes = 16;
        float[,,] alphamaps = new float[16, 16, 0];
        SplatPrototype[] splats = new SplatPrototype[0];
        int detailRes = 1024;
        int[][,] details = new int[0][,];
        DetailPrototype[] detailProtos = new DetailPrototype[0];

        public TerrainData() { }

        public Vector3 size { get { return terrainSize; } set { terrainSize = value; } }

        // ---- alphamaps: one weight per splat texture at each cell ----
        public SplatPrototype[] splatPrototypes {
            get { return (SplatPrototype[])splats.Clone(); }
            set {
                splats = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone();
                ResizeAlphamaps(alphaRes, splats.Length);
            }
        }
        public int alphamapWidth { get { return alphaRes; } }
        public int alphamapHeight { get { return alphaRes; } }

        public float[,,] GetAlphamaps(int x, int y, int width, int height) {
            CheckRegion(x, y, width, height, alphaRes, alphaRes, "GetAlphamaps");
            int layers = splats.Length;
            var r = new float[height, width, layers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers; l++) r[j, i, l] = alphamaps[y + j, x + i, l];
            return r;
        }
        public void SetAlphamaps(int x, int y, float[,,] map) {
            if (map.GetLength(2) != splats.Length) throw new ArgumentException("SetAlphamaps: the map has " + map.GetLength(2) + " layers, the terrain " + splats.Length);
            CheckRegion(x, y, map.GetLength(1), map.GetLength(0), alphaRes, alphaRes, "SetAlphamaps");
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < splats.Length; l++) alphamaps[y + j, x + i, l] = map[j, i, l];
        }

        // Keeps the weights of the layers that stay; a terrain that had no layers starts fully on the first one.
        void ResizeAlphamaps(int resolution, int layers) {
            var next = new float[resolution, resolution, layers];
            int oldLayers = alphamaps.GetLength(2);
            for (int y = 0; y < resolution; y++)
                for (int x = 0; x < resolution; x++) {
                    if (oldLayers == 0 || resolution != alphaRes) { if (layers > 0) next[y, x, 0] = 1f; continue; }
                    for (int l = 0; l < Math.Min(layers, oldLayers); l++) next[y, x, l] = alphamaps[y, x, l];
                }
            alphaRes = resolution;
            alphamaps = next;
        }

        // ---- detail (grass) layers: one density map per detail prototype ----
        public DetailPrototype[] detailPrototypes {
            get { return (DetailPrototype[])detailProtos.Clone(); }
            set {
                detailProtos = value == null ? new DetailPrototype[0] : (DetailPrototype[])value.Clone();
                var next = new int[detailProtos.Length][,];
                for (int l = 0; l < next.Length; l++) next[l] = l < details.Length ? details[l] : new int[detailRes, detailRes];
                details = next;
            }
        }
        public int detailWidth { get { return detailRes; } }
        public int detailHeight { get { return detailRes; } }
        /// <summary>
        /// resolutionPerPatch is ignored in this stub. In Unity it sets the size in cells of each
        /// separately rendered detail patch.
        /// </summary>
        public void SetDetailResolution(int detailResolution, int resolutionPerPatch) {
            detailRes = Mathf.Clamp(detailResolution, 0, 4048);
            for (int l = 0; l < details.Length; l++) details[l] = new int[detailRes, detailRes];
        }
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer) {
            var r = new int[height, width];
            if (layer < 0 || layer >= details.Length) { Debug.LogError("GetDetailLayer: the terrain has no detail layer " + layer + " (it has " + details.Length + ")"); return r; }
            CheckRegion(xBase, yBase, width, height, detailRes, detailRes, "GetDetailLayer");
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = details[layer][yBase + y, xBase + x];
            return r;
        }
        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] values) {
            if (layer < 0 || layer >= details.Length) { Debug.LogError("SetDetailLayer: the terrain has no detail layer " + layer + " (it has " + details.Length + ")"); return; }
            CheckRegion(xBase, yBase, values.GetLength(1), values.GetLength(0), detailRes, detailRes, "SetDetailLayer");
            for (int y = 0; y < values.GetLength(0); y++)
                for (int x = 0; x < values.GetLength(1); x++) details[layer][yBase + y, xBase + x] = values[y, x];
        }

        static void CheckRegion(int x, int y, int width, int height, int resX, int resY, string call) {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > resX || y + height > resY)
                throw new ArgumentException(call + ": the region (" + x + ", " + y + ", " + width + " x " + height + ") is outside the map (" + resX + " x " + resY + ")");
        }
    }
}
