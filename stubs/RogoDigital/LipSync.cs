// Stand-in for Rogo Digital's LipSync component (RogoDigital.Lipsync.LipSync). A plain stand-in: it has no
// lip-sync data; a test makes it play for a while with PlayFor.
using UnityEngine;

namespace RogoDigital.Lipsync {
    public class LipSync : MonoBehaviour {
        float remaining;

        public bool isPlaying { get { return remaining > 0f; } }

        // not LipSync: plays for the given seconds (scaled time), as a clip of that length would.
        public void PlayFor(float seconds) { remaining = seconds; }

        void Update() { if (remaining > 0f) remaining -= Time.deltaTime; }
    }
}
