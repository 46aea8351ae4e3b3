/*
 * Stalk state: the wolf approaches the player, then circles at a closing radius, coordinating with
 * an optional brother wolf. Sprint and sneak weights are set by distance. Each update sets the
 * public attack flag from the head's horizontal distance and the player's motion; the machine
 * reads this flag to move to Attack. Paths are requested at most once a second and only while the
 * player is huntable. If the circling point has no walkable graph node, the wolf paths to the
 * player's position instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class WolfStalk : FSMState {
    Wolf wolf;

    float lastPathfind = 0;

    /// <summary>
    /// Tracks how long the wolf has been in range. Its TimeTrueFor drives both how far around the
    /// circle the wolf goes and how tight the circle gets.
    /// </summary>
    AIFlag inRange = new AIFlag();
    bool clockwise = false;
    /// <summary>
    /// Direction to the player, last updated while out of range. The circling offset is measured
    /// from it.
    /// </summary>
    Vector3 approachDir = Vector3.right;
    NNConstraint pathNNConstraint;

    public bool attack = false;

    public WolfStalk (FSMMachine fsm, Wolf wolf) : base (fsm) {
        this.wolf = wolf;
        stateName = "Stalk";
        pathNNConstraint = new NNConstraint();
        pathNNConstraint.constrainWalkability = true;
        pathNNConstraint.walkable = true;
    }

    protected override IEnumerator EnterStateCoroutine () {
        attack = false;
        inRange.IsTrue = false;

        wolf.StopWalking();
        // Returns the base coroutine after resetting, so any entry behavior in the base still
        // runs.
        return base.EnterStateCoroutine();
    }

    protected override void StateUpdate () {
        Vector3 targetPos = wolf.PlayerCharacter.transform.position;
        Vector3 targetDirection = Vector3.ProjectOnPlane(targetPos - wolf.transform.position, Vector3.up).normalized;
        float distance = (targetPos - wolf.transform.position).magnitude;
        wolf.SetLookAtTarget(targetPos + Vector3.up * 2f, false);

        float range = 12;

        if (wolf.brother != null) {
            // With a brother 20 units from the player, the range becomes 17, so this wolf circles
            // at about its brother's distance instead of closer.
            range = Mathf.Max(range, (wolf.brother.transform.position - targetPos).magnitude - 3);
        }

        inRange.IsTrue = distance < range + 3;

        Vector3 goalPos = targetPos;
        if (inRange.IsTrue) {
            
            range = Mathf.Min(distance, range);
            
            // The radius shrinks by 0.2 per second in range, clamped to 5..10. With range 12 it is
            // 10 after 10 s and 6 after 30 s.
            Vector3 circleMovePos = approachDir * Mathf.Clamp(range - inRange.TimeTrueFor * 0.2f, 5, 10);
            // The angle grows as t·(10 + t) degrees, so 5 s gives 75° and 10 s gives 200°, and the
            // circling speeds up. clockwise sets the sign.
            goalPos = targetPos - Quaternion.AngleAxis(inRange.TimeTrueFor*(10+inRange.TimeTrueFor)*(clockwise ? 1 : -1), Vector3.up) * circleMovePos;
            
        } else {
            approachDir = targetDirection;

            if (wolf.brother != null) {
                Vector3 brotherDir = Vector3.ProjectOnPlane(wolf.brother.transform.position - wolf.transform.position, Vector3.up).normalized;

                // Out of range with a brother, the goal is shifted 2 units sideways away from the
                // brother and half the range back toward this wolf. This makes the two wolves
                // approach from different sides.
                goalPos -= Vector3.ProjectOnPlane(brotherDir, targetDirection).normalized * 2;
                goalPos -= targetDirection * range * 0.5f;

                Vector3 wolfDirRight = Vector3.Cross(Vector3.up, targetDirection).normalized;
                // The circling direction follows which side of this wolf's approach line the
                // brother is on.
                clockwise = Vector3.Dot(brotherDir, wolfDirRight) > 0;
            } else {
                clockwise = Vector3.Dot(wolf.transform.right, approachDir) > 0;
            }
        }

        if (Time.time > lastPathfind + 1 && wolf.playerIsHuntable.IsTrue) {
            var nearest = AstarPath.active.GetNearest(goalPos, pathNNConstraint);
            // GetNearest is constrained to walkable nodes, so a null node means no walkable graph
            // near the goal.
            if (nearest.node != null) {
                wolf.MoveTo(goalPos, 1);
            } else {
                wolf.MoveTo(targetPos, 1);
            }
            
            lastPathfind = Time.time;
        }

        // Sprint stays 0 until 25 units and reaches its 0.2 cap at 27. A chargeable player who is
        // sprinting raises it to full.
        wolf.SprintWeight = Mathf.Clamp((distance - 25) * 0.1f, 0, 0.2f);
        if (wolf.playerChargable.IsTrue && wolf.PlayerCharacter.Movement.outputInfo.sprintAmount > 0.2f) {
            wolf.SprintWeight = 1;
        }
        // Sneak is full within 7 units and fades to zero at 17.
        wolf.SneakWeight = 1 - Mathf.Clamp01((distance - 7) * 0.1f);
        wolf.InputWeight = 1;

        // Fox distance
        float distanceVert = Vector3.ProjectOnPlane(targetPos - wolf.lookIK.solver.head.transform.position, Vector3.up).magnitude;
        // Recomputed from false every update, so the flag holds only while a condition is met this
        // frame. It is set within 4 units. For a chargeable player, it is also set within 7 units,
        // or within 10 when the player faces away (their forward within about 46° of the
        // wolf-to-player direction).
        attack = false;
        if (distanceVert < 4f) {
            attack = true;
        }

        if (wolf.playerChargable.IsTrue) {
            if (distanceVert < 7f) {
                attack = true;
            }
            if (distanceVert < 10f && Vector3.Dot(targetDirection, wolf.PlayerCharacter.transform.forward) > 0.7f) {
                attack = true;
            }
        }
    }

    protected override IEnumerator ExitStateCoroutine () {
        wolf.StopWalking();
        return base.ExitStateCoroutine();
    }
}
