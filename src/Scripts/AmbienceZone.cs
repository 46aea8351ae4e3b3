/*
 * Forwards a Player-tagged collider's entry and exit to AmbientSoundsManager. Entry sets this
 * zone's mix as active, and exit removes it unless the mix IsGlobal, in which case it stays after
 * the player leaves. Start moves the object onto the event layer and repairs a non-positive
 * transition distance.
 */
using UnityEngine;

public class AmbienceZone : MonoBehaviour {
    public AmbienceMix ambientSoundsMix = new AmbienceMix();

	public void Start() 
	{
        gameObject.layer = LayersAndTags.EventLayer_Layer;

        // A zero or negative distance is logged as an error and replaced with 0.01 m.
        if( ambientSoundsMix.metersToTransition <= 0.0f )
        {
            Debug.LogError("" + gameObject.name + " ambience mix has invalid transition distance, value must be a positive number.");
            // Let's set it to some value so that at least the game does not crash.
            ambientSoundsMix.metersToTransition = 0.01f;
        }    
	}

    public void OnTriggerEnter (Collider col) {
        if (col.tag == "Player")
            ActivateZoneMod(false);
    }

    public void OnTriggerExit(Collider col) {
        if (col.tag == "Player" && !ambientSoundsMix.IsGlobal)
            DeactivateZoneMod(false);
    }

    public void ActivateZoneMod(bool instantBlend)
    {
        AmbientSoundsManager.Instance.SetActiveAmbienceMix(ambientSoundsMix, instantBlend);
    }

    public void DeactivateZoneMod(bool instantBlend)
    {
        AmbientSoundsManager.Instance.RemoveAmbienceMix(ambientSoundsMix, instantBlend);
    }

    /// <summary>
    /// A parameterless entry point that blends the mix in with no transition.
    /// </summary>
    public void InstantActivate() {
        ActivateZoneMod(true);
    }
}
