/*
 * Builds a goblin's state machine with a hiding state, a loitering state and one transition from
 * hiding to loitering, taken once the hiding state reports that the goblin can come out.
 */
using UnityEngine;

public class GoblinFSM {

    public static FSMMachine CreateGoblinMachine(Goblin goblin){

        FSMMachine fsm = goblin.GetComponent<FSMMachine>() ?? goblin.gameObject.AddComponent<FSMMachine>();

        StateHiding hiding = new StateHiding(fsm, goblin);
        StateLoiter loiter = new StateLoiter(fsm, goblin);

        CharacterTransition hToL = new CharacterTransition(fsm, hiding, loiter, false, goblin);
        hToL.SetDelegates(null, () => { return hiding.CanGoOutOfHiding; });

        return fsm;
    }
}
