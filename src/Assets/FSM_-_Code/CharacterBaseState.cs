/*
 * Base for states that act on a Character given at construction.
 */
using UnityEngine;

public class CharacterBaseState : FSMState
{
    protected Character character;

    public CharacterBaseState (FSMMachine fsm, Character c) : base (fsm)
    {
        character = c;
    }
}
