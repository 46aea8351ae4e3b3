// Stand-in for the FogVolume asset's FogVolume component (global namespace): a plain stand-in holding the fog colour
// and visibility the scripts set; nothing is drawn.
using UnityEngine;

public class FogVolume : MonoBehaviour {
    public Color FogColor;
    public float Visibility;
}
