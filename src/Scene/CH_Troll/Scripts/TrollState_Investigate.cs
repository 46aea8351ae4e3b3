/*
 * Sends the troll toward the last known player position on entry, re-paths at most once a second
 * while level 1 detection holds, and stops walking on exit.
 */
using System.Collections;
using UnityEngine;

public class TrollState_Investigate : FSMState
{
    CH_TrollAI troll;
    float pathfindCooldown = 0.0f;

    public TrollState_Investigate(FSMMachine fsm): base(fsm)
    {
        this.stateName = "state_Investigate";
        this.troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        troll.MoveTo(troll.lastSeenPlayerPos, 1.0f);
        yield break;
    }

    protected override void StateUpdate()
    {
        if (troll.detectionLevel1.IsTrue && pathfindCooldown <= 0.0f)
        {
            troll.MoveTo(troll.lastSeenPlayerPos, 1.0f);
            pathfindCooldown = 1.0f;
        }

        pathfindCooldown -= Time.deltaTime;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        troll.StopWalking();
        yield break;
    }
}
