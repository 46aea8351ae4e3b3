/*
 * Follow state whose behaviour depends on BeingWatched. While it is true, the Draug walks straight
 * at the player. Otherwise it holds about ObserveRange away from the player. New paths are
 * requested only after more than one second has built up in moveupdate, and moving tracks whether
 * a requested walk is still running.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DraugFollow : FSMState
{
    /// <summary>
    /// Set by MoveTo and cleared by OnEndMove, which the character calls when a walk finishes,
    /// fails, times out or is interrupted.
    /// </summary>
    bool moving = false;
    private Draug draug;
    float moveupdate = 0;
    Vector3 previousPos = default(Vector3);
    public DraugFollow(FSMMachine fsm, Draug character) : base(fsm)
    {
        stateName = "DraugFollow";
        draug = character;
    }


    protected override IEnumerator EnterStateCoroutine()
    {
        return base.EnterStateCoroutine();
    }

    protected override void StateUpdate()
    {
        Vector3 playerPos = draug.PlayerCharacter.transform.position;
        Vector3 droughPos = draug.transform.position;
        float dist = Vector3.Distance(playerPos, droughPos);
        if (draug.BeingWatched)
        {
            // This limits path requests to roughly one per second while the player is being
            // chased.
            if (moveupdate > 1)
            {
                MoveTo(playerPos, 1.0f, 0, OnEndMove);
                moveupdate = 0;
            }
        }
        else{
            // Within ObserveRange, any walk in progress is stopped so the Draug keeps its
            // distance.
            if (dist < draug.ObserveRange)
            {
                if (moving)
                {
                    StopMove();
                }
            }
            else if (dist > draug.ObserveRange * 1.1f && !moving)
            {
                // The target is the point ObserveRange from the player on the line toward the
                // Draug. With ObserveRange 7 and a distance of 10, which is above 7.7, the Draug
                // walks 3 units in. Between 7 and 7.7 nothing happens, which keeps it from
                // starting and stopping on the boundary.
                Vector3 dir = (droughPos - playerPos).normalized;
                Vector3 po = playerPos + dir * draug.ObserveRange;
                if (moveupdate > 1){
                    MoveTo(po, 1.0f, 0, OnEndMove);
                    moveupdate = 0;
                }
            }
        }
        previousPos = playerPos;
        moveupdate += Time.deltaTime;
    }

    void StopMove()
    {
        draug.StopWalking();
    }

    void MoveTo(Vector3 pos, float walk, float sprint, Character.TraversePathEndDelegate endDelegate)
    {
        // draug.MoveTo first calls StopWalking, which fires the previous callback and clears
        // moving, so moving must be set to true after that call.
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
