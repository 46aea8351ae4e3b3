/*
 * Builds a list of resolution buttons, one per entry in GraphicSettings.Instance.AllResolutions,
 * and forwards menu choices to the graphics settings object. Clicking a button stores its index as
 * the resolution choice. The slider and quality, fullscreen and motion blur handlers also write
 * into the settings object. ApplySettings is a separate call that asks the settings object to
 * apply everything.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class GraphicSettingsHandler : MenuHandlerBase
{
    public Text resolutionDynamicField;
    public Transform contentPanel;

    public GameObject resolutionButtonPrefab;

    /// <summary>
    /// Set after the first build, so enabling the menu again does not add a second set of buttons.
    /// </summary>
    bool rowsBuilt;

    void OnEnable()
    {
        if (rowsBuilt)
            return;
        rowsBuilt = true;
        for (int i = 0; i < GraphicSettings.Instance.AllResolutions.Length; i++)
        {
            var button = Instantiate(resolutionButtonPrefab);
            var resBtnInfo = button.GetComponent<ResolutionButtonInfo>();
            // Each button keeps its position in AllResolutions, and that position later becomes
            // ResolutionIndex.
            resBtnInfo.index = i;
            resBtnInfo.resolution = GraphicSettings.Instance.AllResolutions[i];
            resBtnInfo.textField.text = resBtnInfo.resolution.width + " x " + resBtnInfo.resolution.height;
            // The listener captures no index. ResolutionSelect reads it from whichever object the
            // EventSystem has selected when the click arrives.
            resBtnInfo.button.onClick.AddListener(() => { this.ResolutionSelect();  });
            button.name = resBtnInfo.textField.text;
            // Passing false keeps the prefab's local layout values instead of keeping its world
            // position under the new parent.
            button.transform.SetParent(contentPanel,false);
        }

    }
    public void ResolutionSelect()
    {
        var currentSelection = EventSystem.current.currentSelectedGameObject;
        var resbtnInfo = currentSelection.GetComponent<ResolutionButtonInfo>();
        // A selection that is not a resolution button leaves the setting unchanged.
        if (resbtnInfo == null)
            return;
        GraphicSettings.Instance.ResolutionIndex = resbtnInfo.index;

    }

    public void ResolutionSlider(float val)
    {
        int count = GraphicSettings.Instance.AllResolutions.Length;
        // Slider values from 0 to 1 are mapped onto indices 0 to count-1. The int cast truncates,
        // so a fractional result drops to the lower index.
        int i = (int)TUtilities.MapValue(val, 0f, 1f, 0, count - 1);
        GraphicSettings.Instance.ResolutionIndex = i;
        if (resolutionDynamicField != null)
            resolutionDynamicField.text = GraphicSettings.Instance.AllResolutions[i].ToString();
    }

    public void SetGraphicsQualityLow()
    {
        SetGraphicsQuality(GraphicSettings.Qualities.Low);
    }
    public void SetGraphicsQualityMedium()
    {
        SetGraphicsQuality(GraphicSettings.Qualities.Medium);
    }
    public void SetGraphicsQualityHigh()
    {
        SetGraphicsQuality(GraphicSettings.Qualities.High);
    }
    public void SetGraphicsQualityVeryHigh()
    {
        SetGraphicsQuality(GraphicSettings.Qualities.VeryHigh);
    }

    public void SetGraphicsQuality(GraphicSettings.Qualities val)
    {
        GraphicSettings.Instance.GraphicsQuality = val;
    }
    public void ToggleFullScreen(bool val)
    {
        GraphicSettings.Instance.Fullscreen = val;
    }
    public void ToggleMotionBlur(bool val)
    {
        GraphicSettings.Instance.UseMotionBlur = val;
    }

    /// <summary>
    /// Applying is kept separate from the setters above and goes through ApplyAllSettings.
    /// </summary>
    public void ApplySettings()
    {
        GraphicSettings.Instance.ApplyAllSettings();
    }
}
