using Steamworks;
using UnityEngine;

//Steam achievements and stats. Steam knows them by the enum names.
public static class AchievementsAndStats
{
	public enum Achievement
	{
		COMPLETE_STAGE0,
		COMPLETE_STAGE1,
		COMPLETE_STAGE2,
		COMPLETE_ERIKCABIN,
		COMPLETE_STAGE3,
		COMPLETE_STAGE4,
		COMPLETE_STAGE5,
		KILL_BY_TROLL,
		KILL_BY_WOLF,
		KILL_BY_BOAR,
		KILL_BY_HULDRA,
		KILL_BY_DRAUG
	}

	public enum Stat
	{
		chapter_complete,
		player_death
	}

	public static void UnlockAchievement(Achievement achievement)
	{
		if (!SteamManager.Initialized)
			return;
		SteamUserStats.SetAchievement(achievement.ToString());
		SteamUserStats.StoreStats();
	}

	public static void SetStat(Stat stat, int value)
	{
		if (!SteamManager.Initialized)
			return;
		SteamUserStats.SetStat(stat.ToString(), value);
		SteamUserStats.StoreStats();
	}

	//Gives Steam what the save file has earned, in case it was earned while Steam was away.
	//Checkpoint id / 10 is the stage: reaching a stage completes the ones before it, as in SceneHandler.LoadNextLevel
	public static void UpdateAllProgress()
	{
		if (!SteamManager.Initialized)
			return;

		SaveManager.SaveFile save = SaveManager.ReadSaveFile();
		int stage = save.Progression / 10;
		int chaptersComplete = 0;

		if (stage >= 1)
		{
			UnlockAchievement(Achievement.COMPLETE_STAGE0);
			chaptersComplete = 1;
		}
		if (stage >= 2)
		{
			UnlockAchievement(Achievement.COMPLETE_STAGE1);
			chaptersComplete = 2;
		}
		if (stage >= 5)
		{
			UnlockAchievement(Achievement.COMPLETE_STAGE2);
			chaptersComplete = 3;
		}
		if (stage >= 6)
		{
			UnlockAchievement(Achievement.COMPLETE_ERIKCABIN);
		}
		if (stage >= 7)
		{
			UnlockAchievement(Achievement.COMPLETE_STAGE3);
			chaptersComplete = 4;
		}
		if (stage >= 8)
		{
			UnlockAchievement(Achievement.COMPLETE_STAGE4);
			chaptersComplete = 5;
		}

		if (chaptersComplete > 0)
			SetStat(Stat.chapter_complete, chaptersComplete);
	}

	//Counts the collectibles found. No Steam stat or achievement is about collectibles, so the count only goes to the log
	public static void UpdateCollectibleProgress()
	{
		Collectible[] collectibles = PickUp.Collectibles.Collectibles;
		SaveManager.SaveFile save = SaveManager.ReadSaveFile();
		int found = 0;

		foreach (Collectible collectible in collectibles)
		{
			if (save.IsItemUnlocked(collectible.id))
				found++;
		}
		Debug.Log("Collectibles found: " + found + " / " + collectibles.Length);
	}
}
