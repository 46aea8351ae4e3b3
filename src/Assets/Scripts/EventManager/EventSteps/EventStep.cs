/*
 * Holds the serialised settings of one step played by EventPlay, with one shared set of fields
 * that each step type reads only in part. EventActionType is the stored type, and because Unity
 * serialises enums by number, reordering or inserting members changes what saved steps mean.
 * DisplayType is a reordered subset of the types offered for display, and GetOrderedType and
 * GetRawType convert indices between the two.
 */
using UnityEngine;

[System.Serializable]
public class EventStep {
    /// <summary>
    /// Declaration order here is the display order; five action types have no entry.
    /// </summary>
    public enum DisplayType {
		WAIT,
 		OBJECT_ENABLE,
 		OBJECT_DISABLE,
 		VARIABLE_SET,
 		VARIABLE_ADD,
 		PLAY_DIALOGUE,
 		AUDIO_PLAY_FABRIC,
		AUDIO_STOP_FABRIC,
    	AUDIO_PLAY,
 		CAMERA_SHAKE,
		BLACK_SCREEN,
		ANIMATOR_TRIGGER,
 		SCENE_ANIMATION_PLAY,
 		TRANSFORM_SET,
 		BEHAVIOUR_ENABLE,
		SET_KINEMATIC,
 		APPLY_FORCE,
 		SEND_MESSAGE,
 	};

 	public enum EventActionType 
 	{
		WAIT,
		PLAY_DIALOGUE,
		ACTOR_WALK_TO_OBJECT,
		ACTOR_LOOK_AT_OBJECT,
		OBJECT_ENABLE,
		OBJECT_DISABLE,
		OBJECT_ANIMATION_PLAY,
		CAMERA_SHAKE,
		CAMERA_DRAWN_TO_OBJECT,
		CAMERA_RIDE_OBJECT,
		AUDIO_PLAY,
		AUDIO_PLAY_FABRIC,
		VARIABLE_SET,
		VARIABLE_ADD,
		SEND_MESSAGE,
		FEAR_INDUCE,
		ANIMATOR_TRIGGER,
		SET_KINEMATIC,
		APPLY_FORCE,
		AUDIO_STOP_FABRIC,
		BEHAVIOUR_ENABLE,
		BLACK_SCREEN,
		TRANSFORM_SET,
	}

	public enum EventProgressMethod
	{
		TIMED,
		WAIT_FOR_PREVIOUS_EVENT_TO_FINISH,
	}

	/// <summary>
	/// TIMED waits timedWaitBeforeStep seconds after the previous step starts;
	/// WAIT_FOR_PREVIOUS_EVENT_TO_FINISH waits until that step has finished.
	/// </summary>
	public EventProgressMethod whenToTriggerStep;
	public float timedWaitBeforeStep;

	//For animation.
	public EventActionType typeOfEvent = EventActionType.PLAY_DIALOGUE;
	/// <summary>
	/// Target of most step types: activated or deactivated, animated, sent messages, used as
	/// dialogue or audio emitter, as shake origin, and as the point a force pushes away from.
	/// </summary>
	public GameObject objectToManipulate;
	public bool lookWithFlashlightToo;
	/// <summary>
	/// Also the BLACK_SCREEN fade time; below 0.01 a camera shake becomes a single impact.
	/// </summary>
	public float durationWhereApplicable = 1f; //e.g. for camera shake.

	//For queuing dialogue.
	public string queueDialogue;
	/// <summary>
	/// Passed to the dialogue system in two argument positions.
	/// </summary>
	public bool tapeDialogue;

	//For camera shake.
	public float range = 30; //for camera shake.
	public float cameraShakeAmount;

	//for looking at an object with camera.
	public float cameraDrawnToObject; //-1 to 1.

	//For animation.
	public AnimationClip animationToPlay;
	public bool cameraAnimateWithObject;

	//For non-VO noises.
	public AudioSource aSource;
	/// <summary>
	/// Replaces the clip on aSource when set; otherwise the source's own clip plays.
	/// </summary>
	public AudioClip audioToPlay;
	/// <summary>
	/// Read only by PLAY_DIALOGUE steps.
	/// </summary>
	public float audioVolume = 1f;
	public string audioEventName = "";

	//For setting/adding to a variable.
	public string variableName;
	/// <summary>
	/// Value stored by VARIABLE_SET or added by VARIABLE_ADD.
	/// </summary>
	public int variableValue;

	public string magicWord;

	//For enemy fear amplification.
	public float fearAmount;
	public float fearAllowFadeIn = 1f;

	public string animatorTrigger;

	/// <summary>
	/// When set, EventPlay.Start puts the target in the opposite of this step's result before the
	/// event plays.
	/// </summary>
	public bool xableOnAwake;

	//For setkinematic.
	public Rigidbody rigidbody;
	/// <summary>
	/// Target of SET_KINEMATIC and APPLY_FORCE steps.
	/// </summary>
	public bool setKinematic;
	public float forceStrength = 10f;

	//For disabling and enabling behaviours
	public string behaviourName;
	public bool disableBehaviour;

	/// <summary>
	/// Fade target for BLACK_SCREEN steps.
	/// </summary>
	public float blackness = 1f;


	public Transform transformToCopy;
	public bool copyPosition = true;
	public bool copyRotation = true;

	/// <summary>
	/// Runtime flag, reset when the sequence reaches this step and set when the step finishes.
	/// </summary>
	public bool finishedPlaying;
	
	public DisplayType tempOrderedType;


	/// <summary>
	/// Maps a stored EventActionType index to its display entry; for example, 6
	/// (OBJECT_ANIMATION_PLAY) gives SCENE_ANIMATION_PLAY. Types with no display entry and
	/// out-of-range indices give WAIT, so converting back turns them into WAIT.
	/// </summary>
	public static DisplayType GetOrderedType(int index)
	{
		switch(((EventActionType)index))
		{
		case EventActionType.WAIT:
			return DisplayType.WAIT;
		
		case EventActionType.PLAY_DIALOGUE:
			return DisplayType.PLAY_DIALOGUE;
			
		case EventActionType.ACTOR_WALK_TO_OBJECT:
			return DisplayType.WAIT;
			
		case EventActionType.ACTOR_LOOK_AT_OBJECT:
			return DisplayType.WAIT;
			
		case EventActionType.OBJECT_ENABLE:
			return DisplayType.OBJECT_ENABLE;
			
		case EventActionType.OBJECT_DISABLE:
			return DisplayType.OBJECT_DISABLE;
			
		case EventActionType.OBJECT_ANIMATION_PLAY:
			return DisplayType.SCENE_ANIMATION_PLAY;
			
		case EventActionType.CAMERA_SHAKE:
			return DisplayType.CAMERA_SHAKE;

		case EventActionType.CAMERA_DRAWN_TO_OBJECT:
			return DisplayType.WAIT;
			
		case EventActionType.CAMERA_RIDE_OBJECT:
			return DisplayType.WAIT;
			
		case EventActionType.AUDIO_PLAY:
			return DisplayType.AUDIO_PLAY;
		
		case EventActionType.AUDIO_PLAY_FABRIC:
			return DisplayType.AUDIO_PLAY_FABRIC;
		
		case EventActionType.AUDIO_STOP_FABRIC:
			return DisplayType.AUDIO_STOP_FABRIC;

		case EventActionType.VARIABLE_SET:
			return DisplayType.VARIABLE_SET;
			
		case EventActionType.VARIABLE_ADD:
			return DisplayType.VARIABLE_ADD;
			
		case EventActionType.SEND_MESSAGE:
			return DisplayType.SEND_MESSAGE;			
			
		case EventActionType.FEAR_INDUCE:
			return DisplayType.WAIT;	

		case EventActionType.ANIMATOR_TRIGGER:
			return DisplayType.ANIMATOR_TRIGGER;
		
		case EventActionType.SET_KINEMATIC:
			return DisplayType.SET_KINEMATIC;
		
		case EventActionType.APPLY_FORCE:
			return DisplayType.APPLY_FORCE;
		
		case EventActionType.BEHAVIOUR_ENABLE:
			return DisplayType.BEHAVIOUR_ENABLE;
		
		case EventActionType.BLACK_SCREEN:
			return DisplayType.BLACK_SCREEN;
		
		case EventActionType.TRANSFORM_SET:
			return DisplayType.TRANSFORM_SET;

		default:
			break;
		}
		return DisplayType.WAIT;
	}

	/// <summary>
	/// Inverse of GetOrderedType for display indices; for example, 12 (SCENE_ANIMATION_PLAY) gives
	/// OBJECT_ANIMATION_PLAY. Unknown indices give WAIT.
	/// </summary>
	public static EventActionType GetRawType(int index)
	{
		switch((DisplayType)index)
		{
		case DisplayType.WAIT:
			return EventActionType.WAIT;
		
		case DisplayType.PLAY_DIALOGUE:
			return EventActionType.PLAY_DIALOGUE;
			
		case DisplayType.OBJECT_ENABLE:
			return EventActionType.OBJECT_ENABLE;
			
		case DisplayType.OBJECT_DISABLE:
			return EventActionType.OBJECT_DISABLE;
			
		case DisplayType.SCENE_ANIMATION_PLAY:
			return EventActionType.OBJECT_ANIMATION_PLAY;
			
		case DisplayType.CAMERA_SHAKE:
			return EventActionType.CAMERA_SHAKE;
			
		case DisplayType.AUDIO_PLAY:
			return EventActionType.AUDIO_PLAY;
		
		case DisplayType.AUDIO_PLAY_FABRIC:
			return EventActionType.AUDIO_PLAY_FABRIC;
		
		case DisplayType.AUDIO_STOP_FABRIC:
			return EventActionType.AUDIO_STOP_FABRIC;
			
		case DisplayType.VARIABLE_SET:
			return EventActionType.VARIABLE_SET;
			
		case DisplayType.VARIABLE_ADD:
			return EventActionType.VARIABLE_ADD;
			
		case DisplayType.SEND_MESSAGE:
			return EventActionType.SEND_MESSAGE;			
		
		case DisplayType.ANIMATOR_TRIGGER:
			return EventActionType.ANIMATOR_TRIGGER;
		
		case DisplayType.SET_KINEMATIC:
			return EventActionType.SET_KINEMATIC;
		
		case DisplayType.APPLY_FORCE:
			return EventActionType.APPLY_FORCE;
		
		case DisplayType.BEHAVIOUR_ENABLE:
			return EventActionType.BEHAVIOUR_ENABLE;
		
		case DisplayType.BLACK_SCREEN:
			return EventActionType.BLACK_SCREEN;
		
		case DisplayType.TRANSFORM_SET:
			return EventActionType.TRANSFORM_SET;

		default:
			break;
		}
		return EventActionType.WAIT;
	}
}
