/*
 * Idle state that walks the Draug back to its spawn point whenever it is more than one unit away
 * and no return walk is already running. moving is set when a walk starts and cleared by the
 * character's end callback.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DraugIdle : FSMState
{
    bool moving = false;
    private Draug draug;
    float moveupdate = 0;
    Vector3 previousPos = default(Vector3);
    public DraugIdle(FSMMachine fsm, Draug character) : base(fsm)
    {
        stateName = "DraugIdle";
        draug = character;
    }
    protected override IEnumerator EnterStateCoroutine()
    {
        // Yields a random delay of 0 to 5 seconds on entry.
        yield return new WaitForSeconds(Random.Range(0, 5.0f));
    }

    protected override void StateUpdate()
    {
        Vector3 orgPos = draug.SpawnLocation;
        Vector3 drPos = draug.transform.position;
        float dist = Vector3.Distance(orgPos, drPos);
        // The one-unit tolerance stops the Draug from asking for new paths when it is already at
        // its spawn point.
        if (!moving && dist > 1)
        {
            MoveTo(draug.SpawnLocation, 1.0f, 0, OnEndMove);
        }
    }

    void StopMove()
    {
        draug.StopWalking();
    }

    void MoveTo(Vector3 pos, float walk, float sprint, Character.TraversePathEndDelegate endDelegate)
    {
        // The previous walk's callback runs inside draug.MoveTo and clears moving, so the flag is
        // set to true only after that call.
        draug.MoveTo(pos, walk, sprint, endDelegate, false);
        moving = true;
    }

    void OnEndMove(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        moving = false;
        Debug.Log(status);
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        return base.ExitStateCoroutine();
    }
}
