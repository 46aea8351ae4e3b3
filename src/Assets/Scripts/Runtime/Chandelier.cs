/*
 * Switches a chandelier's main light (its first child) and every Candle gathered under it in Awake
 * on or off together through Light.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Chandelier : MonoBehaviour {

    private List<Candle> candles;
    private GameObject mainLight;

    void Awake()
    {
        // The default overload skips inactive children, so candles that are disabled at Awake are
        // never switched.
        candles = GetComponentsInChildren<Candle>().ToList();

        mainLight = transform.GetChild(0).gameObject;
    }

    public void LightOn()
    {
        Light(true);
    }

    public void LightOff()
    {
        Light(false);
    }
	
    public void Light(bool lit = true)
    {
        mainLight.SetActive(lit);

        foreach(Candle candle in candles)
        {
            candle.Light(lit);
        }
    }
	
}
