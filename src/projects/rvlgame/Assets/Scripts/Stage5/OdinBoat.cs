/*
 * Plays a burn effect on the boat when Activate is called. Smoke starts together with the
 * dissolve, fire starts and smoke stops after 0.5 s, and fire stops 2 s later.
 */
using UnityEngine;
using System.Collections;

public class OdinBoat : MonoBehaviour {

    public DissolveEffect Dissolve;
    public GameObject fireHolder;
    public GameObject smokeHolder;
    public Renderer boatRender;

    Material material
    {
        get { return boatRender != null ? boatRender.material : null; }
    }

	void Start () {

    }

    void Activate()
    {
        StartCoroutine(ActivateRoutine());
    }

    System.Collections.IEnumerator ActivateRoutine()
    {
        PlayOnObject(smokeHolder);

        Dissolve.TriggerDissolve(1);

        yield return new WaitForSeconds(0.5f);

        PlayOnObject(fireHolder);
        PlayOnObject(smokeHolder, false);

        yield return new WaitForSeconds(2f);
        PlayOnObject(fireHolder, false);
    }

    void PlayOnObject(GameObject ob, bool play = true)
    {
        // A missing holder yields an empty array, so the call does nothing instead of throwing.
        var particles = ob != null ? ob.GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[0];
        foreach(var part in particles)
        {
            if(play)
                part.Play();
            else
                part.Stop();
        }
    }
	
}
