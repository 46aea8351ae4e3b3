/*
 * A character implementing ICanHide hides here and waits until it can reappear unseen. Entry runs
 * its Hide coroutine on the current hiding place. After HideMinimum seconds, each frame recomputes
 * exit points and sets CanGoOutOfHiding when any exist, for a transition to read. Exit picks an
 * exit point and runs GoOutOfHiding there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StateHiding : CharacterBaseState
{
    public interface ICanHide
    {
        GameObject CurrentHidingPlace
        {
            get;
            set;
        }
        List<GameObject> HidingSpots();
        IEnumerator Hide(GameObject targetLocationGameObject);
        IEnumerator GoOutOfHiding(GameObject targetLocationGameObject);
    }

    readonly ICanHide charICanHide = null;

    //State Transition Input
    public bool CanGoOutOfHiding;

    //State Behaviour
    public float HideMinimum = 10f;
	public float SpawnDistance = 20f;
	List<GameObject> exitPoints = new List<GameObject>();

	//Receives no outside transitional input

	public StateHiding(FSMMachine fsm, StateHiding.ICanHide canHide) : base (fsm, (Character)canHide)
    {
        stateName = "Hiding";
        charICanHide = canHide;
        // The base call's cast throws for any non-null object that isn't a Character, and this
        // check catches a null canHide, which that cast lets through.
        Character charWithHiding = canHide as Character;
        if(charWithHiding != null)
        {
            character = charWithHiding;
        }
        else
        {
            throw new System.Exception("StateHiding: ICanHide not a character");
        }
    }

    protected override void StateUpdate()
    {
        // Before HideMinimum seconds in the state, CanGoOutOfHiding keeps its earlier value.
        if (GetTimeInState() < HideMinimum)
            return;
		//Retrieves every posible exit
		exitPoints = FindValidExitPoints(charICanHide.HidingSpots(), character.PlayerCharacter.gameObject, SpawnDistance);


        //Transition parameters calculated
        CanGoOutOfHiding = (exitPoints.Count > 0);
    }
    public List<GameObject> FindValidExitPoints(List<GameObject> points, GameObject hideFrom, float spawnDistance)
    {
        List<GameObject> goodPoints = new List<GameObject>();
        foreach (GameObject point in points)
        {
            // A point qualifies only if it is more than spawnDistance from the target and a ray
            // toward the target hits an obstruction within SpawnDistance. E.g. a point 25 away
            // with the default 20 passes the distance test but needs a blocker within 20 of the
            // point.
            if (Vector3.Distance(hideFrom.transform.position, point.transform.position) > spawnDistance)
            {
                int otherMasks = LayersAndTags.Default_Mask  | LayersAndTags.Enemy_Mask;
                LayerMask obstructionMask = otherMasks | LayersAndTags.GraphicsCollider_Mask | LayersAndTags.Terrain_Mask;
                if(Physics.Raycast(point.transform.position, hideFrom.transform.position - point.transform.position, SpawnDistance, obstructionMask))
                {
                    Debug.Log("Found a hiding spot");
                    goodPoints.Add(point);
                }
                else
                {
                    Debug.Log("Did not find something blocking the view of " + point.name + "and the player");
                }
            }
        }
        return goodPoints;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        Light light = character.GetComponent<Light>();
        if(light != null)
        {
            light.color = Color.blue;
        }

        yield return character.StartCoroutine(charICanHide.Hide(charICanHide.CurrentHidingPlace));

        yield break;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        //No Spawns/Despawns found
        if (!charICanHide.HidingSpots().Any() && !exitPoints.Any())
        {
            Debug.LogError(this.character.name + ": no points to spawn from! Are you sure there are any in scene?");
        }

        //Only one spawn/Despawn available (disregards distance)
        else if (charICanHide.HidingSpots().Count == 1)
        {
            yield return character.StartCoroutine(charICanHide.GoOutOfHiding(charICanHide.CurrentHidingPlace));
        }

        //Function based iteration
        else
        {
            //In case there are no exit points in vision for character
            if (exitPoints == null || !exitPoints.Any())
            {
				exitPoints = FindValidExitPoints(charICanHide.HidingSpots(), character.PlayerCharacter.gameObject, SpawnDistance);
            }
            // If still none qualify, all hiding spots become candidates. The one nearest the
            // character wins, e.g. spots 5, 12 and 3 away pick the third.
            if (!exitPoints.Any())
                exitPoints = charICanHide.HidingSpots();
            //Run Proximity check for Character closest spawn/Despawn
            GameObject closestPoint = exitPoints[0];
            float d = Vector3.Distance(closestPoint.transform.position, character.transform.position);
            if (exitPoints.Count > 1)
                for (int i = 1; i < exitPoints.Count; i++)
                {
                    float dtmp = Vector3.Distance(exitPoints[i].transform.position, character.transform.position);
                    if (dtmp < d)
                    {
                        closestPoint = exitPoints[i];
                        d = dtmp;
                    }
                }

            yield return character.StartCoroutine(charICanHide.GoOutOfHiding(closestPoint));
        }
    }
}
