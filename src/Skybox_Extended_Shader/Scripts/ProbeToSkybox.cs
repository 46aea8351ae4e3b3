using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class ProbeToSkybox : MonoBehaviour
{
    public Material skyboxMaterial;
    //optional, this material is set up to depend on the skybox cubemap, just like a real skybox.
    public Material[] skyCubeDependers;
    //Do GI run every time the probe updates? Making it true will prevent the lightmapper from cleaning up. If your game has no lightmaps, you can disable this.
    public bool refreshGI;

    ReflectionProbe probe;
    float refreshCooldown;
    float refreshInterval = 2f; //Constant interval for the probe. You can update continously, but it can become pretty expensive

    void OnEnable()
    {
        // Without a ReflectionProbe on this object, the next line throws.
        if (probe == null)
            probe = GetComponent<ReflectionProbe>();
        // Rendering one face at a time spreads each probe render over several frames.
        probe.timeSlicingMode = ReflectionProbeTimeSlicingMode.IndividualFaces;
    }

    void LateUpdate()
    {
        if (probe != null && skyboxMaterial != null)
        {
            // Application.isEditor is also true in play mode inside the editor, so there the probe
            // is rendered every frame.
            if (Application.isEditor)
            {
                //constantly update probe in editor, useful for visually tuning things. 
                refreshCooldown = 0;
            }
            refreshCooldown -= Time.unscaledDeltaTime;
            if(refreshCooldown <= 0)
            {
                probe.RenderProbe();
                if (refreshGI)
                    DynamicGI.UpdateEnvironment(); //Manually update global illumination at runtime if it's set in the protobe, but doesn't do it.
                refreshCooldown = refreshInterval;
            }
            // The textures are assigned again every frame, so the materials always use the probe's
            // current texture.
            skyboxMaterial.SetTexture("_Tex", probe.texture);
            if (skyCubeDependers != null)
                foreach (Material m in skyCubeDependers)
                {
                    if (m != null)
                        m.SetTexture("_SkyCube", probe.texture);
                }
        }
    }
}
