/*
 * Drives the credits screen. Each time it is enabled, it restarts the scroll routine, unlocks two
 * save items and records the completion achievement and stats. The routine starts the background
 * music and scrolls the ScrollRect from top to bottom in two timed phases, then loads the splash
 * screen for the current save.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class MusicAutoScroll : MonoBehaviour {

	public ScrollRect scrollRect;
	public AudioSource backgroundMusic;
	public float endDelay = 5;
	public float mainCreditsDuration = 50;
	public float mainCreditsLength = 0.25f;

	Coroutine routine;

	void Awake(){
		if (scrollRect == null)
			scrollRect = GetComponent<ScrollRect> ();
	}

	void OnEnable(){
		// Stopping any earlier routine first keeps a re-enable from running two scrollers on the
		// same ScrollRect.
		if (routine != null)
			StopCoroutine (routine);

		routine = StartCoroutine (AutoScroller());

        SaveManager.ReadSaveFile().UnlockItem(39);
        SaveManager.ReadSaveFile().UnlockItem(42);
        AchievementsAndStats.UpdateCollectibleProgress();
        AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE5);
        AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 6);
    }
	
	void OnDisable () {
		if (routine != null)
			StopCoroutine (routine);
	}

	System.Collections.IEnumerator AutoScroller(){
		float elapsed = 0;
		backgroundMusic.Play ();

		// The first phase covers the top 0 to mainCreditsLength share of the scroll over
		// mainCreditsDuration seconds; position is 1 minus progress because 1 is the top.
		while (elapsed < mainCreditsDuration) {

			float t = elapsed / mainCreditsDuration;

			t = TUtilities.MapValue(t, 0, 1, 0, mainCreditsLength);

			scrollRect.verticalNormalizedPosition = 1f-t;
			yield return new WaitForEndOfFrame ();

			elapsed += Time.deltaTime;
		}


		// The second phase restarts the clock and covers the rest. t is clamped at 1, so the
		// bottom is reached endDelay seconds before the clip's length and held until the full
		// length has passed.
		elapsed = 0;

		while (true) {

			float t = elapsed / (backgroundMusic.clip.length - endDelay);

			if (t > 1f)
				t = 1f;

			t = TUtilities.MapValue(t, 0, 1, mainCreditsLength, 1.0f);

			scrollRect.verticalNormalizedPosition = 1f-t;
			yield return new WaitForEndOfFrame ();

			elapsed += Time.deltaTime;
			if (elapsed > backgroundMusic.clip.length)
				break;
		}

		SceneHandler.LoadSplashscreen(SaveManager.ReadSaveFile().Current);

	}
}
