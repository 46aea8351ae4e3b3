/*
 * Hidden state. On entry it moves the Huldra far below the level and picks a random wait. Once the
 * wait has passed, it sets readyToAttackAgain, which returns the machine to Play. Before that, it
 * either makes her immune if she is still being bothered or teleports her to the best-scored
 * hiding spot. It reports a fixed HuldraDistance of 100 while she is here.
 */
using UnityEngine;
using System.Collections;

public class HuldraHidden : FSMState
{

    private readonly Huldra huldra;

	public bool readyToAttackAgain;

    private float waitTime = 3;

    public HuldraHidden(FSMMachine fsm, Huldra huldra) : base(fsm)
    {
        stateName = "Hidden";

        this.huldra = huldra;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
		readyToAttackAgain = false;

        // Random.Range with floats includes both ends, so the wait is 6 to 9 seconds after losing
        // the player for over 5 seconds, and 2 to 12 seconds otherwise.
        if (huldra.playerIsHuntable.TimeSinceTrue > 5f)
        {
            waitTime = Random.Range(6f, 9f);
        }
        else
        {
            waitTime = Random.Range(2f, 12f);
        }

        // Ten thousand units down is far outside the 40-unit range of the bothered check until she
        // is teleported back.
        huldra.transform.position = Vector3.down * 10000;

        yield break;
    }

    protected override void StateUpdate()
    {
        if (GetTimeInState() > waitTime)
        {
			readyToAttackAgain = true;
            
			if (huldra.beingBothered.IsTrue)
			{
				huldra.immuneToLight = true;
			}
			else
			{
				TeleportToIdealSpot();
			}
        }

        GlobalVariables.Instance.SetValue("HuldraDistance", 100);
    }

    private void TeleportToIdealSpot() {

        int hidingSpotIndex = 0;

        float bestSpotWeight = float.NegativeInfinity;

        for (int i = 0; i < huldra.hidingSpots.Length; i++) {

            Vector3 toDestination = huldra.hidingSpots[i].position - huldra.PlayerCharacter.transform.position;
            toDestination.y = 0;

            float distance = toDestination.magnitude;

            Vector3 playerForward = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up);

            // If player doesn't need to turn around away from the spot this value will be positive
            float turnAmount = Vector3.Dot(playerForward, toDestination.normalized);

            // Spots behind the camera's horizontal view get 1, and spots straight ahead get 0.
            float cameraDot = 1 - Mathf.Max(turnAmount, 0);

            // Give points farther away a lower score

            float distanceScore = distance < 20 ? -10 : distance * -0.01f;

            float totalScore = cameraDot + distanceScore;

            if (totalScore > bestSpotWeight)
            {
                bestSpotWeight = totalScore;
                hidingSpotIndex = i;
            }
        }

        // Stop any velocity movement that could remain from colliding with player
        Rigidbody rigid = huldra.GetComponent<Rigidbody>();
        if (rigid != null) { rigid.velocity = Vector3.zero; }

        huldra.transform.position = huldra.hidingSpots[hidingSpotIndex].position;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }
}
