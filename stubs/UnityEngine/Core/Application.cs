// Stand-in for Unity's UnityEngine.Application. dataPath and persistentDataPath point at the folder that the host or a
// test chooses (FrameLoop.Reset); Quit asks the host to end (FrameLoop.quitRequested).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
    public static class Application {
        public static string dataPath { get; internal set; } = Directory.GetCurrentDirectory();
        /// <summary>
        /// Here persistentDataPath is the same folder as dataPath, unlike Unity, where it is a
        /// separate per-user folder.
        /// </summary>
        public static string persistentDataPath { get { return dataPath; } }
        public static bool isEditor { get { return false; } }
        public static void Quit() { FrameLoop.quitRequested = true; Debug.Log("Application.Quit"); }

        // Nothing is rendered: the screenshot is a black PNG of the screen's size, written beside the data folder.
        public static void CaptureScreenshot(string filename, int superSize = 1) {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(dataPath, filename);
            int w = Screen.width * Math.Max(1, superSize), h = Screen.height * Math.Max(1, superSize);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < h; y++) z.Write(new byte[1 + w * 3], 0, 1 + w * 3);
            using (var f = new BinaryWriter(File.Create(path))) {
                f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
                var ihdr = new MemoryStream();
                ihdr.Write(BigEndian(w)); ihdr.Write(BigEndian(h)); ihdr.Write(new byte[] { 8, 2, 0, 0, 0 });
                Chunk(f, "IHDR", ihdr.ToArray());
                Chunk(f, "IDAT", raw.ToArray());
                Chunk(f, "IEND", new byte[0]);
            }
        }
        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static void Chunk(BinaryWriter f, string type, byte[] data) {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            f.Write(BigEndian(data.Length)); f.Write(head); f.Write(data);
            uint crc = 0xffffffff;
            foreach (byte[] part in new[] { head, data })
                foreach (byte b in part) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1; }
            f.Write(BigEndian((int)~crc));
        }
    }
}
