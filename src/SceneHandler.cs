using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// This class loads proper scenes depending on checkpoints, and makes sure save files are written and read correctly!
/// </summary>
public class SceneHandler : MonoBehaviour {
	/// <summary>
	/// The loading scene reads LoadingScreen.SceneBuildIndex to know which scene to open after it.
	/// </summary>
	private const int _loadSceneIndex = 1; //!!! Remember to update this if you add / remove scenes from build settings !!! LoadingScene

    private const int _gameIndexOffset = 2;
    private const int _splashIndexOffset = 12;

	public static SceneHandler Instance; //Available 0-indexed in systems that aren't called on scene load
	public static int CurrentProgress;

	public Player player;
	public CameraControl playerCamera;

	private bool startFinished = false;
	public bool gameOverTriggered = false;
	public bool debugModeActive = false; //Used to prevent audio conflicts in some cases
	private bool allowDebugMode = true; //Setting this to false would make the debug check not run
	private int debugModeActivation = 0; //0-8

	public List<Checkpoint> checkpoints = new List<Checkpoint>(); //Assume they are sorted by ID
	public List<EventPlay> preSpawnEvents = new List<EventPlay>();

	private List<LookAtTarget> lookAtDisabled = new List<LookAtTarget>();
	private List<VirtualGamepad> gamepadsDisabled = new List<VirtualGamepad>();

	//Get checkpointID in scene "X" (is = from 0)
	public static int CheckpointIndex(int id) { return id % 10;} //CheckPoint in that scene

	/// <summary>
	/// Checkpoint IDs use the tens digit for the scene and the units digit for the checkpoint in
	/// it. For example, ID 23 gives build index 2 + 2 = 4. The result is clamped to the build list,
	/// so an ID past the last scene loads the last scene.
	/// </summary>
	public static int SceneIndex(int id) { return Mathf.Clamp(id / 10 + _gameIndexOffset, 0, SceneManager.sceneCountInBuildSettings - 1);} //Scene to load
    
    /// <summary>
    /// Same tens digit as SceneIndex but offset by 12. For example, ID 23 gives build index 14.
    /// </summary>
    public static int SplashSceneIndex(int id) { return Mathf.Clamp(id / 10 + _splashIndexOffset, 0, SceneManager.sceneCountInBuildSettings - 1); } //Scene to load

    //Store the current progress in file
    public static void SaveCheckpoint(int id) {
		Debug.Log("保存 CP: " + id);
		SaveManager.SaveFile saveFile = SaveManager.ReadSaveFile();
		saveFile.Current = id;
		// Progression only ever grows. Current can go backwards, for example after a debug jump.
		saveFile.Progression = (id > saveFile.Progression) ? id : saveFile.Progression;
		SaveManager.WriteSaveFile(saveFile);
        CurrentProgress = id;
    }

    public static void LoadSplashscreen(int checkpointID) {
        CurrentProgress = checkpointID;
        LoadingScreen.SceneBuildIndex = SplashSceneIndex(checkpointID);
        // This one loads synchronously, unlike LoadScene.
        SceneManager.LoadScene(_loadSceneIndex);
    }

    //This is used everytime a player dies! OR when you go to next level. 
    public static void LoadCheckPoint(int id, bool loadingScene = true) { //Since id is set BEFORE the function is called, we will always get the checkpoint we want
		Debug.Log("读取检查点" + id);
		// LoadScene reads CurrentProgress, so it has to be set before the call.
		CurrentProgress = id;

		LoadScene(loadingScene);
	}

	
	private static void LoadScene(bool loadingScene = true) {
		int idx = SceneIndex(CurrentProgress);
		if (loadingScene) {
			LoadingScreen.SceneBuildIndex = idx; //Remember to add all new scenes!
			SceneManager.LoadSceneAsync(_loadSceneIndex); //Async load "LoadingScreen"
		} else {
			SceneManager.LoadSceneAsync(idx); //Async because no static
		}
	}

	private static void ResetScene() {
		//This loads the same level
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	//Pauses some game functionality
	public bool CutSceneActive {
		get {return cutSceneActive;}
		set {
			// Begin/EndCutscene run only on a real change, so setting the same value twice does
			// nothing.
			if (cutSceneActive != value) {
				cutSceneActive = value;
				Debug.Log(((cutSceneActive) ? "正在开始" : "正在结束") + " cutscene");
				if (cutSceneActive) {
					BeginCutscene();
				} else {
					EndCutscene();
				}
			}
		}
	}
	private bool cutSceneActive = false;

	void Awake() {
		Instance = this; //Set this at start, so it will never be null
		AudioListener.pause = false; //When boot-scene was paused, we want to unpause it in game!
		GlobalVariables.Reset(); //Reset all global variables, to the correct starting value
		GameManager.Instance.GamePaused = false;
		// An empty list is filled from the scene, sorted by ID and renumbered to sceneIndex * 10 +
		// position. For example, the third checkpoint in build index 4 becomes 22. Wrong IDs are
		// logged and then overwritten. IDs stay inside this scene's range only while there are at
		// most 10 checkpoints.
		if (checkpoints.Count == 0) {
			checkpoints.AddRange(FindObjectsOfType<Checkpoint>());
			checkpoints.Sort(delegate(Checkpoint x, Checkpoint y){return x.ID.CompareTo(y.ID);}); //Lambda to sort by ID
			int sceneIndex = SceneManager.GetActiveScene().buildIndex - _gameIndexOffset; //This assumes game scenes start at index _gameIndexOffset in build settings
			for(int i = 0; i < checkpoints.Count; i++) { //Rename ID's correct, assume the list is correctly sorted! 
				if (checkpoints[i].ID % 10 != i || checkpoints[i].ID / 10 != sceneIndex) {
					Debug.LogError("检查点" + checkpoints[i].ID + " is numbered wrong in scene " + SceneManager.GetActiveScene().name);
				}
				checkpoints[i].ID = sceneIndex * 10 + i; //This assumes there is a max of 10 levels per scene!!!
			}
		}
		if (checkpoints.Count > 0) {
			// The units digit is used as the list index. For example, CurrentProgress 27 with 4
			// checkpoints gives index 3.
			int idx = Mathf.Clamp(CheckpointIndex(CurrentProgress), 0, checkpoints.Count - 1); //In case the scene doesn't exist on build settings
			// After this, the tens digit of CurrentProgress matches the scene that was actually
			// loaded.
			CurrentProgress = checkpoints[idx].ID; //Update current progress. This will be bad if chekcpoints arent same-scene, but we assume they are
			checkpoints[idx].IncreaseGlobalVariable(); //The checkpoint used for respawn counts as complete
			//Check for preSpawnEvents
			for(int i = 0; i < preSpawnEvents.Count; i++) {
				// Events with no requirements always fire here.
				if (preSpawnEvents[i].RequirementsFulfilled() || preSpawnEvents[i].requirements.Count == 0) { //May already have 
					preSpawnEvents[i].TriggerEvent();
				}
			}
			// Every scene load writes the respawn checkpoint to the save file.
			SaveCheckpoint(checkpoints[idx].ID);
		}

		if (player == null || playerCamera == null) {
			//Unless we're in boot-scene, the player and camera reference should be set in SceneHandler, to prevent null references
			if (Menu.MenuType != Menu.MenuTypes.Main) { //Boot scene
				Debug.LogError("Player or camera reference not set in SceneHandler! Please assign reference.");
				player = FindObjectOfType<Player>(); 
				playerCamera = FindObjectOfType<CameraControl>();
			}
		}
		for(int i = 0; i < 10; i++) { //Reset playerOccupied to 0 in all levels
			GameManager.Instance.PlayerOccupied = false;
		}

		// This starts fully black; Start fades it out over 3 seconds.
		OverlayImages.Instance.allOverlays[0].opacity = 1.0f; //BLACK layer

		//Load settingsFile in Awake, so all scripts has it when they call "Awake()"
		//Neat trick for Singletons, that ensures it exists, and Load() accesses the instance itself!
		GameSettings.LoadSettingsFromFile(); //Read settings file into memory (so it's available to all scripts)
		GameSettings.Instance.ApplyAllSettingsInScene(); //This applies all settings, but also some special cases with scene dependency
		
		GraphicSettings.LoadGraphicsFile();
		GraphicSettings.Instance.ApplyAllSettings();
	}

	// Use this for initialization
	void Start () {
		//Put the player in the correct checkpoint
		if (player != null && checkpoints.Count > 0) {
			// Awake already normalized CurrentProgress, so this gives the same index.
			int idx = Mathf.Clamp(CheckpointIndex(CurrentProgress), 0, checkpoints.Count - 1); //In case checkpoint doesn't even exist! Less errors!
			CurrentProgress = checkpoints[idx].ID;
			checkpoints[idx].SpawnPlayer(player.gameObject);
		}
		OverlayImages.Instance.allOverlays[0].Fade(0.0f, 3.0f);
		if (player != null) {
			player.PlayerDied += PlayerDied;
		}
		//Unpause sounds that are paused in boot scene in Awake
		StartCoroutine(FadeInVolume());
		// This runs alongside FadeInVolume, which ramps AudioListener.volume separately.
		AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.MasterVolume,1.0f,1.0f);
		AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.AmbienceVolume,1.0f,1.0f);
		AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.SFXVolume,1.0f,1.0f);
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.DialogueVolume, 1.0f, 1.0f);
        AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.MusicVolume, 1.0f, 1.0f);
		AudioManager.Instance.FadeVolumeTo(AudioManager.VolumeType.MenuSoundsVolume,1.0f,1.0f);
        

		//Disable all checkPoints (but those in front)
		if (checkpoints.Count > 0) {
			int idx = Mathf.Clamp(CheckpointIndex(CurrentProgress), 0, checkpoints.Count - 1); //In case checkpoint doesn't even exist! Less errors!
																								
            // This deactivates the respawn checkpoint and every earlier one; checkpoints with a
            // higher index stay active.
            for (int j = idx; j >= 0 ; j--) { //Disable all checkpoints, but those in front (and self)
				checkpoints[j].DeactivateCheckpoint();
			}
		}
		startFinished = true;
	}
	
	void Update() {

		//Take screenshot of main camera
		if(Input.GetKeyDown(KeyCode.F5) && !GameManager.Instance.GamePaused) {
			// The file name is built from unscaled time in tenths of a second plus a random
			// number. For example, at 12.3 s the time part is "000123".
			string screenshotPath = "TTW_Screenshot_" + (Time.unscaledTime*10.0f).ToString("000000") + "_" + Random.Range(1,9999).ToString("0000") + ".png";
			float upscale = 4000.0f / Screen.currentResolution.width;
			
			// The supersize factor is rounded up. For example, a 1920-wide screen gives 4000 /
			// 1920 = 2.08, so 3.
			Application.CaptureScreenshot(screenshotPath, Mathf.CeilToInt(upscale));
			Debug.Log("SCREENSHOT CAPTURED: " + screenshotPath);
		}

		if (!debugModeActive && allowDebugMode) {
			if (Input.anyKeyDown) {
				// Each key must follow in order. A wrong key resets the count to 0 and does not
				// count as the first letter.
				if (debugModeActivation == 0 && Input.GetKeyDown(KeyCode.S)) { //S
					debugModeActivation++;
				} else if (debugModeActivation == 1 && Input.GetKeyDown(KeyCode.U)) { //U
					debugModeActivation++;
				} else if (debugModeActivation == 2 && Input.GetKeyDown(KeyCode.P)) { //P
					debugModeActivation++;
				} else if (debugModeActivation == 3 && Input.GetKeyDown(KeyCode.E)) { //E
					debugModeActivation++;
				} else if (debugModeActivation == 4 && Input.GetKeyDown(KeyCode.R)) { //R
					debugModeActivation++;
				} else if (debugModeActivation == 5 && Input.GetKeyDown(KeyCode.M)) { //M
					debugModeActivation++;
				} else if (debugModeActivation == 6 && Input.GetKeyDown(KeyCode.O)) { //O
					debugModeActivation++;
				} else if (debugModeActivation == 7 && Input.GetKeyDown(KeyCode.M)) { //M
					debugModeActive = true;
				} else { //Reset
					debugModeActivation = 0;
				}
			}
		}

		if (debugModeActive && allowDebugMode) {
			// Leaving debug mode before loading keeps the shortcut from firing again.
			if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Alpha0)) {
				debugModeActive = false;
				LoadNextLevel();
			}

			//Jump to checkpoint quickly, with LCTRL + 1-6
			if (Input.GetKey(KeyCode.LeftControl)) {
				// 10 is a sentinel for no key held. Keys 1-6 pick checkpoint 0-5 in the current
				// scene. For example, CurrentProgress 34 with key 3 gives 32.
				int idx = 10; //Default no choice made
				if (Input.GetKey(KeyCode.Alpha1)) {
					idx = 0;
				} else if (Input.GetKey(KeyCode.Alpha2)) {
					idx = 1;
				} else if (Input.GetKey(KeyCode.Alpha3)) {
					idx = 2;
				} else if (Input.GetKey(KeyCode.Alpha4)) {
					idx = 3;
				} else if (Input.GetKey(KeyCode.Alpha5)) {
					idx = 4;
				} else if (Input.GetKey(KeyCode.Alpha6)) {
					idx = 5;
				}

				if (idx < 10) { //Did we choose a level?
					debugModeActive = false;
					int newProgress = ((CurrentProgress / 10) * 10) + idx;
					LoadCheckPoint(newProgress);
				}
			}
			if (Input.GetKeyDown(KeyCode.P)) {
				CameraControl camera = FindObjectOfType<CameraControl>();
				DialogueSystem dialogueSystem = FindObjectOfType<DialogueSystem>();
				if (camera != null && dialogueSystem != null) {
					//Play annoying random dialogue when pressing 'P'
					int count = dialogueSystem.database.allDialogueObjects.Count;
					DialogueSystem.PlayDialogue(dialogueSystem.database.allDialogueObjects[Random.Range(0,count)].soundClipName, false, false, camera.actors[0].gameObject, null, 0.5f);
				}
			}
            //Time debug
            if (Input.GetKeyDown(KeyCode.O))
            {
                // Any speed other than 4x switches to 4x; only 4x switches back to 1x.
                if (Time.timeScale != 4.0f)
                {
                    Time.timeScale = 4.0f;
                }
                else
                {
                    Time.timeScale = 1.0f;
                }
            }
        }
	}

	void OnDestroy() {
		Instance = null; //Unset when loading new level
	}

	public void LoadNextLevel() {
		// The new progress is the first checkpoint of the next build index. For example, active
		// index 3 gives (4 - 2) * 10 = 20.
		int current = SceneManager.GetActiveScene().buildIndex + 1; //Load next level, this is independent of checkpointPass in demo so we manipulate scene
		int newProgress = ((current - _gameIndexOffset) * 10);

		//Unlock achievements on new scene load (for debug compatability) this is NOT in demo
		switch(newProgress) {
			case 10:
				AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE0);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 1);
                break;
			case 20:
				AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE1);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 2);
                break;
			case 50:
				AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE2);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 3);
                break;
            case 60:
                AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_ERIKCABIN);
                break;
            case 70:
				AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE3);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 4);
                break;
			case 80:
				AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE4);
                AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 5);
                break;
		}

		LoadCheckPoint(newProgress);
	}
	
	void BeginCutscene() { //This may be used to pause certain game functionality, or halt time
		GameManager.Instance.PlayerOccupied = true;
	}

	void EndCutscene() {
		GameManager.Instance.PlayerOccupied = false;
	}

	IEnumerator FadeInVolume() {
		float startTime = Time.time;
		while (true) {
			// Volume rises from 0 to 1 over 0.5 seconds of scaled time, so it stalls while
			// timeScale is 0.
			AudioListener.volume = Mathf.Clamp01((Time.time - startTime) * 2);
			if (AudioListener.volume >= 1.0f) {
				yield break;
			}
			yield return null;
		}
	}

	public void PlayerDied(float secondsBeforeBlack = 5.0f, float secondsAfterBlack = 3.0f) {
		// A death is ignored after game over has started or during a cutscene.
		if (!gameOverTriggered && !CutSceneActive) {
			StartCoroutine(GameOverCoroutine(secondsBeforeBlack, secondsAfterBlack));

			//Save number of deaths
			SaveManager.ReadSaveFile().Deaths++;
			SaveManager.WriteSaveFile();
			AchievementsAndStats.SetStat(AchievementsAndStats.Stat.player_death, SaveManager.ReadSaveFile().Deaths);
		}
	}

	IEnumerator GameOverCoroutine(float secondsBeforeBlack = 5.0f,float secondsAfterBlack = 3.0f) {
		// This flag and CutSceneActive are set before the first yield, so repeated deaths in the
		// same frame are blocked.
		gameOverTriggered = true; //Can only happen this once per scene
		float startTime = Time.time;
		// This also sets GameManager.PlayerOccupied through BeginCutscene.
		CutSceneActive = true;
		DialogueSystem.AbortDialogue(true,true,true); //Stop dialogue
		yield return new WaitForSeconds(secondsBeforeBlack);
		AudioManager.Instance.SetVolume(AudioManager.VolumeType.AmbienceVolume,0.0f);
		AudioManager.Instance.SetVolume(AudioManager.VolumeType.SFXVolume,0.0f); //Mute all sounds
		AudioManager.Instance.SetVolume(AudioManager.VolumeType.MusicVolume,0.0f);

		OverlayImages.Instance.allOverlays[0].Fade(1.0f,0.05f); //BLACK layer

		//Wait for black fade
		yield return new WaitForSeconds(secondsAfterBlack);
		// Respawn goes through the loading scene, back to the last saved checkpoint.
		LoadCheckPoint(CurrentProgress); //Which should be current checkpoint
	}
}
