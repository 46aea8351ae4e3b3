/*
 * Walks the troll to its travel goal and groans every 10–30 seconds on the way unless it is
 * already vocalizing. Leaving the state stops the walk.
 */
using UnityEngine;
using System.Collections;

public class TrollState_TravelToGoal : FSMState {
    CH_TrollAI troll;

    //General
    float voiceCooldown = 5;

    public TrollState_TravelToGoal(FSMMachine fsm) : base(fsm) {
        stateName = "state_TravelToGoal";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        // The goal position is read only here, so a travelGoal that moves afterwards is not
        // followed.
        troll.MoveTo(troll.travelGoal.transform.position);
        yield break;
    }

    protected override void StateUpdate() {
        //Voice
        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing()) {
                troll.VoiceGroan();
            }
            voiceCooldown = Random.Range(10f, 30f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.StopWalking();
        yield break;
    }
}
