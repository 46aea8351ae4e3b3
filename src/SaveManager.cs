/*
 * Keeps a single save in memory and persists it as JSON under Unity's persistent data path.
 * ReadSaveFile loads it on first use and caches it, creating and writing a fresh one if none
 * exists. WriteSaveFile serialises a given save and caches it. SaveFile holds progress counters
 * and three bit sets: unlocked items, found doors and opened doors. Each unlock method sets one
 * bit and then writes the cached save to disk.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveManager {
    //存档实例
    static SaveFile _saveFileInMemory;

    [Serializable]
    public class SaveFile
    {
        public int Progression;
        public int Current;

        [SerializeField]
        int[] unlocks = new int[10];

        [SerializeField]
        int[] doorOpenedunlocks = new int[10];

        [SerializeField]
        int[] doorfoundunlocks = new int[10];

        public int Deaths;

        public SaveFile(int[] unlocksBytes)
        {
            // The passed array is kept, not copied, so changes through either reference are
            // shared.
            unlocks = unlocksBytes;
        }
    
        public SaveFile()
        {

        }

        public bool UnlockItem(int id) {
            int index = id / 8;

            if (index > unlocks.Length - 1) {
                // Grows the array just enough to reach the index; new elements are zero. Example:
                // id 83 gives index 10, so a ten-element array grows to eleven.
                Array.Resize(ref unlocks, index + 1);

                for (int i = index; i < unlocks.Length; ++i) {
                    unlocks[i] = 0;
                }
            }

            int bit = id & 7;
            // Example: id 19 gives index 2 and bit 3, adding 8 to unlocks[2].
            unlocks[index] = unlocks[index] | (1 << (bit % 32));

            // Persists the save held by SaveManager, as returned by ReadSaveFile.
            SaveManager.WriteSaveFile(SaveManager.ReadSaveFile());

            return true;
        }

        public bool IsItemUnlocked(int id) {
            int index = id / 8;

            // An id past the array's end has never been set, so it reads as locked.
            if (index > unlocks.Length - 1) {
                return false;
            }

            int bit = id & 7;
            return (unlocks[index] & (1 << bit)) != 0;
        }

        //门系统存档
        public bool UnlockDoorFound(int id) {
            // Same bit layout, growth and write-through as UnlockItem, applied to the found-doors
            // array.
            int index = id / 8;

            if (index > doorfoundunlocks.Length - 1) {
                Array.Resize(ref doorfoundunlocks, index + 1);

                for (int i = index; i < doorfoundunlocks.Length; ++i) {
                    doorfoundunlocks[i] = 0;
                }
            }

            int bit = id & 7;
            doorfoundunlocks[index] = doorfoundunlocks[index] | (1 << (bit % 32));

            SaveManager.WriteSaveFile(SaveManager.ReadSaveFile());

            return true;
        }

        public bool IsDoorFound(int id) {
            int index = id / 8;

            if (index > doorfoundunlocks.Length - 1) {
                return false;
            }

            int bit = id & 7;
            return (doorfoundunlocks[index] & (1 << bit)) != 0;
        }

        /// <summary>
        /// Same bit layout, growth and write-through as UnlockItem, applied to the opened-doors
        /// array.
        /// </summary>
        public bool UnlockDoorOpened(int id) {
            int index = id / 8;

            if (index > doorOpenedunlocks.Length - 1) {
                Array.Resize(ref doorOpenedunlocks, index + 1);

                for (int i = index; i < doorOpenedunlocks.Length; ++i) {
                    doorOpenedunlocks[i] = 0;
                }
            }

            int bit = id & 7;
            doorOpenedunlocks[index] = doorOpenedunlocks[index] | (1 << (bit % 32));

            SaveManager.WriteSaveFile(SaveManager.ReadSaveFile());

            return true;
        }

        public bool IsDoorOpened(int id) {
            int index = id / 8;

            if (index > doorOpenedunlocks.Length - 1) {
                return false;
            }

            int bit = id & 7;
            return (doorOpenedunlocks[index] & (1 << bit)) != 0;
        }
    }

    static string _datapath = "Savefile.json";

    static string DataPath {
        get {
            return System.IO.Path.Combine(Application.persistentDataPath, _datapath);
        }
    }

    //读取存档
    public static SaveFile ReadSaveFile() {
        if (_saveFileInMemory != null) {
            return _saveFileInMemory;
        }

        try {
            if (System.IO.File.Exists(DataPath)) {
                string json;

                using (StreamReader sr = System.IO.File.OpenText(DataPath)) {
                    json = sr.ReadToEnd();
                }

                _saveFileInMemory = JsonUtility.FromJson<SaveFile>(json);
            }

            else {
                _saveFileInMemory = new SaveFile();
                // On a first run the file is created at once, which also sets the cache.
                WriteSaveFile(_saveFileInMemory);
            }

			Debug.Log("读取存档： " + DataPath);
        }

        catch {
            // Any read or parse error falls back to an empty save in memory without writing it.
            _saveFileInMemory = new SaveFile();
            Debug.LogError("存档读取错误。将重新开始游戏。");
        }

        return _saveFileInMemory;
    }

    //写入存档
    public static void WriteSaveFile(SaveFile file = null) {
        // Null means the current save, loaded from disk if it is not cached yet.
        if (file == null) {
            file = ReadSaveFile();
        }

        try {
            string json = JsonUtility.ToJson(file);

            // CreateText replaces any existing file with the new JSON.
            using (StreamWriter writer = System.IO.File.CreateText(DataPath)) {
                writer.Write(json);
            }

            Debug.Log("Wrote savefile to: " + DataPath);
        }

        catch {
            Debug.LogError("保存中出现错误。游戏进度未保存。");
        }

        // Cached even if writing failed, so the in-memory state keeps the new values.
        _saveFileInMemory = file;
    }
}
