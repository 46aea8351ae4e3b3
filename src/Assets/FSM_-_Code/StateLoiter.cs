/*
 * Wanders the character: each walk targets a random point within 10 units on the horizontal plane,
 * and the MoveTo callback schedules the next step. A finished walk waits 0 to 4 seconds first, and
 * a failed path retries at once. Exit cancels the pending delay and stops walking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StateLoiter : CharacterBaseState
{
    Coroutine behaviour;
    public bool walking;
    //Receives no outside transitional input
	//Sets no variable to indicate when to transition
    public StateLoiter(FSMMachine fsm, Character c) : base(fsm, c)
    {
        stateName = "Loiter";
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        Light light = character.GetComponent<Light>();
        if (light != null)
        {
            light.color = Color.green;
        }

        
        WalkToRandomPoint(10f);
       
        
        yield break;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        if (behaviour != null)
            character.StopCoroutine(behaviour);
        character.StopWalking();
        yield break;
    }
    void WalkToRandomPoint(float range)
    {
        
        walking = true;
        // The unit-disc point maps to x and z scaled by range, e.g. (0.3, -0.5) times 10 gives
        // offset (3, 0, -5).
        var point = Random.insideUnitCircle * range;
        var target = character.transform.position + new Vector3(point.x, 0.0f, point.y);

        character.MoveTo(target, 1f, 0f, OnLoiterWalkEnd);
    }

    void OnLoiterWalkEnd(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        walking = false;
        // Any other status leaves the character standing with no further walk scheduled.
        switch (status)
        {
            case Character.MoveCompleteStatus.FailedToFindPath:
                {
                    WalkToRandomPoint(10f);
                    break;
                }
            case Character.MoveCompleteStatus.Finished:
                {
                    behaviour = character.StartCoroutine(WalkRandomDelay(10f, Random.Range(0.0f, 4.0f)));
                    break;
                }
        }
    }

    IEnumerator WalkRandomDelay(float range, float time)
    {
        yield return new WaitForSeconds(time);
        // Skipped if another walk began during the delay.
        if (!walking)
        {
            WalkToRandomPoint(range);
        }
    }
}
