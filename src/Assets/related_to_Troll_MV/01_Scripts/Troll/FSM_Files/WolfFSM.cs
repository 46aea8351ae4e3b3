/// <summary>
/// Builds the wolf's state machine, reusing an FSMMachine already on the object or adding one. The
/// states are Wait, Stalk, Flee and Attack, with Stalk and Attack grouped as Hunting. Wait moves to
/// Stalk once the player has been huntable for over a second. Stalk moves to Attack when Stalk sets
/// its attack flag. Hunting returns to Wait after two seconds without a huntable player. Catching
/// fire sends Wait or Hunting to Flee, and Flee returns to Stalk once the fire is out.
/// </summary>
public class WolfFSM {

    public static FSMMachine CreateWolfMachine(Wolf wolf) {
        FSMMachine fsm = wolf.GetComponent<FSMMachine>();
        if (fsm == null) fsm = wolf.gameObject.AddComponent<FSMMachine>();

        WolfWait state_wait = new WolfWait(fsm, wolf);
        WolfStalk state_stalk = new WolfStalk(fsm, wolf);
        WolfFlee state_flee = new WolfFlee(fsm, wolf);
        WolfAttack state_attack = new WolfAttack(fsm, wolf);

        FSMStateGroup huntingGroup = new FSMStateGroup(fsm, "Hunting");
        state_stalk.SetParentGroup(huntingGroup);
        state_attack.SetParentGroup(huntingGroup);

        //Transition
        CharacterTransition trans_stalkToAttack = new CharacterTransition(fsm, state_stalk, state_attack, false, wolf);
        trans_stalkToAttack.SetDelegates(null, () => state_stalk.attack);

        CharacterTransition trans_fleeToStalk = new CharacterTransition(fsm, state_flee, state_stalk, false, wolf);
        trans_fleeToStalk.SetDelegates(null, () => !wolf.OnFire.IsTrue);

        CharacterTransition trans_waitToStalk = new CharacterTransition(fsm, state_wait, state_stalk, false, wolf);
        trans_waitToStalk.SetDelegates(null, () => wolf.playerIsHuntable.TimeTrueFor > 1);

        CharacterTransition trans_stalkToWait = new CharacterTransition(fsm, huntingGroup, state_wait, false, wolf);
        trans_stalkToWait.SetDelegates(null, () => wolf.playerIsHuntable.TimeSinceTrue > 2);

        CharacterTransition trans_anyToFlee = new CharacterTransition(fsm, huntingGroup, state_flee, false, wolf);
        trans_anyToFlee.SetDelegates(null, () => wolf.OnFire.IsTrue);

        CharacterTransition trans_waitToFlee = new CharacterTransition(fsm, state_wait, state_flee, false, wolf);
        trans_waitToFlee.SetDelegates(null, () => wolf.OnFire.IsTrue);


        return fsm;
    }
}
