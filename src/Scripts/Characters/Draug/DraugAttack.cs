/*
 * Attack state that, on its first update, hides the player and this Draug and spawns two freshly
 * loaded animated objects at the player's position and rotation. It picks the animation index from
 * whether the Draug is Standing and whether it is in front of the player.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DraugAttack : FSMState
{
    /// <summary>
    /// Makes the state act only once; it is reset only when the state exits.
    /// </summary>
    private bool triggered = false;
    private Draug draug;

    public DraugAttack(FSMMachine fsm, Draug character) : base(fsm)
    {
        draug = character;
        stateName = "DraugAttack";
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        return base.EnterStateCoroutine();
    }

    protected override void StateUpdate()
    {
        if (triggered)
        {
            return;
        }
        Transform play = draug.PlayerCharacter.transform;
        Transform dr = draug.transform;

        Vector3 diff = dr.position - play.position;
        // A positive dot product of the Draug's offset with the player's forward means the Draug
        // is ahead of the player.
        float dot = Vector3.Dot(diff, play.forward);
        bool inFront = dot > 0;

        Debug.Log(dot);

        GameObject k = Object.Instantiate(Resources.Load<GameObject>("Objects/KarenClean"), play.position, play.rotation);
        GameObject d = Object.Instantiate(Resources.Load<GameObject>("Objects/DraugClean"), play.position, play.rotation);

        Animator karen = k.GetComponent<Animator>();
        Animator draugSuck = d.GetComponent<Animator>();

        // Standing gives 0 in front and 1 behind; not standing gives 3 in front and 4 behind.
        int index = draug.Standing ? (inFront? 0 : 1) : (inFront ? 3 : 4);

        karen.SetInteger("index", index);
        draugSuck.SetInteger("index", index);

        // The original player and Draug are deactivated so that only the spawned animation objects
        // remain visible.
        play.gameObject.SetActive(false);
        dr.gameObject.SetActive(false);

        triggered = true;
        base.StateUpdate();
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        triggered = false;
        return base.ExitStateCoroutine();
    }
}
