/*
 * Wires the boar's three states into an FSMMachine, reusing one already on the object or adding
 * one. Idle goes to defending when the boar is woken. Defending goes to attack when the boar wants
 * to attack and the player is not in a safe zone. Attack falls back to defending unless the player
 * was killed.
 */
using UnityEngine;


public class BoarFSM
{
	public static FSMMachine CreateBoarMachine(Boar boar)
	{
		var boarMachine = boar.GetComponent<FSMMachine>();
		if (boarMachine == null) boarMachine = boar.gameObject.AddComponent<FSMMachine>();
		var sleep = new BoarIdle(boarMachine, boar);
		var defend = new BoarStateDefending(boarMachine, boar);
		var attack = new BoarAttack(boarMachine, boar);
		
	    //To Wait
		var t1 = new CharacterTransition(boarMachine, sleep, defend, false, boar);
		t1.SetDelegates(null, delegate
		{
			return sleep.hasBeenWoken;
		});

	    //To Kill
	    var t2 = new CharacterTransition(boarMachine, defend, attack, false, boar);
	    t2.SetDelegates(null, delegate
		{
			return defend.attack && !(GlobalVariables.Instance.GetValue("PlayerInSafeZone") > 0);
		});

	    //Back To Defend
	    var t3 = new CharacterTransition(boarMachine, attack, defend, false, boar);
		t3.SetDelegates(null, delegate
		{
			// The boar returns to defending if it becomes safe again, if the player reaches a safe
			// zone, or if the player has not been huntable for over a second.
			return !attack.killedPlayer && (attack.safeAgain || GlobalVariables.Instance.GetValue("PlayerInSafeZone") > 0 || boar.playerIsHuntable.TimeSinceTrue > 1f);
		});

		return boarMachine;
	}
}
