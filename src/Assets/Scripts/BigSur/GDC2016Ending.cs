/*
 * When the player first enters this trigger, it takes the camera away from its control script and
 * plays a scripted ending. The voiceover starts and the flashlight is switched on. Over 18 seconds
 * the camera flies from where it is to goalTransform. On the way it first turns to face the
 * jacket, then turns to goalTransform's rotation. Meanwhile lookAtTarget slides onto the jacket
 * within one second. Five seconds after the camera arrives, checkpoint 20 is loaded.
 */
using UnityEngine;
using System.Collections;

public class GDC2016Ending : MonoBehaviour {
	public CameraControl cameraObject;
	public Transform goalTransform;
	public AudioSource voiceover;
	public Texture2D endScreen;
	public GameObject lookAtTarget;
	public Transform jacket;

	/// <summary>
	/// Set on the first player entry, so later entries cannot start a second copy of the ending
	/// coroutine.
	/// </summary>
	bool triggered;

	void OnTriggerEnter(Collider col) {
		if(col.transform.tag == "Player" && !triggered) {
			triggered = true;
			StartCoroutine(Ending());
		}
	}

	IEnumerator Ending() {
		float startTime = Time.time;
		Vector3 startPos = cameraObject.transform.position;
		Quaternion startRot = cameraObject.transform.rotation;

		// Without this, the control script would keep writing the camera transform and fight the
		// values set each frame below.
		cameraObject.enabled = false;
		voiceover.Play();
		FindObjectOfType<Flashlight>().TurnOn(true, true);

		Vector3 startLAT = lookAtTarget.transform.position;

		while(true) {
			// The move lasts 18 s. Progress stays linear for the first half and only goes through
			// TUtilities.SmoothStep from 0.5 on.
			float posProgress = Mathf.Clamp01( (Time.time - startTime) / 18f );
			if(posProgress >= 0.5f)
				posProgress = TUtilities.SmoothStep(posProgress);

			float flProgress = Mathf.Clamp01( (Time.time - startTime) / 1f );
			flProgress = TUtilities.SmoothStep(flProgress);

			float rotProgress1 = Mathf.Clamp01( (Time.time - startTime) / 2f );
			rotProgress1 = TUtilities.SmoothStep(rotProgress1);
			// This second turn begins 3 s in and lasts 15 s, so it ends together with the 18 s
			// move. Until its progress rises above 0, the 2 s first turn toward the jacket drives
			// the rotation. Both turns aim from startPos, not from the moving camera.
			float rotProgress2 = Mathf.Clamp01( (Time.time - (startTime + 3f)) / 15f );
			rotProgress2 = TUtilities.SmoothStep(rotProgress2);

			cameraObject.transform.position = Vector3.Lerp(startPos, goalTransform.position, posProgress);
			lookAtTarget.transform.position = Vector3.Lerp(startLAT, jacket.position, flProgress);

			if(rotProgress2 <= 0f)
				cameraObject.transform.rotation = Quaternion.Lerp(startRot, Quaternion.LookRotation(jacket.position - startPos), rotProgress1);
			else
				cameraObject.transform.rotation = Quaternion.Lerp(Quaternion.LookRotation(jacket.position - startPos), goalTransform.rotation, rotProgress2);

			// The loop ends once position progress reaches 1, after which the 5 s hold runs.
			if(posProgress >= 1f)
				break;
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(5f);

		SceneHandler.LoadCheckPoint(20, true);
	}
}
