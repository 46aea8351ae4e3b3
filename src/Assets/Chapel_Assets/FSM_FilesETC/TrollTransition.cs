/*
 * A transition that carries a troll reference and a public float alongside the base transition
 * data.
 */
using UnityEngine;

public class TrollTransition : FSMTransition {

    public CH_TrollAI troll;
    public float trollFloat;

    public TrollTransition(FSMMachine fsm, FSMState transitionFrom, FSMState transitionTo, bool skipEnding, CH_TrollAI troll) : base(fsm, transitionFrom, transitionTo, skipEnding) {
        this.troll = troll;
    }

}
