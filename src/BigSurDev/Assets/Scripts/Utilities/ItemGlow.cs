/*
 * Pulses a renderer's emission in repeating cycles. Each cycle stays dark for a random time in
 * darkTimeRange, ramps up over rampUpTime, holds full glow for glowTime and fades over
 * fadeOutTime. A new random dark time is drawn for the next cycle. The amount blends darkColor
 * toward glowColor and is written to the material and DynamicGI. GlowOff freezes the item at a
 * near-dark value until GlowOn.
 */
using UnityEngine;

public class ItemGlow : MonoBehaviour
{
    public Color glowColor = new Color(0.25f, 0.2f, 0.15f);
    public Color darkColor = Color.black;
    public Vector2 darkTimeRange = new Vector2(3f, 4f);
    public float rampUpTime = 0.4f;
    public float glowTime = 0.1f;
    public float fadeOutTime = 0.4f;
    public Renderer itemRenderer;
    public bool sharesMaterialWithOthers;

    /// <summary>
    /// All start at 0, so until the first reset the phase bounds are measured from time 0 with no
    /// dark phase.
    /// </summary>
    float glowStartTime;
    float thisDarkTime;
    float thisCycle;

    void Start ()
    {

        if (itemRenderer == null)
        {
            itemRenderer = GetComponentInChildren<Renderer>();
        }
        itemRenderer.sharedMaterial.EnableKeyword("_EMISSION");
        SetGlowAmount(0.01f);
    }
    
    void Update ()
    {
        if(doGlow) {
            // Clamping keeps both durations away from zero before they are used as divisors.
            rampUpTime = Mathf.Clamp(rampUpTime, 0.01f, 100f);
            fadeOutTime = Mathf.Clamp(fadeOutTime, 0.01f, 100f);

            // Used during the dark phase and on the frame a new cycle is drawn.
            float amount = 0.001f;

            if (Time.time > glowStartTime + thisDarkTime)
            {
                if (Time.time < glowStartTime + thisDarkTime + rampUpTime)
                {
                    // Example: 0.1 s into a 0.4 s ramp gives 0.25.
                    amount = (Time.time - (glowStartTime + thisDarkTime)) / rampUpTime;
                }
                else if (Time.time < glowStartTime + thisDarkTime + rampUpTime + glowTime)
                {
                    amount = 1.0f;
                }
                else if (Time.time < glowStartTime + thisCycle)
                {
                    // Example: 0.2 s into a 0.4 s fade gives 0.5.
                    amount = 1.0f - (Time.time - (glowStartTime + thisDarkTime + rampUpTime + glowTime)) / fadeOutTime;
                }
                else if (Time.time > glowStartTime + thisCycle)
                {
                    glowStartTime = Time.time;
                    thisDarkTime = UnityEngine.Random.Range(darkTimeRange.x, darkTimeRange.y);
                    // The cycle length uses the durations as they are at the moment of the reset.
                    thisCycle = thisDarkTime + rampUpTime + glowTime + fadeOutTime;
                }
            }

            SetGlowAmount(amount);
        }
    }

    void SetGlowAmount(float f)
    {
        // Color32.Lerp works with 8-bit channels, so the colour is rounded to steps of 1/255.
        Color newColor = Color32.Lerp(darkColor, glowColor, f);
        if (sharesMaterialWithOthers)
        {
            // Renderer.material gives this renderer its own copy of the material. sharedMaterial
            // is the one asset, so writes to it show on every renderer that uses it.
            itemRenderer.material.SetColor("_EmissionColor", newColor);
        }else
        {
            itemRenderer.sharedMaterial.SetColor("_EmissionColor", newColor);
        }
        // Updates this renderer's emission in realtime global illumination so that bounced light
        // matches.
        DynamicGI.SetEmissive(itemRenderer, newColor);
    }

    /// <summary>
    /// While false, Update writes nothing, so the value set by GlowOff stays.
    /// </summary>
    private bool doGlow = true;
    public void GlowOn()
    {
        doGlow = true;
    }

    public void GlowOff()
    {
        doGlow = false;
        SetGlowAmount(0.001f);
    }
}
