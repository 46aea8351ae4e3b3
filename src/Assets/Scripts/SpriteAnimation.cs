/*
 * Steps an Image through sprites, spending AnimationSpeed seconds on the whole list, so each
 * sprite shows for AnimationSpeed divided by the count. With Loop set, the routine restarts
 * itself.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using CinemaDirector;

public class SpriteAnimation : MonoBehaviour {

	public Image source;
	public Sprite[] sprites;
	public float AnimationSpeed;
	public bool PlayOnAwake;
	public bool Loop;
	Coroutine routine;

	void Awake()
	{
		if (PlayOnAwake) {
			Play ();
		}
	}

	public void Play()
	{
		Stop ();
		routine = StartCoroutine (PlayRoutine ());
	}

	public void Stop()
	{
		if (routine != null) {
			StopCoroutine (routine);
		}
	}

	IEnumerator PlayRoutine()
	{

		for (int i = 0; i < sprites.Length; i++) {
			source.sprite = sprites[i];
			yield return new WaitForSeconds(AnimationSpeed / sprites.Length);
		}

		// The length check stops an empty list from restarting forever without yielding.
		if (Loop && sprites.Length > 0) {
			routine = StartCoroutine(PlayRoutine());
		}
	}

}
