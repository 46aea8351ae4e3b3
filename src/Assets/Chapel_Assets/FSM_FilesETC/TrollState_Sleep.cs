/*
 * Puts the troll to sleep sitting. Entry stops walking and sets the sitting and asleep flags; exit
 * clears them; each then waits one second. While asleep, it groans every 10–20 seconds if the
 * player is within 100 units and no voice is playing.
 */
using UnityEngine;
using System.Collections;

public class TrollState_Sleep : FSMState {
    CH_TrollAI troll;
    float voiceCooldown = 5;

    public TrollState_Sleep(FSMMachine fsm) : base(fsm) {
        stateName = "state_Sleep";
        troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine() {
        troll.StopWalking();
        troll.IsSitting = true;
        troll.IsAsleep = true;
        yield return new WaitForSeconds(1);
    }

    protected override void StateUpdate() {
        if (voiceCooldown <= 0) {
            if (!troll.CheckAudioVocalizing() && troll.playerDistance < 100) {
                troll.VoiceGroan();
            }
            voiceCooldown = Random.Range(10f, 20f);
        }
        voiceCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine() {
        troll.IsSitting = false;
        troll.IsAsleep = false;
        yield return new WaitForSeconds(1);
    }
}
