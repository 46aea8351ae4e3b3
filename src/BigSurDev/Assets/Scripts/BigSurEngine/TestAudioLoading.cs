/*
 * A timing test: Space loads the clip named fileName from Resources and, if manualLoad is set, may
 * start loading its audio data. Update then polls loadState every frame until it is no longer
 * Loading. It logs the unscaled time taken, or a message for a failed or unloaded result.
 */
using UnityEngine;

public class TestAudioLoading : MonoBehaviour {
    public bool manualLoad = true;
    /// <summary>
    /// Format string for the logged seconds; "0.000" prints values such as 1.234.
    /// </summary>
    public string formatting = "0.000";
    public bool loadEveryTime;
    public string fileName = "Dialogue/ENG/stage001_tape_dialogue_001";

    AudioClip clip;
    bool loading;
    float loadStartTime;

	void Update () {
		if(loading) {
            if(clip != null) {
                // While the state is still Loading, it is checked again next frame. Any other
                // state ends the measurement and clears the clip.
                if(clip.loadState != AudioDataLoadState.Loading) {
                    if(clip.loadState == AudioDataLoadState.Loaded) {
                        Debug.Log("Audio load time: "+(Time.unscaledTime-loadStartTime).ToString(formatting));
                    } else if(clip.loadState == AudioDataLoadState.Failed) {
                        Debug.Log("Audio failed to load");
                    } else if(clip.loadState == AudioDataLoadState.Unloaded) {
                        Debug.Log("Audio never loaded?");
                    }

                    loading = false;
                    clip = null;
                } 
            } else {
                Debug.Log("AudioClip was null!");
                loading = false;
                clip = null;
            }
        }
        
        if(Input.GetKeyDown(KeyCode.Space)) {
            loading = true;
            loadStartTime = Time.unscaledTime;
            clip = Resources.Load<AudioClip>(fileName);
            if(manualLoad && clip != null) {
                // LoadAudioData is called when loadEveryTime is set. Otherwise it is only called
                // when the clip is neither loaded nor set to preload.
                if(loadEveryTime || (clip.loadState != AudioDataLoadState.Loaded && !clip.preloadAudioData)) {
                    clip.LoadAudioData();
                }
            }
        }
	}
}
