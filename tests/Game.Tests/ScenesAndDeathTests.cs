// Scene routing and checkpoints (SceneHandler, Checkpoint, LoadingScreen, ImageSpinner), death and respawn
// (DeathZone, Player.Die, SceneHandler.PlayerDied): game scenes built as a stage would hold them, loaded through
// the build list (Boot, LoadingScreen, Stage0..9, Splash0..8).
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public abstract class ScenesAndDeathWorld : World {
	protected Player player;
	protected SceneHandler handler;
	protected Checkpoint[] checkpoints;
	protected Image progressbar;
	protected Transform spinner;

	// Builds the loading screen at build index 1 and, for a game scene, the stage: ground, the player, the camera,
	// two checkpoints 10 m apart along z (their spawns 2 m ahead, facing +z) and the SceneHandler.
	protected void BuildScenesOnLoad() {
		SceneManager.sceneLoaded += (scene, mode) => {
			if (scene.buildIndex == 1) {
				Build("LoadingScreen", g => {
					progressbar = g.AddComponent<Image>();
					g.AddComponent<LoadingScreen>().progressbar = progressbar;
				});
				spinner = Build("Spinner", g => g.AddComponent<ImageSpinner>()).transform;
			} else if (scene.buildIndex >= 2 && scene.buildIndex < 12) {
				BuildStage((scene.buildIndex - 2) * 10);
			}
		};
	}

	void BuildStage(int firstId) {
		Ground();
		// No walls: the checkpoints' triggers, on the Default layer, would hold her and the camera up.
		player = BuildPlayer(new Vector3(20, 0, -20), walls: false);
		CameraControl cam = BuildCamera(player, new Vector3(20, 2, -22), walls: false);
		checkpoints = new[] { BuildCheckpoint(firstId, 0f), BuildCheckpoint(firstId + 1, 10f) };
		Sounds(new[] { "RunestoneActivate", "Theme" });
		handler = BuildSceneHandler(player, cam);
	}

	// A death zone (a deep drop, say) across the way ahead of the first checkpoint's spawn.
	protected static void BuildDeathZone(float z) {
		Build("DeathZone", new Vector3(0, 0, z), g => {
			BoxCollider box = g.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(6, 4, 1);
			g.AddComponent<DeathZone>();
		});
	}

	static Checkpoint BuildCheckpoint(int id, float z) {
		return Build("Checkpoint" + id, new Vector3(0, 0, z), g => {
			BoxCollider box = g.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0, 1, 0);
			box.size = new Vector3(3, 2, 1);
			Checkpoint c = g.AddComponent<Checkpoint>();
			c.ID = id;
			c.spawnLocation = Child(g, "Spawn", new Vector3(0, 0, 2));
			c.stoneRenderer = g.AddComponent<MeshRenderer>();
			c.stoneRenderer.sharedMaterial = Mat();
			c.lightSource = Child<Light>(g, "Light");
		}).GetComponent<Checkpoint>();
	}

	protected static SaveManager.SaveFile FileSave() {
		return JsonUtility.FromJson<SaveManager.SaveFile>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Savefile.json")));
	}

	// The black overlay's opacity as the last OnGUI pass drew it.
	protected static float Black() {
		foreach (GUI.Drawn d in GUI.drawn) if (d.texture != null && d.texture.name == "Black") return d.color.a;
		return 0f;
	}

	// Loads the checkpoint's stage straight (no loading screen) and runs until its Start has placed the player.
	protected void StartAt(int checkpointId) {
		BuildScenesOnLoad();
		SceneHandler.LoadCheckPoint(checkpointId, false);
		FrameLoop.RunUntil(() => handler != null, 1f);
		FrameLoop.Step(2);
	}
}

public class ScenesAndDeathRoutingTests : ScenesAndDeathWorld {
	[Fact]
	public void LoadingACheckpointGoesThroughTheLoadingScreenAndSpawnsThePlayerThere() {
		BuildScenesOnLoad();
		SceneHandler.LoadCheckPoint(11);
		Assert.True(FrameLoop.RunUntil(() => progressbar != null, 1f));
		Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
		float z = spinner.eulerAngles.z;
		FrameLoop.Step();
		Assert.Equal(-0.25f * 360f * FrameLoop.frameTime, Mathf.DeltaAngle(z, spinner.eulerAngles.z), 2);
		var fills = new List<float>();
		while (SceneManager.GetActiveScene().buildIndex == 1 && fills.Count < 50) {
			if (fills.Count == 0 || progressbar.fillAmount > fills[fills.Count - 1]) fills.Add(progressbar.fillAmount);
			FrameLoop.Step();
		}
		Assert.True(fills.Count >= 3 && fills[fills.Count - 1] < 1f);
		Assert.Equal("Stage1", SceneManager.GetActiveScene().name);

		// The stage's Start has put the player on the second checkpoint's spawn, facing along it, the camera behind.
		Transform cam = Camera.main.transform;
		Assert.True(Vector3.Distance(checkpoints[1].spawnLocation.transform.position, player.transform.position) < 0.05f);
		Assert.Equal(Vector3.forward, player.transform.forward);
		Assert.True(Vector3.Dot(cam.position - player.transform.position, Vector3.forward) < -0.5f);
		Assert.True(Vector3.Dot(cam.forward, Vector3.forward) > 0.8f);
		Assert.True(Black() > 0.9f);
		FrameLoop.Run(1.5f);
		Assert.InRange(Black(), 0.3f, 0.7f);
		FrameLoop.Run(1.6f);
		Assert.Equal(0f, Black());
		Assert.True(Vector3.Dot(cam.position - player.transform.position, Vector3.forward) < -0.5f);
		Assert.Equal(11, FileSave().Current);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void WalkingIntoTheNextCheckpointSavesItAndLightsItUp() {
		StartAt(10);
		Assert.Equal(new[] { 10, 10 }, new[] { FileSave().Current, FileSave().Progression });
		Assert.Equal(0f, checkpoints[1].lightSource.intensity);
		Hold(KeyCode.W);
		Assert.True(FrameLoop.RunUntil(() => GlobalVariables.Instance.GetValue("Checkpoint") == 1, 10f));
		Assert.Equal(new[] { 11, 11 }, new[] { FileSave().Current, FileSave().Progression });
		Assert.True(UnfabricManager.IsEventActive("RunestoneActivate", checkpoints[1].gameObject));
		FrameLoop.Run(1f);
		Assert.Equal(0.25f, checkpoints[1].lightSource.intensity, 1);
		Assert.Equal(0.5f, checkpoints[1].stoneRenderer.material.GetColor("_EmissionColor").g, 1);
		FrameLoop.Run(1f);
		Assert.Equal(0.5f, checkpoints[1].lightSource.intensity, 3);
		Assert.Equal(1f, checkpoints[1].stoneRenderer.material.GetColor("_EmissionColor").g, 3);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ASpentCheckpointStaysLitAndAnEarlierOneNeverLowersProgression() {
		Save(21, 0);
		StartAt(10);
		Assert.Equal(new[] { 10, 21 }, new[] { FileSave().Current, FileSave().Progression });
		Assert.Equal(0.5f, checkpoints[0].lightSource.intensity);
		player.transform.position = checkpoints[1].transform.position;
		FrameLoop.Step(2);
		Assert.Equal(new[] { 11, 21 }, new[] { FileSave().Current, FileSave().Progression });

		// A checkpoint the stage doesn't have gives its last one, which counts as reached.
		SceneHandler.LoadCheckPoint(15, false);
		Checkpoint[] before = checkpoints;
		Assert.True(FrameLoop.RunUntil(() => checkpoints != before, 1f));
		FrameLoop.Step();
		Assert.Equal(11, SceneHandler.CurrentProgress);
		Assert.True(Vector3.Distance(checkpoints[1].spawnLocation.transform.position, player.transform.position) < 0.05f);
		Assert.Equal(new[] { 0.5f, 0.5f }, new[] { checkpoints[0].lightSource.intensity, checkpoints[1].lightSource.intensity });
		Assert.Equal(1, GlobalVariables.Instance.GetValue("Checkpoint"));
		Assert.Equal(new[] { 11, 21 }, new[] { FileSave().Current, FileSave().Progression });
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheNextLevelUnlocksItsAchievementAndLoadsTheNextStage() {
		StartAt(0);
		handler.SendMessage("LoadNextLevel"); // as the stage's closing EventPlay step sends it
		Assert.Equal(10, SceneHandler.CurrentProgress);
		Assert.Contains("COMPLETE_STAGE0", SteamUserStats.StoredAchievements);
		Assert.Equal(1, SteamUserStats.StoredStats["chapter_complete"]);
		Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Stage1", 1f));
		FrameLoop.Step();
		Assert.True(Vector3.Distance(checkpoints[0].spawnLocation.transform.position, player.transform.position) < 0.05f);
		Assert.Equal(new[] { 10, 10 }, new[] { FileSave().Current, FileSave().Progression });
		Assert.Equal("", Errors());
	}
}

public class ScenesAndDeathDeathTests : ScenesAndDeathWorld {
	[Fact]
	public void WalkingIntoADeathZoneKillsThePlayerAndReloadsTheCheckpoint() {
		StartAt(10);
		Player first = player;
		UnfabricPlayProcess theme = UnfabricManager.PlayEvent("Theme");
		BuildDeathZone(6f);
		Hold(KeyCode.W);
		Assert.True(FrameLoop.RunUntil(() => first.IsDead, 10f));
		Assert.Equal(Vector3.zero, first.gamepad.GetMovementInput());
		Assert.True(GameManager.Instance.PlayerOccupied);
		Assert.Equal(1, GlobalVariables.Instance.GetValue("PlayerIsDead"));
		Assert.Equal(1, FileSave().Deaths);
		Assert.Equal(1, SteamUserStats.StoredStats["player_death"]);

		// The zone's one second, then black and silence, then three seconds to the reload.
		FrameLoop.Run(0.9f);
		Assert.True(Black() < 0.5f); // still the spawn's fade-out
		FrameLoop.Run(0.2f);
		Assert.Equal(1f, Black(), 3);
		Assert.Equal(new[] { 0f, 0f }, new[] { AudioManager.Instance.GetVolume(AudioManager.VolumeType.AmbienceVolume), theme.audioSource.volume });
		Assert.True(FrameLoop.RunUntil(() => player != first, 4f));
		FrameLoop.Step();
		theme = UnfabricManager.PlayEvent("Theme");
		Assert.Equal("Stage1", SceneManager.GetActiveScene().name);
		Assert.True(Vector3.Distance(checkpoints[0].spawnLocation.transform.position, player.transform.position) < 0.05f);
		Assert.False(player.IsDead || GameManager.Instance.PlayerOccupied);
		Assert.Equal(0, GlobalVariables.Instance.GetValue("PlayerIsDead"));
		FrameLoop.Run(0.5f);
		Assert.InRange(AudioManager.Instance.GetVolume(AudioManager.VolumeType.AmbienceVolume), 0.3f, 0.7f);
		FrameLoop.Run(0.6f);
		Assert.Equal(new[] { 1f, 1f }, new[] { AudioManager.Instance.GetVolume(AudioManager.VolumeType.AmbienceVolume), theme.audioSource.volume });
		Assert.Equal(1, FileSave().Deaths);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ASecondHitWhileDyingAndAZoneDuringACutsceneChangeNothing() {
		StartAt(10);
		Player first = player;
		BuildDeathZone(6f);
		Vector3 spawn = player.transform.position, zone = new Vector3(0, 0, 6);
		handler.CutSceneActive = true; // a cutscene holds the player
		player.transform.position = zone;
		FrameLoop.Step(2);
		Assert.False(player.IsDead);

		handler.CutSceneActive = false;
		player.transform.position = spawn;
		FrameLoop.Step(2);
		player.transform.position = zone;
		FrameLoop.Step(2);
		Assert.True(player.IsDead);
		float died = Time.time;

		player.SendMessage("Die", 5f); // a troll's blow
		player.transform.position = spawn;
		FrameLoop.Step(2);
		player.transform.position = zone;
		FrameLoop.Step(2);
		Assert.Equal(1, FileSave().Deaths);
		Assert.True(FrameLoop.RunUntil(() => player != first, 6f));
		Assert.InRange(Time.time - died, 4f, 4.2f);
		Assert.Equal(1, FileSave().Deaths);
		Assert.Equal("", Errors());
	}
}
