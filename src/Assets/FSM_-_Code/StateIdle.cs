/*
 * On entry this state only colours the character's Light magenta if it has one. stateName keeps
 * the base default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StateIdle : CharacterBaseState
{
	//Receives no outside transitional input

	public StateIdle (FSMMachine fsm, Character c) : base (fsm, c)
    {

    }

    protected override IEnumerator EnterStateCoroutine()
    {
        Light light = character.GetComponent<Light>();
        if(light != null)
        {
            light.color = Color.magenta;
        }

        yield break;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }
}
