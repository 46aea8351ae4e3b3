/*
 * Runs a scene where each interact press makes every actor animator play a pump, and idle
 * variations play on a random timer. Either animation blocks input until the first matching state
 * reported by AnimStateHelper.OnAnimStarted has run its length. Two dialogue lines play once
 * enough presses have been made. After minAttempts presses, and once the interactive timer that
 * only Variation resets passes idleToEnd, a leave prompt fades in. The quit button then ends the
 * scene when no dialogue is playing: the end cutscene plays and the music fades out.
 */
using UnityEngine;
using System.Collections;
using CinemaDirector;

public class RessurectionAttempt : MonoBehaviour {

	//Animation identfiers
	const string pumpTrigger = "Pump";
	/// <summary>
	/// These are trigger names on the animators and also the identifiers the anim-started handler
	/// matches.
	/// </summary>
	const string variationTrigger = "Variation";

	//Actual counter
	public int buttonPress = 0;

	//Number of every n-th pump is a hammer pulling (long animation, then dialogue)
	public int hammerinterval = 12;

	//All actors/animators that arem idle/pump on/off
	public Animator[] actors;

	//Once done, play cutscene
	public Cutscene RessurectionEndCutscene;


	public Transform RessurectButtonLocation;

	public Transform QuitButtonLocation;

	private GUITexture guiTexture;
	



	//Ressurection Attempt - only good for the tutorial

	bool canInteract = true;
	/// <summary>
	/// Lets only the first matching animation start schedule re-enabling. Other animators entering
	/// the same state are ignored until EnableInteraction resets it.
	/// </summary>
	bool _internalReady = true;
	float elapsed;
	[SerializeField] float variationMax = 25f;
	[SerializeField] float variationMin = 13f;
	/// <summary>
	/// Interactable seconds until the next idle variation. It starts at 15 and is re-rolled between
	/// variationMin and variationMax each time one plays.
	/// </summary>
	float variation = 15f;
	[SerializeField] float idleToEnd = 10f;

	//How many attempts do we need at least
	[SerializeField]
	int minAttempts = 10;

	int triggerCount = 0;
	int triggersToBlack = 20;


	bool talking = false;

	/// <summary>
	/// OnAnimStarted is static, so the handler is removed on disable to stop it firing for a
	/// disabled instance.
	/// </summary>
	void OnEnable() {
		AnimStateHelper.OnAnimStarted += AnimStateHelper_OnAnimStarted;
	}

	void OnDisable() {
		AnimStateHelper.OnAnimStarted -= AnimStateHelper_OnAnimStarted;
	}

	/// <summary>
	/// Reopens input once the reported animation length has passed. Both flags are set, so the next
	/// pump or variation can schedule it again.
	/// </summary>
	IEnumerator EnableInteraction(float duration) {
		yield return new WaitForSeconds(duration);
		_internalReady = canInteract = true;
	}

	void Awake()
	{
		


		// Built once. OnGUI only changes fontSize and colour per prompt.
		textStyle = new GUIStyle ();
		textStyle.font = font;
		textStyle.alignment = TextAnchor.MiddleLeft;
		textStyle.wordWrap = false;
	}

	bool canEnd = false;
	bool canEndRead = false;
	bool ended = false;
	float canEndElapsed = 0;

	public int fontSize = 20;

	public Texture2D buttonRessurectTexGamepad;
	public Texture2D buttonRessurectTexKeyboard;

	public Texture2D buttonLeaveTexGamepad;
	public Texture2D buttonLeaveTexKeyboard;

	public Font font;


	// Textanchor from UnityEngine
	public TextAnchor txtAnchor;
	GUIStyle textStyle;

	void OnGUI() {

		// Restored at the end so the alpha set for the fading prompt does not leak into other GUI
		// drawing.
		Color normalColour = GUI.color;

		if (canInteract && !canEndRead) {
			Vector3 screenPos = Camera.main.WorldToScreenPoint(RessurectButtonLocation.position);

			Vector3 distVector = Camera.main.transform.position - RessurectButtonLocation.position;
			// Scales the icon by camera distance. It is 0.6 at 6 units or more, 0.8 at 4 units,
			// and capped at 1.0 from 2 units closer.
			float distScale = 0.6f + Mathf.Clamp((6 - distVector.magnitude) * 0.1f, 0, 0.4f);

			float textureSize = Screen.height * 0.07f * distScale;
			// GUI coordinates have y pointing down, so the projected y is flipped. The square is
			// centred on the projected point.
			Rect rect = new Rect((int)(screenPos.x - textureSize * 0.5f), (int)(Screen.height - screenPos.y - textureSize * 0.5f), (int)textureSize, (int)textureSize);
			GUI.color = new Color (1, 1, 1, 1);

			if (PlayerInput.lastInputDevice == PlayerInput.Devices.GAMEPAD) {

				GUI.DrawTexture (rect, buttonRessurectTexGamepad, ScaleMode.ScaleToFit, true);
			
			} else {
				GUI.DrawTexture (rect, buttonRessurectTexKeyboard, ScaleMode.ScaleToFit, true);

			}


			textStyle.fontSize = (int)(textureSize * 0.3f);
			textStyle.normal.textColor = GUI.color;
			// The label sits right of the icon, with a wide fixed width because wordWrap is off.
			Rect textrect = new Rect (rect.x + rect.width, rect.y, 1000, rect.height);
			GUI.Label (textrect,InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.SAVE_ESPEN), textStyle);

		}


		if(canEnd && !canEndRead) {
			Vector3 screenPos = Camera.main.WorldToScreenPoint(QuitButtonLocation.position);

			Vector3 distVector = Camera.main.transform.position - QuitButtonLocation.position;
			float distScale = 0.6f + Mathf.Clamp((6 - distVector.magnitude) * 0.1f, 0, 0.4f);

			float textureSize = Screen.height * 0.07f * distScale;
			Rect rect = new Rect((int)(screenPos.x - textureSize * 0.5f), (int)(Screen.height - screenPos.y - textureSize * 0.5f), (int)textureSize, (int)textureSize);
			// Alpha grows with canEndElapsed and reaches full opacity two seconds after canEnd
			// turns on.
			GUI.color = new Color (1, 1, 1, canEndElapsed* 0.5f);

			if (PlayerInput.lastInputDevice == PlayerInput.Devices.GAMEPAD) {

				GUI.DrawTexture (rect, buttonLeaveTexGamepad, ScaleMode.ScaleToFit, true);

			} else {
				GUI.DrawTexture (rect, buttonLeaveTexKeyboard, ScaleMode.ScaleToFit, true);

			}

		
			textStyle.fontSize = (int)(textureSize * 0.3f);
			textStyle.normal.textColor = GUI.color;
			Rect textrect = new Rect (rect.x + rect.width, rect.y, 1000, rect.height);
			GUI.Label (textrect,InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.ACCEPT), textStyle);



		}


		GUI.color = normalColour;
	}

	public AudioSource revivalMusic;

	void AnimStateHelper_OnAnimStarted(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, string identifier) {
		if (!_internalReady)
			return;
		// Only pump and variation states reopen input, using that state's length as the wait.
		if (identifier == pumpTrigger || identifier == variationTrigger) {
			StartCoroutine(EnableInteraction(stateInfo.length));
			_internalReady = false;
		}

		Debug.Log ("Length: " + stateInfo.length + " Name: " + stateInfo.fullPathHash +" I: " + identifier);
	}

	int dialogueProgress = 0;

	// Update is called once per frame
	void Update () {
		if (ended)
			return;

		// Once set, canEnd stays true.
		if (buttonPress >= minAttempts && elapsed > idleToEnd) {
			
			canEnd = true;
		}

		if(canInteract) {
			elapsed += Time.deltaTime;


			// Ending waits until interaction is open again and no line is playing, so the cutscene
			// does not start mid-animation or mid-dialogue.
			if (canEndRead && !talking && canInteract) {
				EndScene ();
				return;
			}



			// A press is checked before the variation timer, so in a frame with both, the pump
			// wins.
			if (PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT)) {
				Pump();
				return;
			}

			if(elapsed > variation) {
				Variation();
				return;
			}

		}

			// Quit input is read even while interaction is blocked by an animation, but only after
			// canEnd.
			if (canEnd && PlayerInput.GetButtonDown (PlayerInput.Buttons.JOURNAL_QUIT)) {
				canEndRead = true;
				return;
			}

			if (canEnd) {
				canEndElapsed += Time.deltaTime;
			}
	}

	private void Pump() {
		foreach(Animator animator in actors) {
			animator.SetTrigger(pumpTrigger);
			// The count is taken before incrementing. With hammerinterval 12, presses where it is
			// 12, 24, and so on set Index 3. Every other press picks 0, 1 or 2, since the upper
			// bound is exclusive.
			if(buttonPress % hammerinterval == 0 && buttonPress > 0)
				animator.SetInteger("Index", 3);
			else
				animator.SetInteger("Index", Random.Range(0, 3));
		}

		buttonPress++;

		canInteract = false;


		//if we're done, let motherspeak
		if (talking == false) {
			// dialogueProgress makes each line play once and in order. While talking is true,
			// neither is checked. So the second line needs more than 28 presses and the first line
			// to have ended.
			if (buttonPress > 14 && dialogueProgress == 0) {
				// OnDialogueEnd clears talking when the line finishes.
				DialogueSystem.PlayDialogue ("stage501_mother_in_game_014",false, false, actors[0].gameObject, OnDialogueEnd);
				talking = true;
				dialogueProgress = 1;
			}

			
			if (buttonPress > 28 && dialogueProgress == 1) {
				DialogueSystem.PlayDialogue ("stage501_mother_in_game_015",false, false, actors[0].gameObject, OnDialogueEnd);
				talking = true;
				dialogueProgress = 2;
			}


			
			
		}
		
	}

	private void Variation() {
		elapsed = 0;
		// Resets the timer and rolls a new wait, then blocks input until the variation animation
		// reports its length.
		variation = Random.Range(variationMin, variationMax);
		canInteract = false;

		foreach (Animator animator in actors) {
			animator.SetInteger("Index", 1);
			animator.SetTrigger(variationTrigger);
		}
	}

	private void OnDialogueEnd() {
		talking = false;
	}


	private void TriggerFade() {
		triggerCount++;

		float fade = (float)triggerCount / triggersToBlack;
		GetTexture().color = Color.Lerp(Color.clear, Color.black, fade);
		if(triggerCount == triggersToBlack) {
			EndScene();
		}

	}

	private void EndScene() {
		RessurectionEndCutscene.Play ();

		// Stops all further Update handling, including a second EndScene.
		ended = true;

		if (revivalMusic != null) {
			StartCoroutine (FadeOutMusic ());
		}
	}
	
	private GUITexture GetTexture()
	{
		if (guiTexture == null) {
			guiTexture = gameObject.AddComponent<GUITexture>();
			gameObject.transform.position = Vector3.zero;
			gameObject.transform.localScale = new Vector3(100, 100, 100);
			guiTexture.texture = new Texture2D(1, 1);
			guiTexture.enabled = false;
			guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
			guiTexture.color = Color.clear;
		}

		return guiTexture;
	}

	/// <summary>
	/// Lowers volume linearly from its starting value to zero over 18 seconds, reaching half at 9
	/// s, then stops the source.
	/// </summary>
	private IEnumerator FadeOutMusic() {
		float startTime = Time.time;
		float startVolume = revivalMusic.volume;
		float fadeDuration = 18;


		while (true) {
			float progress = Mathf.Clamp01((Time.time - startTime) / fadeDuration);
			revivalMusic.volume = startVolume * (1 - progress);
			if (progress >= 1)
				break;
			yield return null;
		}

		revivalMusic.Stop ();

	}
}
