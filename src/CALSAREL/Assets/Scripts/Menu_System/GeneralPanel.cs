/*
 * Keeps the general options controls and GameSettings.Instance in step. On enable, each slider,
 * toggle and language choice is set from the stored settings, with setting ranges remapped onto
 * slider ranges. The UI callbacks write changes straight back into the settings object, using the
 * reverse of the same range pairs. The settings are written to file when the panel is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralPanel : BasePanel
{
    #region references

    public Slider Volume;
    public Toggle InvertHrzAxis;
    public Toggle InvertVertAxis;
    public Toggle Subtitles;

    public Toggle audioEng;
    public Toggle audioNor;

    public Toggle subEng;
    public Toggle subNor;
    public Toggle subEsp;
    public Toggle subRus;
    public Toggle subIta;
    public Toggle subFre;
    public Toggle subGer;

    public Slider CameraSense;
    public Slider Brightness;

    #endregion

    #region Event Functions
    void OnEnable()
    {
        // Each setting's own range (0 to 1, or 0.1 to 2 for sensitivity) is remapped onto 0 to the
        // slider's maxValue. The matching slider callback below uses the reverse pair, so a value
        // survives a round trip through the UI.
        Volume.value = TUtilities.MapValue(GameSettings.Instance.MasterVolume, 0f, 1f, 0f, Volume.maxValue);
        CameraSense.value = TUtilities.MapValue(GameSettings.Instance.CameraSensitivity, 0.1f, 2f, 0f, CameraSense.maxValue);
        Brightness.value = TUtilities.MapValue(GameSettings.Instance.GameBrightness, 0f, 1f, 0f, Brightness.maxValue);
        // Setting isOn or value here raises the controls' change events, so any callbacks wired to
        // them run during this sync.
        Subtitles.isOn = GameSettings.Instance.DisplaySubtitles;
        InvertHrzAxis.isOn = GameSettings.Instance.InvertCameraX;
        InvertVertAxis.isOn = GameSettings.Instance.InvertCameraY;

        // Only the toggle that matches is switched on and the others are left as they are. A value
        // with no case leaves every toggle unchanged.
        switch (GameSettings.Instance.AudioLanguage)
        {
            case GameSettings.audioType.ENG:
                audioEng.isOn = true;
                break;
            case GameSettings.audioType.NOR:
                audioNor.isOn = true;
                break;
        }

        switch (GameSettings.Instance.SubtitleLanguage)
        {
            case GameSettings.subtitleType.ENG:
                subEng.isOn = true;
                break;
            case GameSettings.subtitleType.NOR:
                subNor.isOn = true;
                break;
            case GameSettings.subtitleType.ESP:
                subEsp.isOn = true;
                break;
            case GameSettings.subtitleType.RUS:
                subRus.isOn = true;
                break;
            case GameSettings.subtitleType.ITA:
                subIta.isOn = true;
                break;
            case GameSettings.subtitleType.FRA:
                subFre.isOn = true;
                break;
            case GameSettings.subtitleType.DEU:
                subGer.isOn = true;
                break;
        }
    }

    #endregion

    #region language handling

    /// <summary>
    /// These take the Toggle.onValueChanged bool so toggles can call them directly. A false, sent
    /// when a toggle switches off, is ignored, so only the toggle that turns on changes the
    /// language. The default of true lets them be called with no argument.
    /// </summary>
    public void SetAudioLanguageENG(bool val = true) { if (val) SetAudioLanguage(GameSettings.audioType.ENG); }
    public void SetAudioLanguageNOR(bool val = true) { if (val) SetAudioLanguage(GameSettings.audioType.NOR); }
    public void SetAudioLanguage(GameSettings.audioType val)
    {
        GameSettings.Instance.AudioLanguage = val;
    }
    
    public void SetSubtitleLanguageENG(bool val = true) { if (val) SetSubtitleLanguage(GameSettings.subtitleType.ENG); }
    public void SetSubtitleLanguageNOR(bool val = true) { if (val) SetSubtitleLanguage(GameSettings.subtitleType.NOR); }
    public void SetSubtitleLanguageESP(bool val = true) { if (val) SetSubtitleLanguage(GameSettings.subtitleType.ESP); }
    public void SetSubtitleLanguageRUS(bool val = true) { if (val) SetSubtitleLanguage(GameSettings.subtitleType.RUS); }
    public void SetSubtitleLanguageITA(bool val = true) { if (val) SetSubtitleLanguage(GameSettings.subtitleType.ITA); }
    /// <summary>
    /// The method names and enum members differ here: FRE stores FRA and GER stores DEU.
    /// </summary>
    public void SetSubtitleLanguageFRE(bool val = true) { if (val) SetSubtitleLanguage(GameSettings.subtitleType.FRA); }
    public void SetSubtitleLanguageGER(bool val = true) { if (val) SetSubtitleLanguage(GameSettings.subtitleType.DEU); }
    
    public void SetSubtitleLanguage(GameSettings.subtitleType val)
    {
        GameSettings.Instance.SubtitleLanguage = val;
    }
    /// <summary>
    /// Settings changed while the panel is open are written to file only here, when the panel is
    /// hidden or destroyed.
    /// </summary>
    public void OnDisable()
    {
        GameSettings.SaveSettingsToFile();
    }
    #endregion

    #region element value callbacks

    /// <summary>
    /// Reverse of the volume mapping in OnEnable: 0 to maxValue back to 0 to 1.
    /// </summary>
    public void VolumeSlider(float f)
    {
        GameSettings.Instance.MasterVolume = TUtilities.MapValue(f, 0f, Volume.maxValue, 0f, 1f);
    }

    public void CameraSensitivitySlider(float f)
    {
        // Slider position is mapped back into the 0.1 to 2 sensitivity range used in OnEnable.
        f = TUtilities.MapValue(f, 0f, CameraSense.maxValue, 0.1f, 2f);
        GameSettings.Instance.CameraSensitivity = f;
    }
    public void BrightnessSlider(float f)
    {
        f = TUtilities.MapValue(f, 0f, Brightness.maxValue, 0f, 1f);
        GameSettings.Instance.GameBrightness = f;
    }
    
    /// <summary>
    /// Does the same as SetAudioLanguage and stores the audio language directly.
    /// </summary>
    public void SetLanguage(GameSettings.audioType lang)
    {
        GameSettings.Instance.AudioLanguage = lang;
    }

    public void ToggleInvertXAxis(bool val) { GameSettings.Instance.InvertCameraX = val; }
    public void ToggleInvertYAxis(bool val) { GameSettings.Instance.InvertCameraY = val; }
    public void ToggleSubtitles(bool val) { GameSettings.Instance.DisplaySubtitles = val; }
    #endregion
}
