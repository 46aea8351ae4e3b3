/*
 * On the first Player entry into the trigger, rewinds the four particle systems to time 0 and
 * plays each of them, including children. activated stops later entries from replaying them.
 */
using UnityEngine;

public class RunestoneActivate : MonoBehaviour {

    public ParticleSystem one, two, three, four;
    private bool activated;

	void OnTriggerEnter (Collider col) {
	    if ( !activated && col.tag == "Player")
	    {
	        one.time = 0;
	        one.Play(true);
	        two.time = 0;
	        two.Play(true);
	        three.time = 0;
	        three.Play(true);
	        four.time = 0;
	        four.Play(true);
	        activated = true;
	    }
	}
}
