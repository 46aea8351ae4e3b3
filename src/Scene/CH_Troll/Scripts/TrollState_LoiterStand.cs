/*
 * Groans at random 10 to 20 s intervals, the first after 5 s, while the player is within 100 m and
 * no other vocal sound is playing.
 */
using UnityEngine;

public class TrollState_LoiterStand : FSMState
{
    CH_TrollAI troll;
    float voiceCooldown = 5.0f;

    public TrollState_LoiterStand(FSMMachine fsm): base(fsm)
    {
        this.stateName = "state_LoiterStand";
        this.troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override void StateUpdate()
    {
        if(voiceCooldown <= 0.0f)
        {
            if (!troll.CheckAudioVocalizing() && troll.playerDistance < 100f)
            {
                troll.VoiceGroan();
            }

            voiceCooldown = UnityEngine.Random.Range(10.0f, 20.0f);
        }

        voiceCooldown -= Time.deltaTime;
    }
}
