/*
 * Shows a candle as lit or unlit by turning its first child (the flame) on or off and swapping its
 * renderer between OnMaterial and OffMaterial; TurnOn and TurnOff only call Light.
 */
using UnityEngine;

public class Candle : MonoBehaviour {

    public Material OnMaterial;
    public Material OffMaterial;

    private GameObject flame;

    private new Renderer renderer;
    private Color originalEmmision;

    void Awake()
    {
        flame = transform.GetChild(0).gameObject;
        renderer = GetComponent<Renderer>();
    }

    public void Light(bool lit = true)
    {
        flame.SetActive(lit);

        renderer.material = lit ? OnMaterial : OffMaterial;
    }

    // Triggered, basically
    void TurnOff()
    {
        Light(false);
    }

    void TurnOn()
    {
        Light(true);
    }
}
