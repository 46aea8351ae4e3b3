/*
 * Plays a looped breathing sound event on the character and switches between walking and running
 * variants using a tiredness meter that sprinting fills. Breathing stops while the game marks the
 * player occupied or while a dialogue line is playing at this object, and restarts once both
 * clear. isBreathing and breathName record which event is playing, so each stop call targets that
 * same event.
 */
using UnityEngine;

public class Breathing : MonoBehaviour {

	Character character;

	float tiredMeter = 0.0f;
	bool tiredBreathing;
	bool isBreathing;

	float timeToMaxTired = 10.0f;
	float timeToNoTired = 5.0f;

	string breathName = string.Empty;

	void Awake()
	{
		character = GetComponent<Character> ();
		breathName = "WalkingBreath";
	}

	void OnEnable()
	{
		if (UnfabricManager.ManagerInScene) {
			StartBreathing();
		}
	}

	void OnDisable()
	{
		if (UnfabricManager.ManagerInScene) {
			StopBreathing ();
		}
	}

	void Update()
	{
		var game = GameManager.Instance;
		var canBreathe = game.PlayerOccupied == false;

		var dialogue = DialogueSystem.Instance;
		if (dialogue.currentlyPlaying.Find (x => x.location == gameObject) != null)
			canBreathe = false;

		if (isBreathing && !canBreathe)
		{
			isBreathing = false;
			UnfabricManager.StopEvent(breathName, gameObject);
		}

		if (isBreathing == false) {
			if (canBreathe == false)
				return;
			isBreathing = true;
			UnfabricManager.PlayEvent (breathName, gameObject);
		}

		if (isBreathing) {
			var sprint = character.Movement.outputInfo.sprintAmount > 0.2f;
			var crouch = character.Movement.outputInfo.crouchAmount > 0.2f;

			if (sprint) {
				// Sprinting fills the meter from 0 to 1 over 10 seconds; otherwise it drains at
				// twice that rate, over 5 seconds.
				tiredMeter = Mathf.Clamp01 (tiredMeter + (Time.deltaTime * (1.0f / timeToMaxTired)));
			} else {
				tiredMeter = Mathf.Clamp01 (tiredMeter - (Time.deltaTime * (1.0f / timeToNoTired)));
			}

			// Tired breathing starts above 0.2 but only ends below 0.01, so the variant does not
			// flicker around a single value. From a full meter, switching back takes about 5
			// seconds of not sprinting.
			if (tiredBreathing == false && tiredMeter > 0.2f) {
				tiredBreathing = true;
			}

			if (tiredBreathing == true && tiredMeter < 0.01f) {
				tiredBreathing = false;
			}


			var targetBreathName = string.Empty;
			if (tiredBreathing) {
				targetBreathName += "Running";
			} else {
				targetBreathName += "Walking";
			}
			targetBreathName += "Breath";

			// The new variant starts before the old one stops, and breathName is updated
			// afterwards so later stop calls target the new event.
			if (targetBreathName != breathName) {
				UnfabricManager.PlayEvent (targetBreathName, gameObject);
				UnfabricManager.StopEvent (breathName, gameObject);
			}

			breathName = targetBreathName;
			

		}
	}

	void StartBreathing()
	{
		if (!isBreathing) {
			isBreathing = true;
			UnfabricManager.PlayEvent(breathName, gameObject);
		}
	}

	void StopBreathing ()
	{
		if (isBreathing) {
			isBreathing = false;
			UnfabricManager.StopEvent(breathName, gameObject);
		}
	}
}
