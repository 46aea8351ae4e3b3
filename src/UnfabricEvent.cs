/*
 * Wraps an AudioSource as a clip pool. Initialize gets or adds the source, stops it, adds its clip
 * to randomClips, deactivates the object and shuffles. GetAudioClip then steps through the
 * shuffled list and reshuffles after each full pass, so each clip plays once per pass.
 * GetPlaySettings copies the fade and variance fields. GetMaxVolume reads source, so Initialize
 * must run first.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class UnfabricEvent : MonoBehaviour, IUnfabricEvent {
	
	[Header("Fading")]
	public float fadeInTime;
	public float fadeOutTime;
	public bool randomizeFileStart;
	
	public AudioSource AudioSource {get {return source;}}
	private AudioSource source;

	[Header("Randomization")]
	public List<AudioClip> randomClips = new List<AudioClip>();
	public Vector2 randomPitchVariance = new Vector2(0.0f,0.0f);
	public Vector2 randomVolumeVariance = new Vector2(0.0f,0.0f);
	/// <summary>
	/// Starts at -1 so the first GetAudioClip call moves to index 0.
	/// </summary>
	private int lastRandomIndex = -1;
	
	public void Initialize() {
		source = GetComponent<AudioSource>();
		if (source == null) { //Create one, if it's missing
			source = gameObject.AddComponent<AudioSource>();
			Debug.LogError("UnfabricEvent " + gameObject.name + " has no AudioSource!");
		}
		
		source.playOnAwake = false;
		source.Stop();
		
		// Nulls are removed before source.clip is added, so a missing main clip never enters the
		// pool.
		randomClips.RemoveAll(x => x == null); //Remove null
		if (!randomClips.Contains(source.clip) && source.clip != null) { //Add main clip
			randomClips.Add(source.clip);
		}
		if (source.rolloffMode == AudioRolloffMode.Custom) {
			source.rolloffMode = AudioRolloffMode.Logarithmic;
		}
		
		gameObject.SetActive(false); //Disable by default
		
		ShuffleRandomClips();
	}
	
	public string EventName() {
		return gameObject.name;
	}
	
	public float GetMaxVolume() {
		return source.volume;
	}
	
	public AudioClip GetAudioClip() {
		if (randomClips.Count == 0) {
			return null;
		} else if (randomClips.Count == 1) {
			return randomClips[0];
		}
		
		lastRandomIndex++; //Go by shuffleIDS
		if (lastRandomIndex >= randomClips.Count) {
			lastRandomIndex = 0;
			ShuffleRandomClips(); //Reshuffle when finished
		}
		
		return randomClips[lastRandomIndex];
	}

	public UnfabricPlaySettings GetPlaySettings() {
		return new UnfabricPlaySettings() {
			fadeInTime = fadeInTime,
			fadeOutTime = fadeOutTime,
			randomPitchVariance = randomPitchVariance,
			randomVolumeVariance = randomVolumeVariance,
			randomizeFileStart = randomizeFileStart
		};
	}

	private void ShuffleRandomClips() {
		if (randomClips.Count < 2) {
			return;
		}
		
		// This is the clip that played last in the finished pass.
		AudioClip lastClip = randomClips[randomClips.Count-1];
		
		int n = randomClips.Count; //Shuffle algoritme
		while (n > 1) {
			n--;
			// The integer Range excludes its max, so n+1 lets k equal n.
			int k = UnityEngine.Random.Range(0,n+1);
			AudioClip value = randomClips[k];
			randomClips[k] = randomClips[n];
			randomClips[n] = value;
		}
		
		// Example: after [A,B,C] plays, the shuffle gives [C,A,B]. The swap makes it [B,A,C], so C
		// does not play twice in a row.
		if (randomClips[0] == lastClip) { //Swap so previously played clip doesn't go up to first again, by chance
			AudioClip value = randomClips[randomClips.Count-1];
			randomClips[randomClips.Count-1] = randomClips[0];
			randomClips[0] = value;
		}
	}
}
