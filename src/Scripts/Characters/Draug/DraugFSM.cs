/*
 * Builds the Draug's state machine on its FSMMachine component, adding the component if it is
 * missing. The machine has idle, follow and attack states, and transitions between them are
 * decided by distance to the player.
 */
using UnityEngine;

public class DraugFSM
{
    public static FSMMachine CreateMachine(Draug draug)
    {
        FSMMachine fsm = draug.GetComponent<FSMMachine>();
        if (fsm == null) fsm = draug.gameObject.AddComponent<FSMMachine>();

        DraugIdle idle = new DraugIdle(fsm, draug);
        DraugFollow follow = new DraugFollow(fsm,draug);
        DraugAttack attack = new DraugAttack(fsm, draug);

        // From either idle or follow, the machine moves to attack once the player is closer than
        // AttackRange.
        FSMTransition.MultipleStateCharacterTransition(fsm,	new System.Collections.Generic.List<FSMState> { idle, follow },	attack, false,	draug, null,		() =>{	return Vector3.Distance(draug.PlayerCharacter.transform.position, draug.transform.position) < draug.AttackRange;	}	);

        CharacterTransition followToIdle = new CharacterTransition(fsm, follow, idle, false, draug);
        followToIdle.SetDelegates(null,() =>
        {
            // This check uses a fixed 30 units rather than FollowRange; with the default
            // FollowRange of 30, both directions switch at the same distance.
            return Vector3.Distance(draug.transform.position, draug.PlayerCharacter.transform.position) > 30;
        });

        CharacterTransition idleToFollow = new CharacterTransition(fsm, idle, follow, false, draug);
        idleToFollow.SetDelegates(null,() =>
        {
            // Idle moves to follow once the player is closer than FollowRange.
            return Vector3.Distance(draug.transform.position, draug.PlayerCharacter.transform.position) < draug.FollowRange;
        });
        return fsm;
    }
}
