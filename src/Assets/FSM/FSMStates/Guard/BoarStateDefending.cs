/*
 * Implements the boar's guarding state. The boar walks to the point nearest the player and grunts
 * at random intervals. While standing still it stomps when the player is near. It raises attack
 * once the player has been huntable for over a second and is in the house, close, or has sat
 * through three stomps. Movement completion comes back through OnEndMove, which clears moving and
 * shortens the next stomp wait.
 */
using UnityEngine;
using System;
using System.Collections;


public class BoarStateDefending : FSMState
{
    private readonly Boar boar;
	
	private bool moving;
	private float stompCountdown = 3;
	private int stompCount = 0;
	private float gruntCooldown = 0;
	private float pathCooldown;

	public bool attack;

    public BoarStateDefending(FSMMachine fsm, Boar boar) 
		: base(fsm)
    {
        this.stateName = "BoarDefending";
		this.boar = boar;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
	    moving = false;
	    attack = false;
	    stompCount = 0;
	    // The first stomp comes 10 s after entering. Later stomps use shorter random waits.
	    ResetStompCountdown(10f, 10f);
	    gruntCooldown = 3f;
	    pathCooldown = 0;

	    UnfabricManager.PlayEvent("BoarScreech", boar.gameObject);

	    yield break;
    }

    protected override void StateUpdate()
    {
	    var playerPosition = boar.PlayerCharacter.transform.position;
	    var distToPlayerV = boar.transform.position - boar.PlayerCharacter.transform.position;
	    var distToPlayer = distToPlayerV.magnitude;
	    
	    if (boar.PlayerCharacter.Flashlight.ShiningOnObject(boar.transform.position + Vector3.up))
	    {
		    // A flashlight on the boar makes the player count as 2 units closer, for both the
		    // stomp and the attack checks.
		    distToPlayer -= 2;
	    }

	    var distToGuardPoint = Vector3.ProjectOnPlane(boar.bestGuardPoint.position - boar.transform.position, Vector3.up).magnitude;

		// Lock-on holds while the boar stands still, and during the first 3 s even while moving.
		boar.Movement.behaviourOptions.lockOn = !moving || GetTimeInState() < 3 ;

	    // Sprint grows with distance to the point: 11 units gives 0.3, the cap. The time limit
	    // ramps this in over the first 6 s in the state.
	    float thisSprintWeight = Mathf.Clamp((distToGuardPoint - 5) * 0.05f, 0f, 0.3f);
		boar.SprintWeight = Mathf.Min(thisSprintWeight, GetTimeInState() * 0.05f);

		gruntCooldown -= Time.deltaTime;
	    if (gruntCooldown < 0)
	    {
		    UnfabricManager.PlayEvent("BoarGrunt", boar.gameObject);
		    gruntCooldown = UnityEngine.Random.Range(0.3f, 1.8f);
	    }

	    pathCooldown -= Time.deltaTime;
	    // Only one move is in flight at a time. moving stays true until OnEndMove runs, and a new
	    // path is requested at most once per second.
	    if (distToGuardPoint > 1.5f && !moving && pathCooldown <= 0)
	    {
		    moving = true;
		    boar.MoveTo(boar.bestGuardPoint.position, 1f, 0f, OnEndMove, false);
		    pathCooldown = 1f;
	    }

	    if (!moving)
	    {
		    stompCountdown -= Time.deltaTime;
	    }

	    if (!moving && stompCountdown <= 0f && distToPlayer <= boar.aggresiveRange)
	    {
		    stompCount++;
		    boar.TriggerStomp();
		    ResetStompCountdown(3f, 7f);
	    }

	    if (boar.playerIsHuntable.TimeTrueFor > 1f)
	    {
		    // Three stomps here trigger the attack even when the player is out of range, because
		    // stompCount only resets on entry.
		    if (boar.playerInsideMyHouse.IsTrue || distToPlayer < boar.attackRange || stompCount >= 3)
		    {
			    attack = true;
		    }
	    }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }


	
	private void OnEndMove(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
	{
		moving = false;
		// After arriving, the boar waits 1–3 s before stomping instead of the longer post-stomp
		// wait, and its movement is zeroed.
		ResetStompCountdown(1f, 3f);
		boar.SetMovement(Vector3.zero, 0f, 0f);
	}

	private void ResetStompCountdown(float minTime, float maxTime)
	{
		stompCountdown = UnityEngine.Random.Range(minTime, maxTime);
	}
}
