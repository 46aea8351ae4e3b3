/*
 * A state that, on entry, starts a path request from the boar to its first home point on the
 * boar's own coroutine runner and returns at once. The state's frame loop then runs while the path
 * is computed. On exit it stops the boar walking and cancels that coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

public class StateFindHiding : FSMState
{
    readonly Boar boar;
    Coroutine behaviour;
    public bool AtHidingPlace;
    public StateFindHiding(FSMMachine fsm, Boar boar) : base(fsm)
    {
        stateName = "FindHiding";
        this.boar = boar;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        Light light = boar.GetComponent<Light>();
        if(light != null)
        {
            light.color = Color.yellow;
        }
        // Cleared on every entry so an earlier visit's result doesn't carry over.
        AtHidingPlace = false;
        behaviour = boar.StartCoroutine(FindAndGoToClosestHidingPoint());

        yield break;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        boar.StopWalking();
        if(behaviour != null)
            boar.StopCoroutine(behaviour);
        yield break;
    }

    IEnumerator FindAndGoToClosestHidingPoint()
    {
        Path path = boar.pathfinder.StartPath(boar.transform.position, boar.homePoints[0].position);
        // Waits for the path result. On error it logs and returns, leaving the movement weights as
        // they were.
        yield return boar.StartCoroutine(path.WaitForPath());
        if(path.error)
        {
            Debug.LogError("MultitargetPath: " + path.errorLog);
            yield break;
        }
        else
        {
            Debug.Log("StateFindHiding, found path: " + path.vectorPath.Count);
        }
        // Weights are set only after a path was found.
        boar.InputWeight = 1f;
        boar.SprintWeight = 0.5f;
    }

    void HideEndOfPath(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        if(status == Character.MoveCompleteStatus.Finished)
        {
            AtHidingPlace = true;
        }
        else
        {
            boar.StopCoroutine(behaviour);
            behaviour = boar.StartCoroutine(FindAndGoToClosestHidingPoint());
        }
    }
}
