using System;
using System.IO;
using UnityEngine;

//The player's graphics settings, kept in a file in the data folder and applied to the screen and quality settings
[Serializable]
public class GraphicSettings
{
    //The engine's quality levels, 0 to 3
    public enum Qualities
    {
        Low,
        Medium,
        High,
        VeryHigh
    }

    static string _fileName = "GraphicSettings.json";
    static GraphicSettings _instance;

    //Reads the file the first time it is needed
    public static GraphicSettings Instance
    {
        get
        {
            if (_instance == null)
                LoadGraphicsFile();
            return _instance;
        }
    }

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, _fileName); }
    }

    //Without a file, start from what the engine runs with now
    public int ResolutionIndex = CurrentScreenResolutionIndex();
    public bool Fullscreen = Screen.fullScreen;
    public Qualities GraphicsQuality = (Qualities)QualitySettings.GetQualityLevel();
    public float ShadowDistance = QualitySettings.shadowDistance;
    public int ShadowResolution = (int)QualitySettings.shadowResolution; //0-3, Low to VeryHigh
    public int ShadowCascades = QualitySettings.shadowCascades; //0, 2 or 4
    public float LodMultiplier = QualitySettings.lodBias;
    public int TextureDownscaling = QualitySettings.masterTextureLimit; //0 full, 1 half, 2 quarter
    public bool UseAA = QualitySettings.antiAliasing > 0;
    public bool UseVSync = QualitySettings.vSyncCount > 0;
    //No engine setting for these: they are only kept
    public bool UseSSR = true;
    public bool UseSSAO = true;
    public bool UseFakeGI = true;
    public bool UseMotionBlur = true;

    public Resolution[] AllResolutions
    {
        get { return Screen.resolutions; }
    }

    public Resolution CurrentResolution
    {
        get
        {
            Resolution[] all = AllResolutions;
            if (all.Length == 0)
                return Screen.currentResolution;
            // A saved index past the list, as on a screen with fewer modes, takes the last one:
            // index 12 with 10 resolutions gives 9.
            return all[Mathf.Clamp(ResolutionIndex, 0, all.Length - 1)];
        }
    }

    static int CurrentScreenResolutionIndex()
    {
        // Resolution is compared field by field, so a current size that is not in the list falls
        // back to the last entry. With no resolutions this is -1, which CurrentResolution covers
        // by using the screen's current one.
        int index = Array.IndexOf(Screen.resolutions, Screen.currentResolution);
        return index >= 0 ? index : Screen.resolutions.Length - 1;
    }

    public static void LoadGraphicsFile()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                _instance = JsonUtility.FromJson<GraphicSettings>(File.ReadAllText(FilePath));
            }
            else
            {
                // _instance is set before saving, because SaveGraphicsFile reads Instance and
                // would otherwise load again.
                _instance = new GraphicSettings();
                SaveGraphicsFile();
            }
        }
        catch
        {
            _instance = new GraphicSettings();
            Debug.LogError("Could not read graphics settings file: " + FilePath + ". Using current settings.");
        }
    }

    public static void SaveGraphicsFile()
    {
        try
        {
            File.WriteAllText(FilePath, JsonUtility.ToJson(Instance, true));
        }
        catch
        {
            Debug.LogError("Could not write graphics settings file: " + FilePath);
        }
    }

    public void ApplyAllSettings()
    {
        // Nothing is saved here; SaveGraphicsFile is separate.
        Resolution resolution = CurrentResolution;
        Screen.SetResolution(resolution.width, resolution.height, Fullscreen);

        //The quality level first, since it resets the settings below to the level's own
        QualitySettings.SetQualityLevel((int)GraphicsQuality);
        QualitySettings.shadowDistance = ShadowDistance;
        QualitySettings.shadowResolution = (UnityEngine.ShadowResolution)ShadowResolution;
        QualitySettings.shadowCascades = ShadowCascades;
        QualitySettings.lodBias = LodMultiplier;
        QualitySettings.masterTextureLimit = TextureDownscaling;
        // Only on or off is kept, so a vSyncCount of 2 set elsewhere becomes 1 here.
        QualitySettings.vSyncCount = UseVSync ? 1 : 0;
        // Anti-aliasing is kept as a bool, so 2 or 8 samples set elsewhere become 4 once applied.
        QualitySettings.antiAliasing = UseAA ? 4 : 0;
    }
}
