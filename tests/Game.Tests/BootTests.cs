// The start of the program and what it keeps between runs: the boot scene, the settings files, Steam.
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : World {
	static GameObject Boot(bool thisIsBootScene) {
		return Build("Boot", g => g.AddComponent<StartGameInBootScene>().thisIsBootScene = thisIsBootScene);
	}

	[Fact]
	public void TheBootSceneLoadsTheSettingsAndGoesToTheSplashOfTheSavedCheckpoint() {
		File.WriteAllText(Path.Combine(dataPath, "Savefile.json"), "{\"Progression\":34,\"Current\":31}");
		Boot(true);
		// One second of frames gives the boot component time to load the settings and move on to
		// the next scene before anything is checked.
		FrameLoop.Run(1f);

		// Booting locks and hides the cursor, and writes all three settings files even though only
		// the save file existed beforehand.
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(Cursor.visible);
		foreach (string file in new[] { "GameSettings.json", "GraphicSettings.json", "Savefile.json" })
			Assert.True(File.Exists(Path.Combine(dataPath, file)), file);
		Assert.Equal(Menu.MenuTypes.Main, Menu.MenuType);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		// The expected loading target is SceneHandler's splash index for the saved Current
		// checkpoint (31), which is also pinned to build index 15 so a change in that mapping
		// shows up here.
		Assert.Equal(SceneHandler.SplashSceneIndex(31), LoadingScreen.SceneBuildIndex);
		Assert.Equal(15, LoadingScreen.SceneBuildIndex);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void OutsideTheBootSceneOnlyTheSettingsLoad() {
		// With the flag off, the settings are still written, but no save file appears and the
		// active scene stays at build index 0.
		Boot(false);
		FrameLoop.Run(1f);
		Assert.True(File.Exists(Path.Combine(dataPath, "GameSettings.json")));
		Assert.False(File.Exists(Path.Combine(dataPath, "Savefile.json")));
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
	}
}

public class SettingsTests : World {
	[Fact]
	public void SavedSettingsComeBackFromAFreshLoad() {
		GameSettings.Instance.CameraSensitivity = 1.5f;
		GameSettings.Instance.InvertCameraY = true;
		GameSettings.Instance.AudioLanguage = GameSettings.audioType.NOR;
		GameSettings.SaveSettingsToFile();
		GraphicSettings.Instance.ResolutionIndex = 1;
		GraphicSettings.Instance.UseSSAO = false;
		GraphicSettings.SaveGraphicsFile();

		// Clearing both singleton fields forces the loads below to build fresh instances from the
		// files; without it, Instance would return the objects just edited and the asserts would
		// pass without reading anything back.
		Set(typeof(GameSettings), "_instance", null);
		Set(typeof(GraphicSettings), "_instance", null);
		GameSettings.LoadSettingsFromFile();
		GraphicSettings.LoadGraphicsFile();
		Assert.Equal(1.5f, GameSettings.Instance.CameraSensitivity);
		Assert.True(GameSettings.Instance.InvertCameraY);
		Assert.Equal(GameSettings.audioType.NOR, GameSettings.Instance.AudioLanguage);
		Assert.Equal(1, GraphicSettings.Instance.ResolutionIndex);
		Assert.False(GraphicSettings.Instance.UseSSAO);
	}

	[Fact]
	public void TheSubtitleEventSeesTheNewLanguageStored() {
		GameSettings.subtitleType seen = GameSettings.subtitleType.ENG, stored = GameSettings.subtitleType.ENG;
		// The handler reads Instance.SubtitleLanguage while the event runs, so the test fails if
		// the setter raises the event before storing the new value.
		GameSettings.OnSubtitleChange += language => { seen = language; stored = GameSettings.Instance.SubtitleLanguage; };
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.DEU;
		Assert.Equal(GameSettings.subtitleType.DEU, seen);
		Assert.Equal(GameSettings.subtitleType.DEU, stored);
	}

	[Fact]
	public void ApplyingGraphicsSettingsChangesTheScreenAndQuality() {
		GraphicSettings.Instance.ResolutionIndex = 0;
		GraphicSettings.Instance.Fullscreen = false;
		GraphicSettings.Instance.GraphicsQuality = GraphicSettings.Qualities.Low;
		GraphicSettings.Instance.ApplyAllSettings();
		// Index 0 was chosen above, so both the current resolution's width and the screen height
		// must match the first entry of Screen.resolutions; Low quality maps to quality level 0.
		Assert.Equal(Screen.resolutions[0].width, Screen.currentResolution.width);
		Assert.Equal(Screen.resolutions[0].height, Screen.height);
		Assert.False(Screen.fullScreen);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
	}
}

public class SteamTests : World {
	[Fact]
	public void AchievementsAndStatsReachSteam() {
		SteamManagerInScene();
		AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_TROLL);
		AchievementsAndStats.SetStat(AchievementsAndStats.Stat.player_death, 3);
		// The test checks only after two frames, so delivery to SteamUserStats may happen during
		// frame updates rather than at the call.
		FrameLoop.Step(2);
		Assert.Contains("KILL_BY_TROLL", SteamUserStats.StoredAchievements);
		Assert.Equal(3, SteamUserStats.StoredStats["player_death"]);
		Assert.Contains("Log: Achievement 'KILL_BY_TROLL' unlocked!", FrameLoop.log);
	}

	[Fact]
	public void TheSavedProgressionUnlocksTheChaptersItEarnedAndNoOthers() {
		SteamManagerInScene();
		Save(52, 0);
		AchievementsAndStats.UpdateAllProgress();
		// Assert.Equal on the whole array requires exactly these three achievements, in this
		// order, so an unlock beyond what progression 52 earns fails the test.
		Assert.Equal(new[] { "COMPLETE_STAGE0", "COMPLETE_STAGE1", "COMPLETE_STAGE2" }, SteamUserStats.StoredAchievements);
		Assert.Equal(3, SteamUserStats.StoredStats["chapter_complete"]);
	}
}
