/*
 * A wolf character that heats up when the player's torch burns it or the flashlight shines on it,
 * glowing and playing particles as it does. Awake builds and starts the wolf state machine. Each
 * frame, the two light sources feed a burn level in 0..1 that rises while exposure exceeds 0.1 and
 * cools otherwise. The OnFire flag turns on above 0.8 and off below 0.4, and its changes start or
 * stop the burn sound. Roll is guarded by a flag so only one roll runs at a time. Attack jumps the
 * machine to a state named Attack if one exists.
 */
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;

public class Wolf : Character {
    public Renderer wolfRenderer;
    public List<ParticleSystem> particles;
    public List<Transform> hidingSpots;
    public List<Transform> waitingSpots;
    public LookAtIK lookIK;
    public Wolf brother;

    public bool SensitiveToSun = true;
    public bool SensitiveToMoon = true;

    protected FSMMachine fsm;

    public Animator Animator { get; private set; }

    public float AttackRange = 3;
    public float AggresiveRange = 10;

    /// <summary>
    /// Burn level, kept in 0..1. It is read each frame by the emission, the particles and the
    /// OnFire flag.
    /// </summary>
    float onFireness = 0;
    bool canRoll = true;

    public AIFlag OnFire = new AIFlag();

    protected override void Awake () {
        base.Awake();
        AlwaysStayOnGrid = true;
        wolfRenderer.material.EnableKeyword("_EMISSION");

        Animator = GetComponentInChildren<Animator>();

        fsm = WolfFSM.CreateWolfMachine(this);
        fsm.StartMachine();
    }

    protected override void Update () {
        base.Update();

        Vector3 distVector = PlayerCharacter.transform.position - transform.position;
        float distance = distVector.magnitude;

        float fireValue = 0;
        if (SensitiveToSun && playerIsHuntable.IsTrue) {
            float torchResult = 0;
            if (PlayerCharacter.Torch != null) {
                torchResult = PlayerCharacter.Torch.BurnAmount(gameObject);
            }
            fireValue += Mathf.Clamp01(torchResult);
        }

        if (SensitiveToMoon && playerIsHuntable.IsTrue) {
            float flashlightResult = 0;
            float flashlightLengthMax = 25;
            if (PlayerCharacter.Flashlight != null && distance < flashlightLengthMax && PlayerCharacter.Flashlight.ShiningOnObject(transform.position + Vector3.up)) {
                // Falls linearly with distance. At 10 units it is (25 − 10)/25 = 0.6, and at 25 or
                // more the beam has no effect.
                flashlightResult = (flashlightLengthMax - (PlayerCharacter.transform.position - transform.position).magnitude) / flashlightLengthMax;
            }
            fireValue += Mathf.Clamp01(flashlightResult);
        }

        if (fireValue > 0.1f) {
            // Heating scales with exposure, so full torch plus full beam (a value of 2) saturates
            // from cold in half a second.
            onFireness = Mathf.Clamp01(onFireness + Time.deltaTime * fireValue);
        } else {
            // Cools at 0.1 per second while on fire and 0.25 otherwise. A burning wolf therefore
            // takes 4 s to drop from 0.8 to 0.4.
            onFireness = Mathf.Clamp01(onFireness - Time.deltaTime * (OnFire.IsTrue ? 0.1f : 0.25f));
        }
        
        bool onFireBefore = OnFire.IsTrue;
        // Once burning, the wolf stays on fire until the level drops below 0.4, so small dips
        // around 0.8 do not flicker the state.
        OnFire.IsTrue = OnFire.IsTrue ? onFireness > 0.4f : onFireness > 0.8f;

        // Squared to keep low levels dim: a level of 0.5 gives 0.3 white, and 1 gives 1.2.
        Color emissColor = Color.white * (onFireness * onFireness * 1.2f);
        wolfRenderer.material.SetColor("_EmissionColor", emissColor);
        DynamicGI.SetEmissive(wolfRenderer, emissColor);

        foreach(ParticleSystem ps in particles) {
            // Particles play above 0.7 and stop below it. At exactly 0.7 neither branch fires, so
            // they keep their current state.
            if (!ps.isPlaying && onFireness > 0.7f) {
                ps.Play();
            } else if (ps.isPlaying && onFireness < 0.7f) {
                ps.Stop();
            }
        }

        if (OnFire.IsTrue && !onFireBefore) {
            // Moon sensitivity takes precedence, so a wolf sensitive to both plays the ice event.
            if (SensitiveToMoon) UnfabricManager.PlayEvent("WolfBurnIce", gameObject);
            else if (SensitiveToSun) UnfabricManager.PlayEvent("WolfBurnFire", gameObject);
        } else if (!OnFire.IsTrue && onFireBefore) {
            if (SensitiveToMoon) UnfabricManager.StopEvent("WolfBurnIce", gameObject);
            else if (SensitiveToSun) UnfabricManager.StopEvent("WolfBurnFire", gameObject);
        }
    }

    public void Roll(float t = 3) {
        if (canRoll) {
            StartCoroutine(RollRoutine(t));
        }
    }

    IEnumerator RollRoutine(float t) {
        canRoll = false;

        Animator.SetTrigger("Roll");

        
        float duration = 0;
        // Waits t seconds of frames before allowing another roll. Roll calls during that time are
        // ignored.
        while(duration < t) {
            yield return new WaitForEndOfFrame();
            duration += Time.deltaTime;
        }

        canRoll = true;
    }

    public void Attack() {
        FSMState attackState = fsm.allStates.Find(x => x.stateName == "Attack");
        if (attackState != null) {
            fsm.SetState(attackState);
        }
    }

    public void SetOnFire() {
        StartCoroutine(SetOnFireRoutine());
    }

    IEnumerator SetOnFireRoutine() {
        // Raises the level by 5 per second until it reaches 0.99, which takes about 0.2 s from
        // zero. Update clamps the value back into 0..1.
        while(onFireness < 0.99f) {
            onFireness += Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
    }
}
