/*
 * Drives a boar character that guards a set of points and reacts to the player. Awake builds and
 * starts the boar's state machine through BoarFSM. Each frame, Update aims the look-at target one
 * unit above the player, picks whichever guard or home point is nearest the player, and raises
 * playerInsideMyHouse when that point is a home point. The state classes read bestGuardPoint, the
 * range fields and these flags to decide when to defend, attack or calm down. Emerge is run as a
 * coroutine when the boar wakes, and fades head tracking in.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using RootMotion.FinalIK;
using UnityEngine;

public class Boar : Character
{
	private Animator animator;

	private FSMMachine fsm;
	public LookAtIK LookAtIk;
	public Transform lookAtTarget;

	public List<Transform> homePoints = new List<Transform>();
	public List<Transform> guardPoints = new List<Transform>();

	public float aggresiveRange = 14;
	public float attackRange = 7f;
	public float backToSleepRange = 60;
	public float killDistInFront = 3;

	public AIFlag playerInsideMyHouse = new AIFlag();
    
	public Transform bestGuardPoint { get; private set; }
	
	protected override void Awake()
	{
		base.Awake();
		animator = GetComponentInChildren<Animator>();
		// Starts as the boar's own transform, so a state that reads it before the first Update
		// still gets a point.
		bestGuardPoint = transform;
		fsm = BoarFSM.CreateBoarMachine(this);
		fsm.StartMachine();

	}

	protected override void Start()
	{
		base.Start();
		// Head tracking starts switched off, and Emerge raises the weight later.
		LookAtIk.solver.IKPositionWeight = 0f;
		LookAtIk.solver.target = lookAtTarget;
		Movement.behaviourOptions.lockOnTarget = lookAtTarget.gameObject;
	}

	protected override void Update()
	{
		base.Update();
		lookAtTarget.position = PlayerCharacter.transform.position + Vector3.up;
		Vector3 playerPosition = PlayerCharacter.transform.position;
		Vector3 distToPlayerV = PlayerCharacter.transform.position - transform.position;
		float distToPlayer = distToPlayerV.magnitude;

		Transform closest = null;
		float closestSqrMag = Mathf.Infinity;

		// Guard points are scanned before home points and the comparison is strict. On a tie the
		// earlier point wins, so a home point is chosen only when it is strictly nearer than every
		// guard point.
		for (int i = 0; i < guardPoints.Count; i++)
		{
			float thisSqrMag = (guardPoints[i].position - playerPosition).sqrMagnitude;
			if (thisSqrMag < closestSqrMag)
			{
				closestSqrMag = thisSqrMag;
				closest = guardPoints[i];
			}
		}
		for (int i = 0; i < homePoints.Count; i++)
		{
			float thisSqrMag = (homePoints[i].position - playerPosition).sqrMagnitude;
			if (thisSqrMag < closestSqrMag)
			{
				closestSqrMag = thisSqrMag;
				closest = homePoints[i];
			}
		}

		bestGuardPoint = closest;
		// True exactly when the nearest point to the player is one of the home points.
		playerInsideMyHouse.IsTrue = homePoints.Contains(bestGuardPoint);
	}

	public void TriggerStomp()
	{
		animator.SetTrigger("Stomp");
	}

	public IEnumerator Emerge()
	{
		animator.SetTrigger("Emerge");
		float startTime = Time.time;
		float fadeTime = 1.5f;

		// The weight rises linearly over 1.5 s, for example 0.5 at 0.75 s. The loop exits just
		// before reaching 1, so the full weight is set after it.
		while (Time.time < startTime + fadeTime)
		{
			float progress = (Time.time - startTime) / fadeTime;
			LookAtIk.solver.IKPositionWeight = progress;
			yield return new WaitForEndOfFrame();
		}

		LookAtIk.solver.IKPositionWeight = 1f;
	}
}
