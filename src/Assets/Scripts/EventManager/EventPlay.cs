/*
 * Runs a scripted sequence of steps once a set of trigger requirements has held long enough.
 * Update polls RequirementsFulfilled, which checks each requirement through CheckRequirement and
 * records the result on it; after the hold time and cooldown it calls TriggerEvent, which starts
 * EventCoroutine. That coroutine walks the steps in order, honouring each step's delay or its wait
 * on the previous step, and starts each step as its own PlaySingleEvent coroutine. For interact
 * requirements, Update and CheckRequirement set flags that OnGUI reads to fade a button prompt
 * with a description in and out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EventPlay : MonoBehaviour {
	/// <summary>
	/// Mandatory entries must all hold; optional ones only count toward optionalsRequired. Update
	/// never triggers with an empty list, since RequirementsFulfilled returns false for it.
	/// </summary>
	public List<EventTriggerRequirement> requirements;
	public int optionalsRequired;
	/// <summary>
	/// Seconds the requirements must hold continuously before the event fires; 0 fires on the first
	/// frame they hold.
	/// </summary>
	public float secondsToTrigger;
	/// <summary>
	/// Minimum seconds after the last trigger before requirements are polled again. timeTriggered
	/// starts at 0, so Update cannot fire anything until Time.time exceeds this value.
	/// </summary>
	public float triggerCooldown = 1f;

	public bool repeatable;

	public List<EventStep> eventsToPlay;

	/// <summary>
	/// Set by TriggerEvent and InstantFakePlay; once set, a non-repeatable event is not started
	/// again.
	/// </summary>
	public bool triggered;

	private float timeTriggered;

	/// <summary>
	/// True from TriggerEvent until EventCoroutine has started its last step or AbortEvent stops
	/// it; forked steps may still be running after it turns false.
	/// </summary>
	public bool isPlaying;

	/// <summary>
	/// Handle of the running sequence; while non-null, Update does not poll or trigger.
	/// </summary>
	private Coroutine activeEventCoroutine;
	
	/// <summary>
	/// Seconds the requirements have held across an unbroken run of polled frames.
	/// </summary>
	private float reqsFulfilledFor;

	/// <summary>
	/// displayInteractButton means an actor is near and the camera sees the object;
	/// closeEnoughToButtonInteract means that actor also faces it. Update clears both,
	/// CheckRequirement may set them, and OnGUI reads them.
	/// </summary>
	private bool displayInteractButton;
	private bool closeEnoughToButtonInteract;
	/// <summary>
	/// True when every requirement other than ACTOR_INTERACT held on the last check; gates both the
	/// interact check and the prompt.
	/// </summary>
	private bool fulfilledExceptInteract;

	/// <summary>
	/// Objects currently inside this trigger. An object entering twice is listed twice, and each
	/// exit removes one entry.
	/// </summary>
	private List<GameObject> actorsInTriggerZone = new List<GameObject>();

	public InteractionDescription.DescriptionTypes interactionDescription;

	private float buttonOpacity;
	/// <summary>
	/// Shared by all instances and loaded by the first Start that finds them unset.
	/// </summary>
	private static Texture2D buttonTexGamepad = null;
	private static Texture2D buttonTexKeyboard;
	private static GUIStyle interactTextStyle;

	public void Start() {
		// Forces the collider into trigger mode so that OnTriggerEnter and OnTriggerExit fire
		// instead of the collider blocking movement.
		gameObject.layer = LayersAndTags.EventLayer_Layer;
		if(gameObject.GetComponent<Collider>() != null) {
			gameObject.GetComponent<Collider>().isTrigger = true;
		}

		//go through objects to hide/show them.
		for(int i=0; i<eventsToPlay.Count; i++) {
			EventStep thisE = eventsToPlay[i];
			// Steps flagged xableOnAwake start in the opposite of the state the step will apply,
			// so the step has a visible effect. For example, an object to enable begins inactive,
			// and a rigidbody to make kinematic begins non-kinematic.
			if(thisE.xableOnAwake)
				switch (thisE.typeOfEvent) {
				case EventStep.EventActionType.OBJECT_ENABLE:
					thisE.objectToManipulate.SetActive(false);
					break;
					
				case EventStep.EventActionType.OBJECT_DISABLE:
					thisE.objectToManipulate.SetActive(true);
					break;

				case EventStep.EventActionType.SET_KINEMATIC:
					thisE.rigidbody.isKinematic = !thisE.setKinematic;
					break;
				
				default:
					break;
				}
		}

		if(buttonTexGamepad == null) {
			buttonTexGamepad = Resources.Load<Texture2D>("Textures/Interaction_Button");
		}
		if(buttonTexKeyboard == null) {
			buttonTexKeyboard = Resources.Load<Texture2D>("Textures/Interaction_Button_E");
		}
		if(interactTextStyle == null) {
			interactTextStyle = new GUIStyle();
			interactTextStyle.font = Resources.Load<Font>("Fonts/Ikaros");
			interactTextStyle.alignment = TextAnchor.MiddleLeft;
			interactTextStyle.wordWrap = false;
			interactTextStyle.normal.textColor = Color.white;
			interactTextStyle.fontSize = 20;
		}
	}

	public void Update() {
		// Cleared every frame before the interact check may set them again, so the prompt only
		// shows while that check keeps succeeding.
		displayInteractButton = false;
		closeEnoughToButtonInteract = false;
		//if Requirements is met for 'secondsToTrigger', Trigger this Event.
		if((!triggered || repeatable)) {
			// Requirements are neither polled nor timed while a sequence runs or the cooldown
			// lasts.
			if(activeEventCoroutine == null && Time.time - timeTriggered > triggerCooldown) {
				if(RequirementsFulfilled()) {
					// The check comes before adding deltaTime. With secondsToTrigger 0.5 and 0.1 s
					// frames, the sixth fulfilled frame fires (timer 0.5 at its start), within
					// float rounding. After firing, the timer restarts at this frame's deltaTime.
					if(reqsFulfilledFor >= secondsToTrigger) {
						TriggerEvent();
						reqsFulfilledFor = 0;
					}
					reqsFulfilledFor += Time.deltaTime;
				}
				else {
					// A single failing frame restarts the whole wait.
					reqsFulfilledFor = 0;
				}
			}
		}

		// Reads fulfilledLastCheck from the latest RequirementsFulfilled call, which may be from
		// an earlier frame if polling was paused. The loop breaks at the first failing
		// non-interact requirement; reaching the last index sets the flag, and an empty list
		// leaves it false.
		fulfilledExceptInteract = false;
		for(int i=0; i<requirements.Count; i++) {
			if(!requirements[i].fulfilledLastCheck && requirements[i].requirementType != EventTriggerRequirement.RequirementType.ACTOR_INTERACT) {
				break;
			}
			if(i == requirements.Count - 1) {
				fulfilledExceptInteract = true;
			}
		}
	}

	public void OnGUI() {
		float deltaTime = Time.deltaTime;
		if(displayInteractButton && fulfilledExceptInteract) {
			// Without a close, facing actor, the prompt eases toward a faint 0.1. With one, it
			// pulses between 0.5 and 1.1 alpha over a 2 s period, and Lerp at rate deltaTime*2
			// smooths the change. When hidden, it fades out at 1 per second.
			float opacityTarget = 0.1f;
			if(closeEnoughToButtonInteract) {
				opacityTarget = 0.8f - Mathf.Sin(Time.timeSinceLevelLoad * Mathf.PI) * 0.3f;
			}
			buttonOpacity = Mathf.Lerp(buttonOpacity, opacityTarget, deltaTime*2f);
		} else {
			buttonOpacity = Mathf.Clamp01(buttonOpacity - deltaTime);
		}

		if(buttonOpacity > 0) {
			Vector3 worldPos = Camera.main.WorldToScreenPoint(transform.position);
			Vector3 cameraToObject = Camera.main.transform.position - transform.position;
			// Scale shrinks with camera distance d: 1.0 at d ≤ 2 and 0.6 at d ≥ 6. For example, d
			// = 4 gives 0.8, which at a 1080 px screen height makes an icon of 1080*0.07*0.8 ≈ 60
			// px.
			float scaleFactor = 0.6f + Mathf.Clamp((6 - cameraToObject.magnitude) * 0.1f, 0f, 0.4f);
			float iconSize = Screen.height * 0.07f * scaleFactor;
			// Screen y is flipped because WorldToScreenPoint measures from the bottom while GUI
			// rects measure from the top; the icon is centred on the projected point.
			Rect buttonRect = new Rect((int)(worldPos.x - iconSize*0.5f), (int)(Screen.height - worldPos.y - iconSize*0.5f), (int)iconSize, (int)iconSize);

		
			Color origColor = GUI.color;
			// Alpha is also scaled by the distance factor, so far prompts are fainter.
			GUI.color = new Color(1, 1, 1, buttonOpacity * scaleFactor);
			if(PlayerInput.lastInputDevice == PlayerInput.Devices.GAMEPAD) {
				GUI.DrawTexture(buttonRect, buttonTexGamepad, ScaleMode.ScaleToFit);
			} else {
				GUI.DrawTexture(buttonRect, buttonTexKeyboard, ScaleMode.ScaleToFit);
			}	
			// The shared style is rewritten on each call with this instance's colour and size.
			interactTextStyle.normal.textColor = GUI.color;
			interactTextStyle.fontSize = (int)(iconSize * 0.4f);

			// The label sits right of the icon in a wide rect, so the unwrapped description is not
			// clipped.
			Rect textRect = new Rect(buttonRect.x + buttonRect.width * 1f, buttonRect.y, 1000f, buttonRect.height);
			GUI.Label(textRect,InteractionDescription.GetDescription(interactionDescription), interactTextStyle);

			// Restores the global GUI colour so that other OnGUI drawing is unaffected.
			GUI.color = origColor;
		}
	}

	public void OnTriggerEnter(Collider col) {
		actorsInTriggerZone.Add(col.gameObject);
	}
	
	public void OnTriggerExit(Collider col) {
		actorsInTriggerZone.Remove(col.gameObject);
	}

	//return whether conditions are met to trigger this event.
	public bool RequirementsFulfilled() {
		// Every requirement is checked with no early exit, so fulfilledLastCheck and the prompt
		// flags are refreshed for all of them. Example: with one met mandatory and three optionals
		// of which two are met, the result is true for optionalsRequired 2 and false for 3. An
		// unmet optional never blocks.
		bool requirementsAllFulfilled = requirements.Count > 0;
		int optionalsFulfilled = 0;

		for(int i=0; i<requirements.Count; i++) {
			bool thisReqFulfilled = CheckRequirement(requirements[i]);
			requirements[i].fulfilledLastCheck = thisReqFulfilled;
			if(requirements[i].optional && thisReqFulfilled)
			{
				optionalsFulfilled ++;
			}
			else if(!requirements[i].optional && !thisReqFulfilled) {
				requirementsAllFulfilled = false;
			}
		}
		
		if(requirementsAllFulfilled && optionalsFulfilled >= optionalsRequired) {
			return true;
		}
		return false;
	}



	//return requirement met or not.
	private bool CheckRequirement(EventTriggerRequirement req) {
		// Dispatches on requirement type. A GLOBAL_VARIABLE with no matching evaluation method, or
		// an unhandled type, falls through to the error log and counts as unmet.
		if(req.requirementType == EventTriggerRequirement.RequirementType.GLOBAL_VARIABLE)
		{
			int varValue = GlobalVariables.Instance.GetValue(req.variableName);
			if(req.evaluationMethod == EventTriggerRequirement.GVEvaluate.EQUALS) {
				return varValue == req.variableValue;
			}
			else if(req.evaluationMethod == EventTriggerRequirement.GVEvaluate.GREATER_THAN) {
				return varValue > req.variableValue;
			}
			else if(req.evaluationMethod == EventTriggerRequirement.GVEvaluate.LESS_THAN) {
				return varValue < req.variableValue;
			}
		}
		else if (req.requirementType == EventTriggerRequirement.RequirementType.ACTOR_IN_TRIGGER_ZONE) {
			// Every listed actor must be inside the zone, compared by reference; an empty actor
			// list counts as unmet.
			if (req.Actors.Count <= 0) {
				return false;
			}
			for (int i=0; i<req.Actors.Count; i++) {
				if(!actorsInTriggerZone.Exists(x => x == req.Actors[i])) {
					return false;
				}
			}
			return true;
		}
		else if(req.requirementType == EventTriggerRequirement.RequirementType.ACTOR_INTERACT) {
			// Interaction only counts once all other requirements held on the last check and the
			// player is not occupied.
			if(!fulfilledExceptInteract || GameManager.Instance.PlayerOccupied){
				return false;
			}
			Transform cam = Camera.main.transform;
			Vector3 buttonPos = transform.position;
			Vector3 camToButton = buttonPos - cam.position;
			
			for (int i=0; i<req.Actors.Count; i++) {
				Vector3 actorToButton = buttonPos - req.Actors[i].transform.position;
				// An actor must be within 3 units (squared 9), and the camera must aim within
				// about 32 degrees of the object (cosine 0.85).
				if(actorToButton.sqrMagnitude <= 9f && Vector3.Dot(camToButton.normalized, cam.forward) >= 0.85f) {
					LayerMask mask = LayersAndTags.AllSeeableLayers_Mask;					
					// A ray from the object back to the camera over their full distance must hit
					// nothing on the seeable layers; otherwise the prompt stays hidden.
					if(!Physics.Raycast(buttonPos, -camToButton, camToButton.magnitude, mask)) {
						displayInteractButton = true;
						// Facing is judged on horizontal directions only; dot 0.2 lets the actor
						// face up to about 78 degrees away from the object.
						if(actorToButton.sqrMagnitude <= 9f && Vector3.Dot(Vector3.ProjectOnPlane(req.Actors[i].transform.forward, Vector3.up).normalized, 
						                                                   Vector3.ProjectOnPlane(actorToButton ,Vector3.up).normalized) >= 0.2f) {
							closeEnoughToButtonInteract = true;
							// Returns true only on the frame the interact button goes down;
							// clearing the flags hides the prompt at once.
							if(PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT)) {
								displayInteractButton = false;
								closeEnoughToButtonInteract = false;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		else if(req.requirementType == EventTriggerRequirement.RequirementType.CAMERA_LOOK_AT) {
			// With the defaults of 70 and 0.97, the object must be within 70 units and about 14
			// degrees of the view centre.
			Transform cam = Camera.main.transform;
			Vector3 camToTarget = transform.position - cam.position;
			if(camToTarget.sqrMagnitude <= req.lookAtDistance*req.lookAtDistance && 
			   Vector3.Dot(camToTarget.normalized, cam.forward) >= req.lookAtCos) {
				LayerMask mask = LayersAndTags.Terrain_Mask | LayersAndTags.GraphicsCollider_Mask | LayersAndTags.PhysicsAndGraphicsCollider_Mask;
				// The line-of-sight ray stops 0.3 units before the object's position, so geometry
				// right at that point does not count as blocking.
				if(!Physics.Raycast(cam.position, camToTarget, camToTarget.magnitude - 0.3f, mask)) {
					return true;
				}
			}
			return false;
		}
		Debug.LogError("All has failed.");
		return false;
	}

	public void TriggerEvent() {
		// Re-checks the repeat rule so that outside callers cannot replay a finished one-shot
		// event; timeTriggered starts the cooldown.
		if(!triggered || repeatable) {
			triggered = true;
			isPlaying = true;
			timeTriggered = Time.time;
			StartEventCoroutine();
		}
	}

	public void AbortEvent()
	{
		// Stops only the sequencing coroutine. Steps it already forked keep running, and later
		// steps never start.
		if(activeEventCoroutine != null) {
			StopCoroutine(activeEventCoroutine);
			activeEventCoroutine = null;
			isPlaying = false;
		}
	}

	private void StartEventCoroutine()
	{
		if(activeEventCoroutine == null)
		{
			// StartCoroutine runs EventCoroutine up to its first yield. If every step starts
			// without yielding, the coroutine has already cleared the handle and isPlaying before
			// this assignment, so the stale handle is dropped on the next line.
			activeEventCoroutine = StartCoroutine(EventCoroutine());
			if(!isPlaying) activeEventCoroutine = null;
		}
	}

	private IEnumerator EventCoroutine()
	{
		for(int i = 0; i < eventsToPlay.Count; i++)
		{
			EventStep currentStep = eventsToPlay[i];
			// Reset on reaching the step, so a later WAIT_FOR_PREVIOUS_EVENT_TO_FINISH step never
			// sees a flag left from an earlier playthrough.
			currentStep.finishedPlaying = false;
			if(currentStep.whenToTriggerStep == EventStep.EventProgressMethod.TIMED)
			{
				// TIMED delays count from when the previous step started, not finished. Delays of
				// 1 and 2 s therefore start steps 1 s and 3 s after the trigger.
				if(currentStep.timedWaitBeforeStep > 0)
				{
					yield return new WaitForSeconds(currentStep.timedWaitBeforeStep);
				}
			}
			else if(currentStep.whenToTriggerStep == EventStep.EventProgressMethod.WAIT_FOR_PREVIOUS_EVENT_TO_FINISH)
			{
				if(i > 0)
				{
					while(!eventsToPlay[i-1].finishedPlaying)
					{
						yield return null;
					}
				}
			}
			
			//FORK PROCESS.
			StartCoroutine(PlaySingleEvent(currentStep));
		}
		// Each step is forked as a separate coroutine, so several can run at once, and some may
		// still be running when these lines clear the sequence state.
		activeEventCoroutine = null;
		isPlaying = false;
	}

	private IEnumerator PlaySingleEvent(EventStep currentStep)
	{
		if(currentStep.typeOfEvent == EventStep.EventActionType.PLAY_DIALOGUE) {
			// Waits until the dialogue request reports finished; a null request ends the step
			// immediately.
			var request = DialogueSystem.PlayDialogue(currentStep.queueDialogue, currentStep.tapeDialogue, currentStep.tapeDialogue, 
			                               currentStep.objectToManipulate, null, currentStep.audioVolume);
			if(request != null)
			{
				while(!request.finished)
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_ENABLE) {
			currentStep.objectToManipulate.SetActive(true);			
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_DISABLE) {
			currentStep.objectToManipulate.SetActive(false);			
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.OBJECT_ANIMATION_PLAY) {
			Animation anim = currentStep.objectToManipulate.GetComponent<Animation>();
			anim.playAutomatically = false;
			anim.AddClip(currentStep.animationToPlay, currentStep.animationToPlay.name);
			AnimationState state = anim.PlayQueued(currentStep.animationToPlay.name);
			state.wrapMode = WrapMode.Once;
			// Waits 98.5% of the clip length (1.97 s for a 2 s clip), then pins the state just
			// before its end.
			yield return new WaitForSeconds(currentStep.animationToPlay.length * 0.985f);
			state.normalizedTime = 0.999f;
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.AUDIO_PLAY)
		{
			currentStep.aSource.priority = 40;
			// Without a clip on the step, the source plays the clip it already holds. The step
			// lasts that clip's length, or ends at once if there is none.
			if(currentStep.audioToPlay != null) {
				currentStep.aSource.clip = currentStep.audioToPlay;
			}
			currentStep.aSource.Play();
			
			if(currentStep.aSource.clip != null)
			{
				yield return new WaitForSeconds(currentStep.aSource.clip.length);
			}
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.AUDIO_PLAY_FABRIC)
		{
			UnfabricPlayProcess process = UnfabricManager.PlayEvent(currentStep.audioEventName, currentStep.objectToManipulate);
			if(process != null)
			{
				while(process.active)
				{
					yield return new WaitForEndOfFrame();
				}
			}

		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.AUDIO_STOP_FABRIC) {
			UnfabricManager.StopEvent(currentStep.audioEventName, currentStep.objectToManipulate);
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.CAMERA_SHAKE) {
			// Durations of at least 0.01 s give a sustained shake at the object's position;
			// shorter values give a single impact shake.
			if(currentStep.durationWhereApplicable >= 0.01f) {
				CameraShake.AddSustainedShake(currentStep.cameraShakeAmount, currentStep.range, 
				                              currentStep.durationWhereApplicable, currentStep.objectToManipulate.transform.position);
			} else {
				CameraShake.AddImpactShake(currentStep.cameraShakeAmount, currentStep.range, 
				                           currentStep.objectToManipulate.transform.position);
			}
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.VARIABLE_SET) {
			GlobalVariables.Instance.SetValue(currentStep.variableName, currentStep.variableValue);
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.VARIABLE_ADD) {
 			int newTotal = GlobalVariables.Instance.GetValue(currentStep.variableName);
 			// Negative stored values are treated as 0 before adding: -3 plus 2 stores 2, while 3
 			// plus 2 stores 5.
 			if(newTotal < 0) {
 				newTotal = 0;
 			}
 			newTotal += currentStep.variableValue;
 			GlobalVariables.Instance.SetValue(currentStep.variableName, newTotal);
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.SEND_MESSAGE) {
			// No receiver is required for the method named by magicWord.
			currentStep.objectToManipulate.SendMessage(currentStep.magicWord, SendMessageOptions.DontRequireReceiver);
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.ANIMATOR_TRIGGER) {
			Animator animator = currentStep.objectToManipulate.GetComponentInChildren<Animator>();
			if(animator != null) {
				animator.SetTrigger(currentStep.animatorTrigger);
			}
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.SET_KINEMATIC) {
			currentStep.rigidbody.isKinematic = currentStep.setKinematic;
			// Also notifies a DoorID on this event object, if one is present.
			DoorID door = GetComponent<DoorID>();
			if (door != null) {
				door.DoorOpened();
			}
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.APPLY_FORCE) {
			// Changes velocity by forceStrength, ignoring mass, along the direction from
			// objectToManipulate to the rigidbody; the default 10 gives 10 units per second.
			currentStep.rigidbody.AddForce(((currentStep.rigidbody.position - currentStep.objectToManipulate.transform.position).normalized) * currentStep.forceStrength, ForceMode.VelocityChange);
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.BEHAVIOUR_ENABLE) {
			if(currentStep.objectToManipulate != null)
			{
				// Looks the component up by its type name; disableBehaviour true switches it off,
				// and false switches it on.
				Behaviour behaviour = (Behaviour)currentStep.objectToManipulate.GetComponent(currentStep.behaviourName);
				if(behaviour != null)
				{
					behaviour.enabled = !currentStep.disableBehaviour;
				}
			}
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.BLACK_SCREEN) {
			// Starts fading the first overlay toward blackness over durationWhereApplicable
			// seconds, without waiting for the fade.
			OverlayImages.Instance.allOverlays[0].Fade(currentStep.blackness, currentStep.durationWhereApplicable);
		}
		else if(currentStep.typeOfEvent == EventStep.EventActionType.TRANSFORM_SET) {
			if(currentStep.copyPosition){
				currentStep.objectToManipulate.transform.position = currentStep.transformToCopy.position;
			}
			if(currentStep.copyRotation){
				currentStep.objectToManipulate.transform.rotation = currentStep.transformToCopy.rotation;
			}
		}
		
		// Types with no branch above, such as WAIT, finish immediately.
		currentStep.finishedPlaying = true;
	}

	/// <summary>
	/// Applies end states without timing: it enables OBJECT_ENABLE targets, jumps animations to
	/// their end and skips every other step type. isPlaying stays false, so IsDonePlaying reports
	/// true right after.
	/// </summary>
	public void InstantFakePlay() {
		for(int i=0; i<eventsToPlay.Count; i++) {
			EventStep thisE = eventsToPlay[i];
			if(thisE.typeOfEvent == EventStep.EventActionType.OBJECT_ENABLE) {
				thisE.objectToManipulate.SetActive(true);
			} else if(thisE.typeOfEvent == EventStep.EventActionType.OBJECT_ANIMATION_PLAY) {
				Animation anim = thisE.objectToManipulate.GetComponent<Animation>();
				anim.playAutomatically = false;

				anim.AddClip(thisE.animationToPlay, thisE.animationToPlay.name);
				AnimationState state = anim.PlayQueued(thisE.animationToPlay.name, QueueMode.PlayNow);
				state.wrapMode = WrapMode.Once;
				state.normalizedTime = 0.999f;
			}
		}
		triggered = true;
	}
	
	public bool IsDonePlaying() {
		// True once triggered and the sequence has started all its steps, was aborted, or was
		// faked.
		if(triggered && !isPlaying) {
			return true;
		}
		return false;
	}

	//waits for the step's duration.
	private IEnumerator LookAtEventProcess(EventStep eventStep) {
		// Polls level time each frame, so a 1 s duration returns about 1 s after the call.
		float timeStarted = Time.timeSinceLevelLoad;
		while(timeStarted + eventStep.durationWhereApplicable > Time.timeSinceLevelLoad) {
			yield return null;
		}
	}
}
