/*
 * Implements the boar's chase-and-kill state. On entry it screams and locks on to the player. Each
 * frame it keeps a screech playing, charges or paths toward the player, and kills the player once
 * the player stands near a point a few units in front of the boar. It sets safeAgain when the
 * player has moved well away. BoarFSM reads safeAgain and killedPlayer to leave this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BoarAttack : FSMState
{
	private Boar boar;

    public bool safeAgain;
    public bool killedPlayer;
    private float pathCooldown;

	public BoarAttack(FSMMachine fsm, Boar boar)
		: base(fsm)
	{
		this.stateName = "Attack";
		this.boar = boar;
	}

	protected override IEnumerator EnterStateCoroutine()
	{
		safeAgain = false;
		UnfabricManager.PlayEvent("BoarScream", boar.gameObject);
		boar.Movement.behaviourOptions.lockOn = true;
		yield break;
	}

    protected override void StateUpdate()
    {
	    var dist = (boar.transform.position - boar.PlayerCharacter.transform.position).magnitude;
	    var guardDist = (boar.bestGuardPoint.position - boar.PlayerCharacter.transform.position).magnitude;

	    // With attackRange 7 and aggresiveRange 14, safeAgain needs the boar more than 10.5 units
	    // away, the player more than 28 from the chosen point, and the player out of the house for
	    // over 5 s.
	    if (dist > boar.attackRange * 1.5f && guardDist > boar.aggresiveRange * 2 && boar.playerInsideMyHouse.TimeSinceTrue > 5)
	    {
		    safeAgain = true;
	    }


	    // A new screech starts only when neither the entry scream nor a previous screech is still
	    // playing, so the sounds chain without overlapping.
	    if (!UnfabricManager.IsEventActive("BoarScreech", boar.gameObject) && !UnfabricManager.IsEventActive("BoarScream", boar.gameObject) && !killedPlayer)
	    {
		    UnfabricManager.PlayEvent("BoarScreech", boar.gameObject);
	    }

	    pathCooldown -= Time.deltaTime;
	    if (!killedPlayer)
	    {
		    // A chargable player is steered at directly every frame. Otherwise a path to one unit
		    // in front of the player is requested at most once per second.
		    if (boar.playerChargable.IsTrue)
		    {
			    boar.SetMovement((boar.PlayerCharacter.transform.position - boar.transform.position).normalized, 1f, 0f);
		    }
		    else if (pathCooldown <= 0)
		    {
			    boar.MoveTo(boar.PlayerCharacter.transform.position + boar.PlayerCharacter.transform.forward, 1f, 1f, null, false);
			    pathCooldown = 1f;
		    }
	    }

	    // The kill test uses horizontal distance only. With killDistInFront 3, the player must be
	    // within 1.5 of the point 3 units ahead of the boar.
	    Vector3 killPoint = (boar.transform.position + boar.transform.forward * boar.killDistInFront);
		var killDist = Vector3.ProjectOnPlane(killPoint - boar.PlayerCharacter.transform.position, Vector3.up).magnitude;

	    if (!killedPlayer && killDist < 1.5f && !GameManager.Instance.PlayerOccupied)
	    {
		    // This flag is not cleared on entry. Once it is set, chasing and screeching stop and
		    // the transition back to defending can no longer fire.
		    killedPlayer = true;
		    boar.PlayerCharacter.SendMessage("Die", 5f);
		    
		    UnfabricManager.PlayEvent("DeathFromBoar", null);
		    UnfabricManager.PlayEvent("DeathMusic", null);

		    AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_BOAR);
	    }
    }

	protected override IEnumerator ExitStateCoroutine()
	{
		CameraShake.AddImpactShake(2f, 10f, boar.transform.position);

		yield break;
	}
}
