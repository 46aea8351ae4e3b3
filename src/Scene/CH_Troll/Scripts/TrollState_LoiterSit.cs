/*
 * Sets the troll sitting for the length of the state and groans every 10 to 20 s while the player
 * is within 100 m. Entry and exit each wait a few seconds before finishing.
 */
using System.Collections;
using UnityEngine;

public class TrollState_LoiterSit : FSMState
{
    CH_TrollAI troll;
    /// <summary>
    /// The first groan comes 5 s after the state is first entered; the cooldown carries over
    /// between visits.
    /// </summary>
    float voiceCooldown = 5.0f;

    public TrollState_LoiterSit(FSMMachine fsm): base(fsm)
    {
        this.stateName = "state_LoiterSit";
        this.troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        troll.IsSitting = true;

        yield return new WaitForSeconds(6.0f);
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

    protected override IEnumerator ExitStateCoroutine()
    {
        // Cleared before the wait, so standing up starts at once.
        troll.IsSitting = false;
        yield return new WaitForSeconds(6.5f);
    }
}
