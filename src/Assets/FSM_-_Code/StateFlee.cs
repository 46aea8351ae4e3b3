/*
 * On entry this state asks the pathfinder for a path away from the player character. Once one is
 * found, it sets Fleeing and puts the character at full sprint and input weight. The search runs
 * as a coroutine on the character, so entry returns at once, and exit stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StateFlee : CharacterBaseState
{
    Coroutine behavour;
    public bool Fleeing;
	public int FleeDistance = 40;
    int fleePathCost
    {
        get
        {
            // Flee length is in path cost units, 100 per unit of FleeDistance, so the default 40
            // gives 4000.
            return FleeDistance * 100;
        }
    }

    //Receives no outside transitional input, sets 'Fleeing' based on character
    public StateFlee (FSMMachine fsm, Character c) : base (fsm, c)
    {
        stateName = "Flee";
    }

    protected override void StateUpdate()
    {
        base.StateUpdate();
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        Light light = character.GetComponent<Light>();
        if (light != null)
        {
            light.color = Color.white;
        }
        behavour = character.StartCoroutine(FleeFromTarget(character.PlayerCharacter.gameObject, fleePathCost));

        yield break;
    }
    IEnumerator FleeFromTarget(GameObject target, int distance)
    {
        Pathfinding.FleePath fleePath = Pathfinding.FleePath.Construct(character.transform.position, target.transform.position, distance);
        // The aim lies straight away from the target on the horizontal plane, scaled by the
        // distance argument, which is the cost value (4000 by default). If both stand on the same
        // spot, Normalize leaves a zero vector and the aim falls on the character.
        Vector3 direction = Vector3.ProjectOnPlane(character.transform.position - target.transform.position, Vector3.up);
        direction.Normalize();
        direction *= distance;
        fleePath.aim = character.transform.position + direction;
        fleePath.aimStrength = 1;
        Pathfinding.Path path = character.pathfinder.StartPath(fleePath);
        yield return character.StartCoroutine(path.WaitForPath());
        if (path.error)
        {
            Debug.Log("Tried to flee: " + path.errorLog);
        }
        else
        {
            Fleeing = true;
            fleePath.Claim(this);
            character.SprintWeight = 1f;
            character.InputWeight = 1f;
        }

    }
    void EndFleePath(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        Fleeing = false;
        behavour = character.StartCoroutine(FleeFromTarget(character.PlayerCharacter.gameObject, fleePathCost));
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        if (behavour != null)
        {
            character.StopCoroutine(behavour);
        }
        yield break;
    }
}
