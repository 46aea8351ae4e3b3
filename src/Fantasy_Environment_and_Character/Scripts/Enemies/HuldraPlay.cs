/*
 * Play state: the Huldra circles the player at playDistance, with a coroutine re-picking a spot
 * every two seconds. Each frame the state manages sprint speed, the hurt animation and hissing,
 * and decides when play is over. notFunAnymore is set when the player gets too close or play time
 * runs out, and the state machine reads it to switch to Attack. Each exit shortens maxPlayTime for
 * the next round.
 */
using UnityEngine;
using System.Collections;

public class HuldraPlay : FSMState
{
    private Huldra huldra;

    private Vector3 playPosition = Vector3.zero;

    private Coroutine pathUpdate;

    private RaycastHit rayHit = new RaycastHit();

    float movementUpdateRate = 2f;

    private float playDuration;

    public bool notFunAnymore;
    
    public HuldraPlay(FSMMachine fsm, Huldra huldra) : base(fsm)
    {
        stateName = "Play";

        this.huldra = huldra;
    }
    
    protected override IEnumerator EnterStateCoroutine()
    {
        playDuration = 0;

        notFunAnymore = false;

        UnfabricManager.PlayEvent("HuldraScream", huldra.gameObject);

        pathUpdate = huldra.StartCoroutine(PlayPathUpdate(movementUpdateRate));

        yield break;
    }

    protected override void StateUpdate()
    {
        if (!huldra.immuneToLight)
        {
            huldra.SprintWeight = Mathf.Min(huldra.SprintWeight, Mathf.Clamp01(huldra.beingHurt.TimeSinceTrue));
        }

        huldra.Animator.SetBool("LightHurt", huldra.beingHurt.TimeSinceTrue < 0.5f && !huldra.immuneToLight);
		
		if (!UnfabricManager.IsEventActive("HuldraRandomHiss", huldra.gameObject))
		{
			UnfabricManager.PlayEvent("HuldraRandomHiss", huldra.gameObject);
		}
		
        Vector3 toPlayPosition = playPosition - huldra.transform.position;
        float distToPlayPosition = toPlayPosition.magnitude;

        if (distToPlayPosition < 10)
        {
            // She slows down near the play spot: 6 units away gives 0.5, and within 1 unit gives
            // 0.
            huldra.SprintWeight = Mathf.Clamp01((distToPlayPosition - 1) * 0.1f);
        }

        Vector3 toPlayer = huldra.PlayerCharacter.transform.position - huldra.transform.position;
        float distanceToPlayer = toPlayer.magnitude;

        // The timer starts once the player is within 1.2 times playDistance (18 units by default)
        // and keeps running after that, even if the player moves away.
        if (playDuration > 0 || distanceToPlayer < huldra.playDistance * 1.2f)
        {
            playDuration += Time.deltaTime;
        }

        // With the defaults, play ends when the player is within 9 units or after 8 seconds of
        // play time.
        if (distanceToPlayer < huldra.tooClose || playDuration > huldra.maxPlayTime)
        {
            notFunAnymore = true;
        }

        GlobalVariables.Instance.SetValue("HuldraDistance", (int)(huldra.transform.position - huldra.PlayerCharacter.transform.position).magnitude);
    }

    private IEnumerator PlayPathUpdate(float delay)
    {
        Vector3 playDirection = huldra.transform.position - huldra.PlayerCharacter.transform.position;
        playDirection.y = 0;
        playDirection = playDirection.normalized;

        // Random.Range with ints excludes the upper bound, so this gives 0 or 1, which becomes -1
        // or 1: the circling direction.
        float rotDir = (Random.Range(0, 2) - 0.5f) * 2;

        while (true)
        {
            Vector3 preyPosition = huldra.PlayerCharacter.transform.position;

            playPosition = Vector3.zero;

            // Ray origins start at the full playDistance from the player along playDirection and
            // step inward by 20% each time (15, 12, 9, 6, 3, 0 with the default); the first
            // accessible hit is kept.
            for (int i = 5; i >= 0; i--)
            {
                Vector3 castOrigin = preyPosition + playDirection * huldra.playDistance * (i * 0.2f) + Vector3.up * 30;
                if (Physics.Raycast(castOrigin, Vector3.down, out rayHit, 30 * 2, LayersAndTags.AllWalkableLayers_Mask))
                {
                    playPosition = rayHit.point;

                    if (huldra.IsPointAccessible(playPosition))
                    {
                        break;
                    }
                }

                // If no accessible hit was found by the last step, the player's own position is
                // used.
                if (i == 0)
                {
                    playPosition = preyPosition;
                }
            }
			
			// She sprints only when the spot is more than 10 units away.
			float sprint = (playPosition - huldra.transform.position).magnitude > 10 ? 1 : 0;

            huldra.MoveTo(playPosition, 1, sprint);

            float toPlayerDist = (preyPosition - huldra.transform.position).magnitude;

            if (toPlayerDist < huldra.playDistance * 1.5f)
            {
                // Within 1.5 times playDistance, the direction turns 30 degrees per update (60
                // when bothered), so she circles the player.
                playDirection = Quaternion.AngleAxis(30 * rotDir * (huldra.beingBothered.IsTrue ? 2 : 1), Vector3.up) * playDirection;
            }

            yield return new WaitForSeconds(delay);
        }
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        // Each round of play is one playTimeReduction shorter: 8, then 7, then 6 seconds with the
        // defaults.
        huldra.maxPlayTime -= huldra.playTimeReduction;

        if (pathUpdate != null) {
            huldra.StopCoroutine(pathUpdate);
        }
        huldra.StopWalking();

        yield break;
    }
}
