// Stand-in for Unity's Cinematic Effects DepthOfField (UnityStandardAssets.CinematicEffects.DepthOfField): a plain
// stand-in; it holds the focus plane that src sets.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects {
    public class DepthOfField : MonoBehaviour {
        public FocusSettings focus;

        public struct FocusSettings {
            public float focusPlane;
        }
    }
}
