/*
 * Keeps the graphics options controls and GraphicSettings.Instance in step. On enable, every
 * slider, toggle and label is set from the current settings. The callbacks write each change back
 * into the settings object. When the panel is disabled, the settings are applied and then saved to
 * file. Integer choices (shadow resolution, cascades, texture downscaling) are stored as plain
 * codes, and matching toggles and setter pairs share those codes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsPanel : BasePanel {

    #region references
    public Text resolutionDynamicField;
    public Text shadowDistanceDynamicField;
    public Slider Resolution;
    public Slider ShadowDistance;
    public Slider LODMultiplier;
    public Toggle ShadowResLow;
    public Toggle ShadowResMedium;
    public Toggle ShadowResHigh;
    public Toggle ShadowResVeryHigh;

    public Toggle ShadowCascade0;
    public Toggle ShadowCascade2;
    public Toggle ShadowCascade4;

    public Toggle TextureSamplingFull;
    public Toggle TextureSamplingHalf;
    public Toggle TextureSamplingQuart;

    public Toggle Windowed;
    public Toggle SSR;
    public Toggle SSAO;
    public Toggle FAKGI;
    public Toggle AA;
    public Toggle VSync;

    #endregion

    /// <summary>
    /// The resolution label comes from TextLanguageSupport, while the shadow distance and LOD
    /// prefixes are fixed strings.
    /// </summary>
    private string resolutionPrefix { get { return TextLanguageSupport.GetDescription(TextLanguageSupport.TextLabel.Resolution) + " : "; } }
    private string shadowDistancePrefix { get { return "shadow distance : "; } }
    private string LODprefix { get { return "LOD multiplier : "; } }


    #region Event Functions
    void OnEnable()
    {
        // Shadow distance and LOD multiplier are copied raw; their callbacks store the raw slider
        // value too, so no remapping is involved.
        ShadowDistance.value = GraphicSettings.Instance.ShadowDistance;
        LODMultiplier.value = GraphicSettings.Instance.LodMultiplier;

        // The slider's maximum is made the last resolution index, so the remap on the next line
        // maps 0..count-1 onto the same range. With 6 resolutions maxValue is 5, and
        // ResolutionIndex 3 sets the slider to 3.
        Resolution.maxValue = GraphicSettings.Instance.AllResolutions.Length - 1;
        Resolution.value = TUtilities.MapValue(GraphicSettings.Instance.ResolutionIndex, 0f, GraphicSettings.Instance.AllResolutions.Length - 1, 0f, Resolution.maxValue);

        // The toggle shows windowed mode, so it is the inverse of Fullscreen; ToggleFullScreen
        // inverts it back.
        Windowed.isOn = !GraphicSettings.Instance.Fullscreen;

        SSR.isOn = GraphicSettings.Instance.UseSSR;
        SSAO.isOn = GraphicSettings.Instance.UseSSAO;
        FAKGI.isOn = GraphicSettings.Instance.UseFakeGI;
        AA.isOn = GraphicSettings.Instance.UseAA;
        VSync.isOn = GraphicSettings.Instance.UseVSync;

        // Codes 0 to 3 pick Low to VeryHigh; any other code switches on none of these toggles.
        switch (GraphicSettings.Instance.ShadowResolution)
        {
            case 0:
                ShadowResLow.isOn = true;
                break;
            case 1:
                ShadowResMedium.isOn = true;
                break;
            case 2:
                ShadowResHigh.isOn = true;
                break;
            case 3:
                ShadowResVeryHigh.isOn = true;
                break;
        }

        // Only cascade counts 0, 2 and 4 have toggles; other counts leave all three as they are.
        switch (GraphicSettings.Instance.ShadowCascades)
        {
            case 0:
                ShadowCascade0.isOn = true;
                break;
            case 2:
                ShadowCascade2.isOn = true;
                break;
            case 4:
                ShadowCascade4.isOn = true;
                break;
        }

        // Codes 0, 1 and 2 match the full, half and quarter toggles, the same codes
        // SetTextureSampling* pass to SetDownScale.
        switch (GraphicSettings.Instance.TextureDownscaling)
        {
            case 0:
                TextureSamplingFull.isOn = true;
                break;
            case 1:
                TextureSamplingHalf.isOn = true;
                break;
            case 2:
                TextureSamplingQuart.isOn = true;
                break;
        }

        // The label shows CurrentResolution, which may differ from AllResolutions[ResolutionIndex]
        // until the settings are applied.
        resolutionDynamicField.text = resolutionPrefix + GraphicSettings.Instance.CurrentResolution.ToString();
        shadowDistanceDynamicField.text = shadowDistancePrefix + GraphicSettings.Instance.ShadowDistance;
    }
    void OnDisable()
    {
        // Applying before saving means the file holds the same values that were just applied.
        GraphicSettings.Instance.ApplyAllSettings();
        GraphicSettings.SaveGraphicsFile();
    }

    #endregion

    #region element value callbacks

    public void ResolutionSlider(float val)
    {
        int count = GraphicSettings.Instance.AllResolutions.Length;
        // The slider value is remapped from 0..maxValue to 0..count-1 and clamped, so an
        // out-of-range slider value still gives a valid array index. With 6 resolutions, a value
        // of 5 gives index 5.
        int i = (int)TUtilities.MapValue(val, 0f, Resolution.maxValue, 0, count-1);
        i = Mathf.Clamp(i, 0, count-1);
        GraphicSettings.Instance.ResolutionIndex = i;
        if (resolutionDynamicField != null)
            resolutionDynamicField.text = resolutionPrefix + GraphicSettings.Instance.AllResolutions[i].ToString();
    }
    
    public void LODMultiplierSlider(float f)
    {
        GraphicSettings.Instance.LodMultiplier = f;
    }

    public void ShadowDistanceSlider(float f)
    {
        // The label shows the raw slider value with no rounding.
        shadowDistanceDynamicField.text = shadowDistancePrefix + f;
        GraphicSettings.Instance.ShadowDistance = f;
    }

    #endregion

    #region value callbacks

    /// <summary>
    /// As in GeneralPanel, false from a toggle switching off is ignored, and the default true lets
    /// a button call these with no argument.
    /// </summary>
    public void SetShadowCascade0(bool val = true) { if (val) SetShadowCascade(0); }
    public void SetShadowCascade2(bool val = true) { if (val) SetShadowCascade(2); }
    public void SetShadowCascade4(bool val = true) { if (val) SetShadowCascade(4); }
    public void SetShadowResolutionLow(bool val = true) { if (val) SetShadowResolution(0); }
    public void SetShadowResolutionMid(bool val = true) { if (val) SetShadowResolution(1); }
    public void SetShadowResolutionHigh(bool val = true) { if (val) SetShadowResolution(2); }
    public void SetShadowResolutionVeryHigh(bool val = true) { if (val) SetShadowResolution(3); }

    public void SetTextureSamplingQuart(bool val = true) { if (val) SetDownScale(2); }
    public void SetTextureSamplingHalf(bool val = true) { if (val) SetDownScale(1); }
    public void SetTextureSamplingFull(bool val = true) { if (val) SetDownScale(0); }

    /// <summary>
    /// Bound to the Windowed toggle, so the value is inverted before it is stored as Fullscreen.
    /// </summary>
    public void ToggleFullScreen(bool val) { GraphicSettings.Instance.Fullscreen = !val; }
    public void ToggleSSR(bool val) { GraphicSettings.Instance.UseSSR = val; }
    public void ToggleAA(bool val) { GraphicSettings.Instance.UseAA = val; }
    public void ToggleSSAO(bool val) { GraphicSettings.Instance.UseSSAO = val; }
    /// <summary>
    /// Bound to the FAKGI toggle and stores UseFakeGI.
    /// </summary>
    public void ToggleFlashlightGI(bool val) { GraphicSettings.Instance.UseFakeGI = val; }
    public void ToggleVsync(bool val) { GraphicSettings.Instance.UseVSync = val; }

    public void SetShadowCascade(int val) { GraphicSettings.Instance.ShadowCascades = val; }
    public void SetShadowResolution(int val) { GraphicSettings.Instance.ShadowResolution = val; }
    public void SetDownScale(int val) { GraphicSettings.Instance.TextureDownscaling = val; }
    public void ApplySettings() { GraphicSettings.Instance.ApplyAllSettings(); }

    #endregion
}
