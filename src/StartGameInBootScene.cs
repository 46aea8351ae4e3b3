using UnityEngine;
using System.Collections;

/// <summary>
/// This class sets the correct state to start game when in boot scene
/// </summary>
public class StartGameInBootScene : MonoBehaviour {
	[Tooltip("This script should only be used in the boot scene!")]
	public bool thisIsBootScene = false;
	
	void Start () {	
		StartCoroutine(StartGame());
	}
	
	/// <summary>
	/// This waits 0.5 s, reads the settings files, waits 0.1 s, and only then leaves the boot
	/// scene.
	/// </summary>
	IEnumerator StartGame() {
		//Toggle Mouse settings
		Cursor.lockState = CursorLockMode.Locked; //In case it wasn't enabled on script recompile
		Cursor.visible = false;

		//Load settings before starting anything
		yield return new WaitForSeconds(0.5f); //Allow for initial screen delays/weirdness
		GameSettings.LoadSettingsFromFile(); //Read settings file into memory
		GraphicSettings.LoadGraphicsFile();
		yield return new WaitForSeconds(0.1f); //Allow for initial screen delays/weirdness

		// When this is false, only the cursor and settings steps run.
		if (thisIsBootScene) { //Prevent accidental use
			Menu.MenuType = Menu.MenuTypes.Main;
			SaveManager.SaveFile file = SaveManager.ReadSaveFile(); //Detects any null files, and writes correctly if any are missing
			AchievementsAndStats.UpdateAllProgress(); //Put proper achievements and events into the system
			//Send us to the splashscreen for saveFile.Current
			SceneHandler.LoadSplashscreen(file.Current);
		}
	}
	
	/// <summary>
	/// This picks the last resolution equal to the current one. If none matches, index 0 is used.
	/// </summary>
	private void UpdateSettingsFromResolutionDialogue() {
		int i = 0;
		for (int j = 0; j < Screen.resolutions.Length; j++) {
			if (Screen.currentResolution.Equals(Screen.resolutions[j])) {
				i = j;
			}
		}
		GraphicSettings.Instance.ResolutionIndex = i;
		GraphicSettings.Instance.Fullscreen = Screen.fullScreen;
		GraphicSettings.Instance.GraphicsQuality = (GraphicSettings.Qualities)QualitySettings.GetQualityLevel(); //Assume this one doesn't change
		//Apply new values
		GraphicSettings.Instance.ApplyAllSettings();
		GraphicSettings.SaveGraphicsFile();
	}
}
