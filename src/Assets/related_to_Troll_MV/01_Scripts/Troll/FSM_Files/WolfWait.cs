/*
 * Wait state: the wolf watches the player and every two seconds walks to the active waiting spot
 * nearest the player. Once within 2 units of that spot, it locks on to the player. Exit stops
 * walking and clears the lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WolfWait : FSMState {
    Wolf wolf;

    float lastPathfind = 0;

    public WolfWait(FSMMachine fsm, Wolf wolf) : base(fsm) {
        stateName = "Wait";
        this.wolf = wolf;
    }

    protected override IEnumerator EnterStateCoroutine() {
        wolf.StopWalking();
        yield break;
    }

    protected override void StateUpdate() {
        Vector3 targetPos = wolf.PlayerCharacter.transform.position;
        wolf.SetLookAtTarget(targetPos + Vector3.up * 2f, false);

        if (Time.time > lastPathfind + 2) {
            
            // Defaults to the wolf's own position. With no usable spot, the distance is 0 and the
            // wolf only locks on.
            Vector3 goalPoint = wolf.transform.position;
            float sqrDistToGoalMin = Mathf.Infinity;
            foreach(Transform spot in wolf.waitingSpots) {
                if (spot != null && spot.gameObject.activeInHierarchy) {
                    float distSqr = (spot.position - targetPos).sqrMagnitude;
                    if (distSqr < sqrDistToGoalMin) {
                        sqrDistToGoalMin = distSqr;
                        goalPoint = spot.position;
                    }
                }
            }

            float distToGoal = (goalPoint - wolf.transform.position).magnitude;
            if (distToGoal > 2) {
                // The second argument scales with distance and is capped at 1 from 10 units, so 5
                // units gives 0.5. The third argument is 0.3 only beyond 8 units. Lock-on is
                // dropped while moving.
                wolf.MoveTo(goalPoint, Mathf.Clamp01(distToGoal * 0.1f), distToGoal > 8 ? 0.3f : 0);
                wolf.Movement.behaviourOptions.lockOn = false;
            } else {
                wolf.Movement.behaviourOptions.lockOnTarget = wolf.PlayerCharacter.gameObject;
                wolf.Movement.behaviourOptions.lockOn = true;
            }

            lastPathfind = Time.time;
        }
    }

    protected override IEnumerator ExitStateCoroutine() {
        wolf.StopWalking();
        wolf.Movement.behaviourOptions.lockOn = false;
        yield break;
    }
}
