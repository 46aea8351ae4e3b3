/*
 * Plays a splash intro only when SceneHandler.CurrentProgress is a multiple of 10; otherwise the
 * logo is hidden and nothing else runs. The first Update stores the camera's pose as the goal,
 * disables camera control, moves the camera to startPosition and fades the music in. Menu select
 * starts the intro. The logo fades over 1.5 s, with voice and tape starting partway through. The
 * camera moves to the goal from 6 s to 17 s and the music fades from 11 s to 17 s. Camera control
 * is then restored and the object destroyed 13.5 s later.
 */
using System.Collections;
using UnityEngine;

public class SplashScreenGDC2016 : MonoBehaviour {

	public GameObject startPosition;
	public GameObject cameraObject;
	public Renderer logoRenderer;
	public AudioSource musicSource;
	public AudioSource voiceSource;
	public AudioSource tapeSource;

	Vector3 goalPos;
	Quaternion goalRot;
	CameraControl cameraScript;
	bool setUp, ready;

	void Start() {
		// Example: progress 20 runs the intro; 23 hides the logo and leaves ready false.
		if(SceneHandler.CurrentProgress % 10 == 0) {
			cameraScript = cameraObject.GetComponent<CameraControl>();
			ready = true;
		} else {
			logoRenderer.gameObject.SetActive(false);
		}
	}

	void Update() {
		// Runs once; the goal is wherever the camera is on the first Update after Start.
		if (ready && !setUp) {
			goalPos = cameraObject.transform.position;
			goalRot = cameraObject.transform.rotation;
			cameraScript.enabled = false;
			cameraObject.transform.position = startPosition.transform.position;
			cameraObject.transform.rotation = startPosition.transform.rotation;
			musicSource.Play();
			musicSource.volume = 0;
			StartCoroutine(FadeInMusic());
			setUp = true;
		}

		// IntroCoroutine clears ready right away, so pressing again does not start a second intro.
		if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_SELECT) && ready) {
			StartCoroutine(IntroCoroutine());
		}
	}

	IEnumerator FadeInMusic() {
		// Starts one second from now. Volume follows the square of progress up to 0.3; halfway it
		// is 0.075.
		float startTime = Time.time + 1f;
		while(true) {
			float progress = Mathf.Clamp01( (Time.time - startTime) );
			musicSource.volume = progress*progress*0.3f;
			if(progress >= 1f)
				break;
			else
				yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator IntroCoroutine() {
		ready = false;
		float startTime = Time.time;
		float moveStartTime = startTime + 6f;
		// The music fade ends at 17 s, the same moment the 11 s camera move that starts at 6 s
		// ends.
		float musicFadeStartTime = Time.time + 11f;

		Color startColor = logoRenderer.material.GetColor("_Color");
		bool voStarted = false;
		while(true) {
			float logoProgress = Mathf.Clamp01( (Time.time - startTime) / (1.5f) );
			float musicProgress = Mathf.Clamp01( (Time.time - musicFadeStartTime) / (6f) );
			float moveProgress = Mathf.Clamp01( (Time.time - moveStartTime) / (11f) );
			float moveSmoothProgress = TUtilities.SmoothStep(moveProgress);

			logoRenderer.material.SetColor("_Color", new Color(startColor.r, startColor.g, startColor.b, Mathf.Lerp(startColor.a, 0f, logoProgress)));

			// Mirrors the fade-in: quadratic, from 0.3 down to 0.
			musicSource.volume = (1f-musicProgress)*(1f-musicProgress)*0.3f;

			cameraScript.SetOrbitPoint(1f);
			cameraObject.transform.position = Vector3.Lerp(startPosition.transform.position, goalPos, moveSmoothProgress);
			cameraObject.transform.rotation = Quaternion.Slerp(startPosition.transform.rotation, goalRot, moveSmoothProgress);
			// 75% of the 1.5 s logo fade is about 1.1 s after the press.
			if(logoProgress >= 0.75f && !voStarted) {
				voiceSource.Play();
				tapeSource.Play();
				voStarted = true;
			}
			// The loop ends when the smoothed move reaches 1, and only then is camera control
			// handed back.
			if(moveSmoothProgress >= 1f) {
				break;
			} else {
				yield return new WaitForEndOfFrame();
			}
		}

		cameraScript.enabled = true;
		logoRenderer.gameObject.SetActive(false);
		yield return new WaitForSeconds(13.5f);

		Destroy(gameObject);
	}
}
