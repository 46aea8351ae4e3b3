/*
 * Plays each particle system in the collection at the index that an animation event passes,
 * together with its children through Play(true). An index at or past the end of the list is
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleTriggerFromAnimation : MonoBehaviour {
    public List<ParticleSystemCollection> triggers = new List<ParticleSystemCollection>();
	
	public void ParticlesAnimationEvent (int index) {
        if (index < triggers.Count)
        {
            foreach (ParticleSystem system in triggers[index].particles)
            {
                system.Play(true);
            }
        }
	}
}

[System.Serializable]
public class ParticleSystemCollection
{
    public List<ParticleSystem> particles = new List<ParticleSystem>();
}
