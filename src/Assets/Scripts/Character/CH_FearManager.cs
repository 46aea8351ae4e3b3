/*
 * Tracks the player's fear level. InduceFear raises a target level, and Update moves the actual
 * level toward it. The target holds for 20 s plus 30 s per unit of fear, then decays at 0.05 per
 * second. Fear rises at a speed set by fadeInThrottle and falls at one unit per second.
 */
using UnityEngine;


public class CH_FearManager_Player : MonoBehaviour
{
	public float FearFactor 
	{ 
		get 
		{ 
			return fearFactor;
		}
	}

	public float fearFactor = 0f;
	public float fearGoal = 0f;

	public float fearTimeLeft = 0f;
	public float fadeInThrottle = 1f;

	void Update()
	{
		float deltaTime = Time.deltaTime;
		fearTimeLeft = Mathf.Clamp(fearTimeLeft - deltaTime, 0f, 100f);
		
		if (fearTimeLeft < 20f)
		{
			fearGoal = Mathf.Clamp01(fearGoal - deltaTime * 0.05f);
		}
		
		fadeInThrottle = Mathf.Clamp(fadeInThrottle + deltaTime, 0.001f, 1f);

		// With fadeInThrottle 1, fear rises 0.1 per second; with 0.1 it rises 1 per second. The
		// throttle recovers toward 1 by one unit per second.
		float change = (fearGoal > fearFactor) ? 1f * (deltaTime / (fadeInThrottle * 10f)) : -1f * deltaTime;
		
		fearFactor = Mathf.Clamp01(fearFactor + change);
	}

	public void InduceFear(float fearAmount, float allowFadeIn)
	{
		fearAmount = Mathf.Clamp01(fearAmount);
		allowFadeIn = Mathf.Clamp(allowFadeIn, 0.001f, 1f);

		// Weaker fear than the current target is ignored. For example, 0.5 sets the hold to 35 s,
		// so decay begins after 15 s.
		if (fearAmount >= fearGoal)
		{
			fearGoal = fearAmount;
			fearTimeLeft = 20f + fearAmount * 30f;

			if (allowFadeIn < fadeInThrottle)
			{
				fadeInThrottle = allowFadeIn;
			}
		}
	}

}
