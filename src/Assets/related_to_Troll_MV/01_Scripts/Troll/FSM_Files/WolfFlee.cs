/*
 * Flee state for a burning wolf. It plays a pain sound on entry, then once a second picks the
 * active hiding spot farthest from the player and runs there at full sprint. If no spot lies
 * beyond 10 units of the player, it uses a point 6 units straight away from the player instead. It
 * growls whenever neither the pain nor the growl sound is playing. It rolls once it is more than
 * 45 units from the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WolfFlee : FSMState {
    Wolf wolf;

    float lastPathfind = 0;

    public WolfFlee(FSMMachine fsm, Wolf wolf) : base(fsm) {
        stateName = "Flee";
        this.wolf = wolf;
    }

    protected override IEnumerator EnterStateCoroutine() {
        wolf.StopWalking();
        UnfabricManager.PlayEvent("WolfPain", wolf.gameObject);
        yield break;
    }

    protected override void StateUpdate() {
        Vector3 avoidDirection = Vector3.ProjectOnPlane(wolf.transform.position - wolf.PlayerCharacter.transform.position, Vector3.up).normalized;
        Vector3 avoidPosition = wolf.transform.position + avoidDirection * 6;

        if (Time.time > lastPathfind + 1) {
            // 100 is 10 squared, so hiding spots within 10 units of the player are never chosen.
            float sqrDistMax = 100;
            foreach(Transform hidingSpot in wolf.hidingSpots) {
                if (hidingSpot != null && hidingSpot.gameObject.activeInHierarchy) {
                    float distSqr = (hidingSpot.position - wolf.PlayerCharacter.transform.position).sqrMagnitude;
                    if (distSqr > sqrDistMax) {
                        sqrDistMax = distSqr;
                        avoidPosition = hidingSpot.position;
                    }
                }
            }

            // Skips pathing when the target is within about 3.2 units (√10), so the wolf does not
            // re-path to a spot it has already reached.
            if ((avoidPosition - wolf.transform.position).sqrMagnitude > 10) {
                wolf.MoveTo(avoidPosition,1);
            }
            lastPathfind = Time.time;
        }

        wolf.SprintWeight = 1;
        wolf.SneakWeight = 0;
        wolf.InputWeight = 1;

        if (!UnfabricManager.IsEventActive("WolfPain", wolf.gameObject) && !UnfabricManager.IsEventActive("WolfLowGrowl", wolf.gameObject)) {
            UnfabricManager.PlayEvent("WolfLowGrowl", wolf.gameObject);
        }

        // Roll ignores calls while a roll is running, so calling it every frame here still starts
        // at most one roll per 3 seconds.
        if ((wolf.transform.position - wolf.PlayerCharacter.transform.position).magnitude > 45) {
            wolf.Roll(3);
        }
    }

    protected override IEnumerator ExitStateCoroutine() {
        wolf.StopWalking();
        yield break;
    }
}
