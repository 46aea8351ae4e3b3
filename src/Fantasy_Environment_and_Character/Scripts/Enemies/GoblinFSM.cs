using UnityEngine;

public class GoblinFSM {

    public static FSMMachine CreateGoblinMachine(Goblin goblin){

        FSMMachine fsm = goblin.GetComponent<FSMMachine>() ?? goblin.gameObject.AddComponent<FSMMachine>();

        return fsm;
    }
}
