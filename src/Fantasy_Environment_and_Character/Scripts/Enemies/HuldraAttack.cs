/*
 * Attack state for the Huldra. On entry it screams and starts a coroutine that re-paths toward the
 * player once per second. Each frame it checks the kill range, switches to steering straight at
 * the player once the charge flag has held for half a second, and limits sprinting while she is
 * hurt by light. The kill flag is public so the state machine's transitions can block leaving the
 * state after a kill.
 */
using UnityEngine;
using System.Collections;

public class HuldraAttack : FSMState
{

    private Huldra huldra;
    
    private Coroutine pathUpdate;
    
    public bool kill;

    private bool pathingRunning;

    float movementUpdateRate = 1f;

    public HuldraAttack(FSMMachine fsm, Huldra huldra) : base(fsm)
    {
        stateName = "Attack";

        this.huldra = huldra;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        // Reset on each entry so that a previous kill does not end the new path coroutine's loop.
        kill = false;

        UnfabricManager.PlayEvent("HuldraScream", huldra.gameObject);

        pathUpdate = huldra.StartCoroutine(AttackPathUpdate(movementUpdateRate));

        return base.EnterStateCoroutine();
    }

    protected override void StateUpdate()
    {
        Vector3 toPlayer = huldra.PlayerCharacter.transform.position - huldra.transform.position;
        float dist = toPlayer.magnitude;

        // The kill flag makes this fire only once per entry into the state.
        if (dist < huldra.killRange && !kill && !GameManager.Instance.PlayerOccupied)
        {
            kill = true;

            huldra.PlayerCharacter.SendMessage("Die", 5f);
            UnfabricManager.PlayEvent("DeathFromHuldra", null);
            UnfabricManager.PlayEvent("DeathMusic", null);

            AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_HULDRA);
        }

        // Once she is charging or after the kill, pathing is stopped and she is steered directly
        // at the player on the horizontal plane; pathingRunning makes the stop happen only once.
        if (huldra.playerChargable.TimeTrueFor > 0.5f || kill)
        {
            if (pathingRunning)
            {
                pathingRunning = false;

                if (pathUpdate != null)
                {
                    huldra.StopCoroutine(pathUpdate);
                }

                huldra.StopWalking();
            }

            Vector3 wantedVelocity = Vector3.ProjectOnPlane(toPlayer, Vector3.up).normalized;
            huldra.SetMovement(wantedVelocity, 1f, 0f);
        }
        else if (!pathingRunning)
        {
            // If the charge condition lapses, pathing starts again.
            pathUpdate = huldra.StartCoroutine(AttackPathUpdate(movementUpdateRate));
        }

        if (!huldra.immuneToLight)
        {
            // This caps sprint by the seconds since she was last hurt: hurt 0.3 seconds ago allows
            // at most 0.3, while one second or more leaves it unchanged.
            huldra.SprintWeight = Mathf.Min(huldra.SprintWeight, Mathf.Clamp01(huldra.beingHurt.TimeSinceTrue));
        }

        huldra.Animator.SetBool("LightHurt", huldra.beingHurt.TimeSinceTrue < 0.5f && !huldra.immuneToLight);

        GlobalVariables.Instance.SetValue("HuldraDistance", (int)(huldra.transform.position - huldra.PlayerCharacter.transform.position).magnitude);
    }

    private IEnumerator AttackPathUpdate(float delay)
    {
        pathingRunning = true;

        // The loop ends by itself once kill is set.
        while (!kill)
        {
            // The goal is one unit in front of the player, since the forward vector has unit
            // length.
            Vector3 goalPos = huldra.PlayerCharacter.transform.position + huldra.PlayerCharacter.transform.forward;

            huldra.MoveTo(goalPos, 1f, 1f, null, false);

            yield return new WaitForSeconds(delay);
        }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        pathingRunning = false;

        if (pathUpdate != null)
        {
            huldra.StopCoroutine(pathUpdate);
        }

        huldra.StopWalking();

        return base.ExitStateCoroutine();
    }
}
