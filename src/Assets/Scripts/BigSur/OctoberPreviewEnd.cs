/*
 * Start registers a textured overlay. TriggerEvent disables the listed objects and waits until the
 * dialogue system has nothing playing. It then fades the overlay in. After one more second it
 * waits for any key, then loads the splash screen with the save file's current entry.
 */
using UnityEngine;
using System.Collections;

public class OctoberPreviewEnd : MonoBehaviour {

	public GameObject[] objectsToDisable;
	public Texture2D tbcTexture;
	OverlayImages.Overlay tbcOverlay;

	void Start() {
		tbcOverlay = new OverlayImages.Overlay();
		tbcOverlay.tex = tbcTexture;
		OverlayImages.Instance.allOverlays.Add(tbcOverlay);
	}

	void TriggerEvent() {
		StartCoroutine(PreviewEndRoutine());
	}
	IEnumerator PreviewEndRoutine() {
		foreach(GameObject ob in objectsToDisable)
			ob.SetActive(false);

		// Polled each frame until currentlyPlaying is empty.
		while(DialogueSystem.Instance.currentlyPlaying.Count > 0)
			yield return new WaitForEndOfFrame();

		tbcOverlay.Fade(1f, 1f);

		yield return new WaitForSeconds(1f);
		// Only key presses made after the one-second wait count.
		while(!Input.anyKeyDown) {
			yield return null;
		}

		SceneHandler.LoadSplashscreen(SaveManager.ReadSaveFile().Current);

	}
}
