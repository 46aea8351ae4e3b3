/*
 * Plays the named sound event from an animation event at soundLocation, which defaults to this
 * object. Setting mute suppresses playback.
 */
using UnityEngine;

public class UnfabricTriggerFromAnimation : MonoBehaviour {

    public GameObject soundLocation;
    public bool mute;
	
	public void UnfabricAnimationEvent (string eventName) {
        if(!mute)
        {
            if(soundLocation == null)
            {
                soundLocation = gameObject;
            }
            UnfabricManager.PlayEvent(eventName, soundLocation);
        }
	}
}
