/*
 * Attack state for the wolf. It faces the player every update and, while the player is huntable,
 * either charges straight at them or re-paths toward them once a second. When the wolf's head
 * comes within 2 units of the player horizontally and the player is not occupied, it kills the
 * player, plays the death sounds and unlocks the wolf-kill achievement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WolfAttack : FSMState {
    Wolf wolf;

    float lastPathfind = 0;

    public WolfAttack (FSMMachine fsm, Wolf wolf) : base (fsm) {
        this.wolf = wolf;
        stateName = "Attack";
    }

    protected override IEnumerator EnterStateCoroutine () {
        wolf.StopWalking();
        yield break;
    }

    protected override void StateUpdate () {
        Vector3 targetPos = wolf.PlayerCharacter.transform.position;
        Vector3 directionToPlayer = Vector3.ProjectOnPlane(targetPos - wolf.transform.position, Vector3.up).normalized;
        wolf.SetLookAtTarget(targetPos + Vector3.up * 2f, false);

        if (wolf.playerIsHuntable.IsTrue) {

            if (wolf.playerChargable.IsTrue) {
                // Charges at full input only when the player is within about 41 degrees of its
                // facing (dot above 0.75). Otherwise it turns with slowed, non-sprinting movement.
                if (Vector3.Dot(directionToPlayer, wolf.transform.forward) > 0.75f) {
                    wolf.SetMovement(directionToPlayer, 1, 0);
                } else {
                    wolf.SetMovement(directionToPlayer * 0.3f, 0f, 0.3f);
                }
            } else {
                
                if (Time.time > lastPathfind + 1) {
                    wolf.MoveTo(targetPos, 1);
                    lastPathfind = Time.time;

                    // These weights are set only on re-path ticks, so they persist between pathing
                    // requests.
                    wolf.SprintWeight = 0.3f;
                    wolf.SneakWeight = 0;
                    wolf.InputWeight = 1;
                }
            }
        }

        // Fox distance
        float distance = Vector3.ProjectOnPlane(targetPos - wolf.lookIK.solver.head.transform.position, Vector3.up).magnitude;
        // Distance is measured horizontally from the look IK solver's head, so height differences
        // are ignored.
        if (distance < 2 && !GameManager.Instance.PlayerOccupied) {
            wolf.PlayerCharacter.SendMessage("Die", 5f);
            UnfabricManager.PlayEvent("DeathFromWolf");
            UnfabricManager.PlayEvent("DeathMusic");
            AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_WOLF);
        }
    }

    protected override IEnumerator ExitStateCoroutine () {
        wolf.StopWalking();
        yield break;
    }
}
