/*
 * Plays the clips in audioList as dialogue on Dialoguetarget, one after another, while
 * TriggerActor is inside this trigger. The first entry starts a single coroutine, and
 * executionRoutine is never cleared, so it starts at most once. While the actor is outside, the
 * coroutine idles and keeps index. It ends at the list's end or at the first null clip.
 */
using UnityEngine;
using System.Collections;

public class PlayDialogueOnStay : MonoBehaviour
{
	public Transform TriggerActor;
	public Transform Dialoguetarget;
	public float silenceDelay = 0.5f;
	public AudioClip[] audioList;
	private int index;
	private bool inZone;
	private Coroutine executionRoutine;

	IEnumerator Execute()
	{
		while (true) {

			if (inZone == false) {
				yield return new WaitForEndOfFrame();
				continue;
			}

			if (audioList == null) {
				break;
			}

			if (audioList.Length-1 < index) {
				break;
			}

			AudioClip audio = audioList[index];
			
			if (audio == null) {
				break;
			}

			DialogueSystem.PlayDialogue(audio.name, false, false, Dialoguetarget.gameObject );

			// Waits for the clip's own length plus the gap. For example, a 2 s clip with
			// silenceDelay 0.5 waits 2.5 s before the next clip.
			float delay = silenceDelay + audioList[index].length;
			index++;

			yield return new WaitForSeconds(delay);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject != TriggerActor.gameObject) {
			return;
		}

		if (executionRoutine == null) {
			executionRoutine = StartCoroutine ( Execute() );
		}
		inZone = true;

	}

	void OnTriggerExit(Collider col)
	{
		if (col.gameObject != TriggerActor.gameObject) {
			return;
		}
		inZone = false;
	}
}
