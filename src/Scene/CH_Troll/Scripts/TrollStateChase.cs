/*
 * Holds the attack and chase states of the troll state machine. Chase voices anger, briefly locks
 * onto the player, re-paths to the last seen position and charges when a charge is possible. Each
 * frame it computes kill, which the machine's transition reads to enter Attack. Attack marks the
 * player killed, calls the player's Die handler, plays the death sound and music, and holds the
 * troll still.
 */
using System;
using System.Collections;
using UnityEngine;

public class TrollState_Attack : FSMState
{
    CH_TrollAI troll;

    public TrollState_Attack(FSMMachine fsm): base(fsm)
    {
        this.stateName = "state_Attack";
        this.troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine()
    {
		troll.playerKilled = true;

		// Keeps 30% of the current speed so the troll slows sharply on impact.
		troll.body.velocity = troll.body.velocity * 0.3f;

		Player player = UnityEngine.Object.FindObjectOfType<Player>();
		// Delivered by SendMessage, so a Die method on the player object receives 5.0f.
		player.SendMessage("Die", 5.0f);

		UnfabricManager.PlayEvent("DeathFrom" + troll.trollSoundName, troll.gameObject);
		UnfabricManager.PlayEvent("DeathMusic", troll.gameObject);

		AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_TROLL);

        yield break;
    }

    protected override void StateUpdate()
    {
        troll.SetMovement(Vector3.forward, 0);
        // Keeps the troll marked as sitting, which the troll's Update turns into sneak input.
        troll.IsSitting = true;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        yield break;
    }
}


public class TrollState_Chase : FSMState
{
    CH_TrollAI troll;
    /// <summary>
    /// These cooldowns are fields and keep their values between visits to the state.
    /// </summary>
    float pathfindCooldown = 0.0f;
    float voiceCooldown = 0.0f;

    public bool kill = false;

    public TrollState_Chase(FSMMachine fsm): base(fsm)
    {
        this.stateName = "state_Chase";
        this.troll = fsm.GetComponent<CH_TrollAI>();
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        this.troll.VoiceAnger();
		this.troll.StopWalking();
		// Cleared on entry so a value left from an earlier chase does not trigger an attack.
		kill = false;
        this.troll.Movement.behaviourOptions.lockOnTarget = this.troll.PlayerCharacter.gameObject;
        this.troll.Movement.behaviourOptions.lockOn = true;

        // Locks on for up to 3 s minus how long level 2 has already held; after 0.5 s of level 2
        // the lock lasts 2.5 s.
        float waitTime = Mathf.Clamp(3 - troll.detectionLevel2.TimeTrueFor, 0, 3);

        yield return new WaitForSeconds(waitTime);

        this.troll.Movement.behaviourOptions.lockOn = false;

        GlobalVariables.Instance.SetValue("TrollChasing", 1);
    }

    protected override void StateUpdate()
    {
        if (pathfindCooldown <= 0.0f)
		{
			troll.MoveTo(troll.lastSeenPlayerPos, 1f, 1f);
			// Paths are recomputed at most every 2 s.
			pathfindCooldown = 2.0f;
		}

		pathfindCooldown -= Time.deltaTime;

        // A charge needs a clear line and a sighting within the last second, and it replaces path
        // following with direct input.
        if(troll.playerChargable.IsTrue && troll.detectionLevel1.TimeSinceTrue < 1.0f)
        {
            troll.StopWalking();

            Vector3 dir = Vector3.ProjectOnPlane(troll.lastSeenPlayerPos - troll.transform.position, Vector3.up).normalized;
            // A speed of 2 maps to full movement and full sprint in SetMovement.
            troll.SetMovement(dir, 2);
        }

        if(voiceCooldown <= 0)
        {
            if (!troll.CheckAudioVocalizing())
            {
                troll.VoiceAnger();
            }

            voiceCooldown = UnityEngine.Random.Range(5.0f, 20.0f);
        }

        voiceCooldown -= Time.deltaTime;

        // Check if we should start doing an attack
        Vector3 dirToPlayer = troll.PlayerCharacter.transform.position - troll.transform.position;
        float distToPlayer = dirToPlayer.magnitude;
        dirToPlayer = dirToPlayer.normalized;

        float requiredDist = troll.Movement.ScaledRadius + troll.PlayerCharacter.Movement.ScaledRadius;
        // An attack needs the player within both radii plus 2 m, noticed within 0.5 s, and in
        // front; with radii 1 and 0.4 that is under 3.4 m.
        kill = distToPlayer < (requiredDist + 2) && troll.detectionLevel1.TimeSinceTrue < 0.5f && Vector3.Dot(dirToPlayer, troll.transform.forward) > 0;
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        // The lock is released here too, in case the state is left before the entry wait ends.
        this.troll.Movement.behaviourOptions.lockOn = false;
        this.troll.StopWalking();

        GlobalVariables.Instance.SetValue("TrollChasing", 0);

        yield break;
    }
}
