/*
 * Keeps one lazily loaded copy of the player's settings and writes it as JSON to the persistent
 * data folder. Volume and camera setters push their values into the scene at once through
 * ApplyAllSettingsInScene. Language setters raise an event instead, so listeners can switch text
 * or voice. Setters change only memory; the file is written only when SaveSettingsToFile is
 * called.
 */
using System;
using System.IO;
using UnityEngine;

//The player's general settings (volume, camera, brightness, languages), kept in a file in the data folder
[Serializable]
public class GameSettings
{
    /// <summary>
    /// JsonUtility stores enum fields as numbers, so inserting or reordering members here changes
    /// what existing settings files mean.
    /// </summary>
    public enum audioType
    {
        ENG,
        NOR
    }

    //The names are also the folder names under Resources/Text
    public enum subtitleType
    {
        ENG,
        NOR,
        RUS,
        FRA,
        DEU,
        ESP,
        ITA
    }

    /// <summary>
    /// Both events fire on every set, even when the language is set to the one it already was.
    /// </summary>
    public delegate void SpokenChange(audioType language);
    public static event SpokenChange OnSpokenChange;
    public delegate void SubtitleChange(subtitleType language);
    public static event SubtitleChange OnSubtitleChange;

    static string _fileName = "GameSettings.json";
    static GameSettings _instance;

    //Reads the file the first time it is needed
    public static GameSettings Instance
    {
        get
        {
            if (_instance == null)
                LoadSettingsFromFile();
            return _instance;
        }
    }

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, _fileName); }
    }

    [SerializeField] float masterVolume = 1f;
    [SerializeField] float cameraSensitivity = 1f;
    [SerializeField] float gameBrightness = 0.5f;
    [SerializeField] bool invertCameraX;
    [SerializeField] bool invertCameraY;
    [SerializeField] bool displaySubtitles = true;
    [SerializeField] audioType audioLanguage = audioType.ENG;
    [SerializeField] subtitleType subtitleLanguage = subtitleType.ENG;

    public float MasterVolume
    {
        get { return masterVolume; }
        // The value is not clamped, and it multiplies the AudioManager master bus, so values above
        // 1 make the listener louder.
        set { masterVolume = value; ApplyAllSettingsInScene(); }
    }

    public float CameraSensitivity
    {
        get { return cameraSensitivity; }
        set { cameraSensitivity = value; ApplyAllSettingsInScene(); }
    }

    public float GameBrightness
    {
        get { return gameBrightness; }
        set { gameBrightness = value; }
    }

    public bool InvertCameraX
    {
        get { return invertCameraX; }
        set { invertCameraX = value; ApplyAllSettingsInScene(); }
    }

    public bool InvertCameraY
    {
        get { return invertCameraY; }
        set { invertCameraY = value; ApplyAllSettingsInScene(); }
    }

    public bool DisplaySubtitles
    {
        get { return displaySubtitles; }
        set { displaySubtitles = value; }
    }

    public audioType AudioLanguage
    {
        get { return audioLanguage; }
        set
        {
            audioLanguage = value;
            if (OnSpokenChange != null)
                OnSpokenChange(value);
        }
    }

    public subtitleType SubtitleLanguage
    {
        get { return subtitleLanguage; }
        set
        {
            subtitleLanguage = value;
            if (OnSubtitleChange != null)
                OnSubtitleChange(value);
        }
    }

    //Folder of the subtitle language's texts, under Resources/Text
    public string SubtitleString()
    {
        return subtitleLanguage.ToString();
    }

    public static void LoadSettingsFromFile()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                _instance = JsonUtility.FromJson<GameSettings>(File.ReadAllText(FilePath));
            }
            else
            {
                // _instance must be set before saving, because SaveSettingsToFile reads Instance.
                // If it were still null, the getter would call back into this method and never
                // return.
                _instance = new GameSettings();
                SaveSettingsToFile();
            }
        }
        catch
        {
            // An unreadable file is left as it is and read again on the next launch. The defaults
            // reach disk only if something later calls SaveSettingsToFile.
            _instance = new GameSettings();
            Debug.LogError("Could not read settings file: " + FilePath + ". Using default settings.");
        }
    }

    public static void SaveSettingsToFile()
    {
        try
        {
            File.WriteAllText(FilePath, JsonUtility.ToJson(Instance, true));
        }
        catch
        {
            Debug.LogError("Could not write settings file: " + FilePath);
        }
    }

    //Brightness and subtitles have nothing in the scene that reads them, so they are only kept
    public void ApplyAllSettingsInScene()
    {
        // This is the same product AudioManager.Apply uses, so either side may set it: with a
        // setting of 0.8 and a bus at 0.5, the listener plays at 0.4. Reading
        // AudioManager.Instance creates the manager's object if none exists yet.
        AudioListener.volume = masterVolume * AudioManager.Instance.GetVolume(AudioManager.VolumeType.MasterVolume);

        // Only camera controls present in the scene right now get the values. One created later
        // keeps its own values until one of these setters runs again.
        foreach (CameraControl cameraControl in UnityEngine.Object.FindObjectsOfType<CameraControl>())
        {
            cameraControl.inputSensitivity = cameraSensitivity;
            cameraControl.invertXMovement = invertCameraX;
            cameraControl.invertYMovement = invertCameraY;
        }
    }
}
