// Stand-in for Unity's Cinematic Effects DepthOfField (UnityStandardAssets.CinematicEffects.DepthOfField): a plain
// stand-in; src only looks the component up, so it holds nothing.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects {
    public class DepthOfField : MonoBehaviour { }
}
