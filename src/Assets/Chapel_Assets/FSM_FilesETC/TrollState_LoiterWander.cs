/*
 * Keeps the troll wandering between random points near its home position and groaning now and then
 * while the player is within 100 units. Entering the state picks a first point. After that, a new
 * point is picked only once the one-second cooldown has run out and the troll has stopped walking.
 * Leaving the state stops the walk.
 */
using UnityEngine;
using System.Collections;

public class TrollState_LoiterWander : FSMState {
    CH_TrollAI troll;

    //General
    float pathfindCooldown;
    /// <summary>
    /// Starts at 5, so the first groan check comes after five seconds of updates in this state.
    /// After that it is re-rolled to 10–30 seconds.
    /// </summary>
    float voiceCooldown = 5;

    public TrollState_LoiterWander(FSMMachine fsm) : base(fsm) {
        stateName = "state_LoiterWander";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        PathfindToRandomClosePos();
        yield break;
    }

    protected override void StateUpdate() {
        if (pathfindCooldown <= 0 && !troll.IsWalking.IsTrue) {
            PathfindToRandomClosePos();
        }
        pathfindCooldown -= Time.deltaTime;

        //Voice
        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing() && troll.playerDistance < 100) {
                troll.VoiceGroan();
            }
            // The cooldown resets even when the groan was skipped, so a busy voice or a distant
            // player just waits for the next roll.
            voiceCooldown = Random.Range(10f, 30f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.StopWalking();
        yield break;
    }

    void PathfindToRandomClosePos() {
        Vector3 goalPos = troll.HomePosition;
        float wanderRange = troll.wanderRange;
        Vector3 randomReach = goalPos + new Vector3(
            Random.Range(-wanderRange, wanderRange),
            0,
            Random.Range(-wanderRange, wanderRange)
            );

        RaycastHit randomHit = new RaycastHit();
        // Casts down from 5 units above the random point, for up to 10 units, onto walkable
        // layers. This snaps the target to ground between 5 above and 5 below it; on a miss the
        // unsnapped point is used.
        if (Physics.Raycast(randomReach + Vector3.up * 5, Vector3.down, out randomHit, 10f, LayersAndTags.AllWalkableLayers_Mask)) {
            randomReach = randomHit.point;
        }

        goalPos = randomReach;

        troll.MoveTo(goalPos, 1);
        pathfindCooldown = 1;
    }
}
