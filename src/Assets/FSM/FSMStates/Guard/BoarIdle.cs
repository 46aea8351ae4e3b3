/*
 * Implements the boar's sleeping state. Each frame it keeps lock-on and head tracking off and
 * marks the boar woken once the player comes within aggresiveRange. On exit it waits for Emerge to
 * finish its 1.5 s head-tracking fade.
 */
using UnityEngine;
using System.Collections;


public class BoarIdle : FSMState
{
    private readonly Boar boar;

	public bool hasBeenWoken;
    
    public BoarIdle(FSMMachine fsm, Boar boar) 
		: base(fsm)
    {
        this.stateName = "Idle";
        this.boar = boar;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
	    hasBeenWoken = false;
	    yield break;
    }

    protected override void StateUpdate()
    {
	    boar.Movement.behaviourOptions.lockOn = false;
	    boar.LookAtIk.solver.IKPositionWeight = 0;
	    // Recomputed every frame, so it stays true only while the player remains inside the range.
	    hasBeenWoken = (boar.transform.position - boar.PlayerCharacter.transform.position).magnitude < boar.aggresiveRange;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
	    yield return boar.StartCoroutine(boar.Emerge());
    }
}
