/*
 * Serialisable description of one trigger condition checked by EventPlay; each requirement type
 * reads only its own fields.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EventTriggerRequirement {
	public bool optional;

	public RequirementType requirementType = RequirementType.ACTOR_IN_TRIGGER_ZONE;

	public List<GameObject> Actors = new List<GameObject>();
	
	public string variableName = "variable name";
	public GVEvaluate evaluationMethod;
	public int variableValue;

	public float lookAtDistance = 70f;
	public float lookAtCos = 0.97f;

	/// <summary>
	/// Runtime result of the latest check; it is not saved.
	/// </summary>
	[System.NonSerialized]
	public bool fulfilledLastCheck;

	public enum RequirementType {
		GLOBAL_VARIABLE,
		ACTOR_IN_TRIGGER_ZONE,
		ACTOR_INTERACT,
		CAMERA_LOOK_AT,
	}

	public enum GVEvaluate {
		EQUALS,
		GREATER_THAN,
		LESS_THAN,
	}

}
