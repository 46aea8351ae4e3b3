/*
 * Makes the troll search around the last place the player was seen, spreading wider the longer it
 * has been since detection level 1 was true. It voices anger every 15–30 seconds. A new search
 * point is chosen at most every two seconds, and only when the troll is idle or still detects the
 * player.
 */
using UnityEngine;
using System.Collections;

public class TrollState_SearchForPlayer : FSMState {
    CH_TrollAI troll;

    //General
    float pathfindCooldown;
    /// <summary>
    /// Starts at zero, so the first anger check happens on the first update.
    /// </summary>
    float voiceCooldown;

    public TrollState_SearchForPlayer(FSMMachine fsm) : base(fsm) {
        stateName = "state_SearchForPlayer";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        yield break;
    }

    protected override void StateUpdate() {
        //Pathfind around where made hostile, go further out the lingering longer it is
        if (pathfindCooldown <= 0) {
            if (!troll.IsWalking.IsTrue || troll.detectionLevel1.IsTrue) {
                // Half-width of the random square. With TimeSinceTrue at 3 seconds it is 2 + 3·2 =
                // 8, so offsets fall in −8..8 on x and z.
                float randomReach = 2 + troll.detectionLevel1.TimeSinceTrue * 2;
                Vector3 randomBonus = new Vector3(
                    Random.Range(-randomReach, randomReach),
                    0,
                    Random.Range(-randomReach, randomReach)
                    );
                troll.MoveTo(troll.lastSeenPlayerPos + randomBonus, 1, 1);
                pathfindCooldown = 2;
            }
        }
        pathfindCooldown -= Time.deltaTime;

        //Voice
        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing()) {
                troll.VoiceAnger();
            }
            voiceCooldown = Random.Range(15f, 30f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.StopWalking();
        yield break;
    }
}
