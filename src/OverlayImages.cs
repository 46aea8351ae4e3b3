using UnityEngine;
using System.Collections.Generic;

//Full-screen images drawn over the game, each with its own opacity. allOverlays[0] is the black layer.
//Made on a new object in the scene when nothing in the scene has one.
public class OverlayImages : MonoBehaviour {

	[System.Serializable]
	public class Overlay {
		public Texture2D tex;
		public float opacity = 0.0f;

		private float fadeFrom, fadeTo, fadeDuration, fadeElapsed;
		private bool fading = false;

		//Fades from the current opacity to targetOpacity over the given seconds
		public void Fade(float targetOpacity, float seconds) {
			fadeFrom = opacity;
			fadeTo = targetOpacity;
			fadeDuration = seconds;
			fadeElapsed = 0.0f;
			fading = true;
			if (seconds <= 0.0f) {
				Advance(0.0f);
			}
		}

		internal void Advance(float deltaTime) {
			if (!fading) {
				return;
			}
			fadeElapsed += deltaTime;
			float progress = fadeDuration > 0.0f ? Mathf.Clamp01(fadeElapsed / fadeDuration) : 1.0f;
			opacity = Mathf.Lerp(fadeFrom, fadeTo, progress);
			if (progress >= 1.0f) {
				fading = false;
			}
		}
	}

	private static OverlayImages instance;

	public static OverlayImages Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<OverlayImages>();
			}
			if (instance == null) {
				instance = new GameObject("OverlayImages").AddComponent<OverlayImages>();
			}
			return instance;
		}
	}

	public List<Overlay> allOverlays = new List<Overlay>();

	void Awake() {
		if (instance == null) {
			instance = this;
		}
		if (allOverlays.Count == 0) { //The black layer, with the UI textures in Resources
			Overlay blackOverlay = new Overlay();
			blackOverlay.tex = Resources.Load<Texture2D>("Textures/Black");
			allOverlays.Add(blackOverlay);
		}
	}

	//Real time, so fades also run while the game is paused
	void Update() {
		for (int i = 0; i < allOverlays.Count; i++) {
			allOverlays[i].Advance(Time.unscaledDeltaTime);
		}
	}

	void OnGUI() {
		Color origColor = GUI.color;
		Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
		for (int i = 0; i < allOverlays.Count; i++) {
			Overlay overlay = allOverlays[i];
			if (overlay.opacity > 0.0f && overlay.tex != null) {
				GUI.color = new Color(1, 1, 1, overlay.opacity);
				GUI.DrawTexture(screenRect, overlay.tex);
			}
		}
		GUI.color = origColor;
	}
}
