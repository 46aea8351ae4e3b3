/*
 * Flee state. On entry it picks a hiding spot away from the player and starts walking there, with
 * PathEnd as the arrival callback. PathEnd sets finishedFleeing, which the transition to Hidden
 * reads. While fleeing, the state keeps the pain sound playing whenever she is hurt. If the light
 * stays on her late in the path, the state makes her immune to light.
 */
using UnityEngine;
using System.Collections;

public class HuldraFlee : FSMState
{
    private const float hidingRange = 30f;

    private readonly Huldra huldra;

    private Vector3 fleeTarget = Vector3.zero;

    public bool finishedFleeing;

    public HuldraFlee(FSMMachine fsm, Huldra huldra) : base(fsm)
    {
        stateName = "Flee";

        this.huldra = huldra;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        if (huldra.beingHurt.IsTrue) {
            UnfabricManager.PlayEvent("HuldraPain", huldra.gameObject);
        }
		
        finishedFleeing = false;

        FindFleePath();

        yield break;
    }

    protected override void StateUpdate()
    {
        // The sound is restarted only when it is not already playing on her, so it loops without
        // stacking.
        if (huldra.beingHurt.IsTrue
            && !huldra.immuneToLight
            && !UnfabricManager.IsEventActive("HuldraPain", huldra.gameObject))
        {
            UnfabricManager.PlayEvent("HuldraPain", huldra.gameObject);
        }

        if (huldra.beingHurt.TimeTrueFor > 0.5f &&
            huldra.PathProgress > 0.6f)
        {
            BecomeImmune();
        }

        GlobalVariables.Instance.SetValue("HuldraDistance", (int)(huldra.transform.position - huldra.PlayerCharacter.transform.position).magnitude);
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        return base.ExitStateCoroutine();
    }

    private void FindFleePath()
    {
        Vector3 preyPos = huldra.PlayerCharacter.transform.position;
        // This is the flattened direction from the player to the Huldra, used to favour spots that
        // do not lead back toward the player.
        Vector3 toPrey = Vector3.ProjectOnPlane(huldra.transform.position - preyPos, Vector3.up).normalized;

        int hidingSpotIndex = 0;

        float bestHidingSpotTotalDistanceWeight = float.PositiveInfinity;

        for (int i = 0; i < huldra.hidingSpots.Length; i++)
        {
            float distToPrey = Vector3.Distance(preyPos, huldra.hidingSpots[i].position);

            // Only spots more than 30 units from the player are candidates; if none qualifies,
            // index 0 is used.
            if (distToPrey > hidingRange)
            {
                float distToHuldra = Vector3.Distance(huldra.hidingSpots[i].position, huldra.transform.position);

                float turnAngle = Vector3.Dot((huldra.hidingSpots[i].position - huldra.transform.position).normalized, toPrey);

                // The alignment term is worth up to 10 units: a spot 40 units away straight ahead
                // scores 30, and one 35 units away back toward the player scores 45, so the first
                // one wins.
                float score = distToHuldra - turnAngle * 10;

                if (score < bestHidingSpotTotalDistanceWeight)
                {
                    bestHidingSpotTotalDistanceWeight = score;
                    hidingSpotIndex = i;
                }
            }
        }

        fleeTarget = huldra.hidingSpots[hidingSpotIndex].position;

        huldra.MoveTo(fleeTarget, 1, 1, PathEnd, true);
    }

    private void BecomeImmune()
    {
        huldra.immuneToLight = true;

        Debug.Log("HULDRA BECAME IMMUNE TO LIGHT");
    }

    public void PathEnd(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        // The arrival status is ignored, so any completion ends the flee.
        finishedFleeing = true;
    }
}
