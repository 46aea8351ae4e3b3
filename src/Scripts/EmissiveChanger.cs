/*
 * Pulses a renderer's emission. The red channel of the starting emission colour is read as a base,
 * and each frame a ping-pong offset is added. The result is written as white emission to the
 * material and to DynamicGI.
 */
using UnityEngine;

public class EmissiveChanger : MonoBehaviour {
    public Renderer Renderer;
    public float flickerMax = 1;
    public float Speed = 1;
    private float originalIntensity = 1;

    void Start() {
        if (Renderer == null)
            Renderer = GetComponentInChildren<Renderer>();

        originalIntensity = Renderer.material.GetColor("_EmissionColor").r;
    }

    void Update() {
        // PingPong runs between 0 and flickerMax. For example, with a base of 1, flickerMax 1 and
        // Speed 1, intensity is 2 at t = 1 and back to 1 at t = 2.
        float intensity = originalIntensity + Mathf.PingPong(Time.time * Speed, flickerMax);

        Renderer.material.SetColor("_EmissionColor", Color.white * intensity);
        DynamicGI.SetEmissive(Renderer, Color.white * intensity);
    }
}
