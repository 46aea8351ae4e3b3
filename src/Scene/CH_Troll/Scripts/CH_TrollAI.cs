/*
 * Drives a troll character: it builds its state machine, turns sight, flashlight and hearing
 * checks into two detection flags, and sets movement, voice and music. Start builds the FSM,
 * caches components, finds the player by tag and starts two music tracks at zero volume. Each
 * Update then refreshes eye and feet positions and the player distance, recomputes the detection
 * and reachability flags, and crossfades the music. The state classes read these flags and
 * lastSeenPlayerPos, and they act back through SetMovement, VoiceGroan and VoiceAnger.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using RootMotion.FinalIK;

// We've pretty much combined the troll and agent into a singular class
public class CH_TrollAI : Character
{
    public FSMMachine myFSM;
    public Rigidbody body;
    CapsuleCollider capsule;

    Seeker seeker;
    MovementBiped player;
    Flashlight flashlight;
    public Transform headTransform;

    AudioSource musicSource1;
    AudioSource musicSource2;
    
    public AudioClip musicClip1;
    public AudioClip musicClip2;
    float musicLevel1;
    float musicLevel2;
    
    /// <summary>
    /// Level 1 means the player is noticed: seen within range, lit by the flashlight within 40, or
    /// heard. Level 2 means noticed closely and is what starts a chase.
    /// </summary>
    public AIFlag detectionLevel1 = new AIFlag();
    public AIFlag detectionLevel2 = new AIFlag();

    /// <summary>
    /// True when a straight sphere cast toward the player is clear, or when the player is within
    /// two troll radii.
    /// </summary>
    public AIFlag clearTochargePlayer = new AIFlag();
    /// <summary>
    /// When true, the view cone is cut off on the troll's left side.
    /// </summary>
    public bool blindOnLeftEye = true;
    public float eyeSightQuality = 1.0f;

    public GameObject homeObject;
    public GameObject travelGoal;

    public bool sleepAfterTravel = true;

    public float wanderRange = 25.0f;

    public AIFlag isRunning = new AIFlag();

    public String trollSoundName = "Troll";

    private Vector3 homePosition = Vector3.zero;

    public AIFlag playerCantHearMe = new AIFlag();

    #region Properties
    public Vector3 positionOfFeet { get; set; }
    public Vector3 positionOfEyes { get; set; }

    /// <summary>
    /// Gets the forward vector of the head.
    /// </summary>
    public Vector3 directionOfEyes { get; set; }
    /// <summary>
    /// Distance from the troll's feet to the player's bottom point, refreshed each Update.
    /// </summary>
    public float playerDistance { get; set; }
    /// <summary>
    /// Once set, music fades out and running breath sounds are no longer started.
    /// </summary>
    public bool playerKilled { get; set; }
    
    public Vector3 HomePosition
    {
        get { return homePosition; }
    }
    
    public Vector3 lastSeenPlayerPos { get; set; }
    public bool IsSitting { get; set; }
    public bool IsAsleep { get; set; }
    #endregion

    protected override void Start()
    {
        base.Start();

        // The FSM is built before the component fields below are filled in.
        InitializeFSM();

        Movement = GetComponent<MovementBiped>();
        this.gamepad = GetComponent<VirtualGamepad>();
        this.body = GetComponent<Rigidbody>();
        this.capsule = GetComponent<CapsuleCollider>();
        // Throws if no object carries the player tag or it lacks MovementBiped.
        this.player = GameObject.FindGameObjectWithTag(LayersAndTags.Player_Tag).GetComponent<MovementBiped>();
        this.flashlight = player.GetComponent<Flashlight>();
        this.seeker = GetComponent<Seeker>();

        // Set up music

        musicSource1 = gameObject.AddComponent<AudioSource>();
        musicSource2 = gameObject.AddComponent<AudioSource>();

        TUtilities.InitializeAudioSourceForBGM(musicSource1);
        TUtilities.InitializeAudioSourceForBGM(musicSource2);

        musicSource1.clip = musicClip1;
        musicSource2.clip = musicClip2;

        musicSource1.volume = 0;
        musicSource2.volume = 0;

        // Both tracks play from the start at zero volume, so Update can crossfade them without
        // restarting clips.
        musicSource1.Play();
        musicSource2.Play();

        if (homeObject != null)
        {
            homePosition = homeObject.transform.position;
        }
        else
        {
            // Without homeObject, home is where the troll stood at Start.
            homePosition = transform.position;
        }
    }

    protected override void Update()
    {
        base.Update();    

        positionOfFeet = this.transform.position;
        positionOfEyes = headTransform.position;

        // The head's up axis minus its right axis, flattened to the horizontal plane, is used as
        // the gaze direction.
        directionOfEyes = Vector3.ProjectOnPlane(headTransform.up - headTransform.right, Vector3.up).normalized;

        Vector3 distToPlayer = player.BottomPos - positionOfFeet;
        playerDistance = distToPlayer.magnitude;

        GlobalVariables.Instance.SetValue("TrollDistance", (int) playerDistance);
            
        // The player-can't-hear flag is set when the global CantHearTroll value is above zero,
        // except in the chase, investigate and search states, which keep the troll audible.
        playerCantHearMe.IsTrue = GlobalVariables.Instance.GetValue("CantHearTroll") > 0 && myFSM.currentState.stateName != "state_Chase" && myFSM.currentState.stateName != "state_Investigate" && myFSM.currentState.stateName != "state_SearchForPlayer";
        CheckPlayerDetection();

        clearTochargePlayer.IsTrue = IsPointReachable(player.BottomPos) || playerDistance < Movement.ScaledRadius * 2;

        // The troll keeps looking at the last known position for half a second after detection
        // ends.
        if (detectionLevel1.TimeSinceTrue < 0.5f)
        {
            this.SetLookAtTarget(lastSeenPlayerPos, false);
        }
        
        isRunning.IsTrue = this.animator.GetFloat("Forward") > 1.3f;

        // Breathing starts after one second of running, only when no groan, anger or breath event
        // is active on this object and the player-can't-hear flag has been off for over a second.
        if (isRunning.TimeTrueFor > 1 && !playerKilled && !(CheckAudioVocalizing() || CheckAudioBreathing()) && playerCantHearMe.TimeSinceTrue > 1)
        {
            UnfabricManager.PlayEvent(trollSoundName + "RunBreathe", gameObject);
        }
        else if (isRunning.TimeSinceTrue > 1)
        {
            UnfabricManager.StopEvent(trollSoundName + "RunBreathe", gameObject);
        }

        // At 0.05 per second a full fade takes 20 s; at 0.75 per second, chase music rises fully
        // in about 1.3 s.
        float tempFactor = Time.deltaTime * 0.05f;
        float tempFactor2 = Time.deltaTime * 0.75f;

        // Roughly (70 - distance) / 30, clamped: at 55 m it is 0.5, it reaches 1 at about 40 m and
        // 0 at 70 m.
        float music_Peaceful = Mathf.Clamp01((playerDistance * -1 + 70) * 0.0333f);

        if (playerCantHearMe.IsTrue)
        {
            music_Peaceful = 0;
        }

        float music_Chase = (myFSM.currentState.GetType() == typeof(TrollState_Chase)) ? 1 : 0;

        if(playerKilled)
        {
            music_Peaceful = music_Chase = 0;
            // After a kill both tracks fade to silence at 0.25 per second, taking about 4 s.
            tempFactor = tempFactor2 = Time.deltaTime * 0.25f;
        }

        musicLevel1 += Mathf.Clamp(music_Peaceful - musicLevel1, -tempFactor, tempFactor);
        // Chase music rises at the fast rate but falls at the slow one.
        musicLevel2 += Mathf.Clamp(music_Chase - musicLevel2, -tempFactor, (music_Chase > musicLevel2) ? tempFactor2 : tempFactor);

        musicSource1.volume = musicLevel1 * 0.2f;
        musicSource2.volume = musicLevel2 * 0.4f;

        if (IsSitting)
        {
            // Mirrors IsSitting into the virtual gamepad's sneak input.
            gamepad.SneakValue = 1;
        }
        else
        {
            gamepad.SneakValue = 0;
        }

        if (detectionLevel2.IsTrue)
        {
            Debug.DrawLine(positionOfEyes, positionOfEyes + directionOfEyes * 10, Color.red);
        }
        else if (detectionLevel1.IsTrue)
        {   
            Debug.DrawLine(positionOfEyes, positionOfEyes + directionOfEyes * 10, Color.yellow);
        }
        else
        {
            Debug.DrawLine(positionOfEyes, positionOfEyes + directionOfEyes * 10, Color.white);
        }

    }

    void OnCollisionEnter(Collision col)
    {
        if(col.gameObject.layer == LayersAndTags.Player_Layer)
        {
            // This lasts only until the next CheckPlayerDetection call, which assigns the flag
            // again.
            detectionLevel2.IsTrue = true;
        }
    }
    #region FSM
    void InitializeFSM()
    {
        myFSM = TrollFSMCreator.CreateTrollFSM(this);
        myFSM.StartMachine();
        
    }

    void CheckPlayerDetection()
    {
        //Sound
        bool canHearSomething = false;

        //Eyes
        bool seesSomething = false;
        bool seesSomethingClosely = false;
        bool isFlashlight = false;
        bool isFlashlightClose = false;

        Vector3 dirToHead = (player.CenterPos - positionOfEyes).normalized;
        float distToEyes = (player.CenterPos - positionOfEyes).magnitude;

        // The horizontal axis at a right angle to the gaze; a dot product above -0.4 with it
        // excludes the far left when blindOnLeftEye is set.
        Vector3 perpendicularDirToHead = Vector3.Cross(Vector3.up, directionOfEyes).normalized;
        Vector3 dirToPlayerFromHead = Vector3.ProjectOnPlane(player.CenterPos - positionOfEyes, Vector3.up).normalized;
        // A dot product above 0.4 with the gaze limits the view to about 66 degrees either side.
        bool playerInSideView = Vector3.Dot(directionOfEyes, dirToPlayerFromHead) > 0.4f && (Vector3.Dot(perpendicularDirToHead, dirToPlayerFromHead) > -0.4f || !blindOnLeftEye);

        LayerMask lineMask = LayersAndTags.AllSeeableLayers_Mask;
        // The player is visible when a 0.5-radius sphere cast from the eyes to the player's center
        // hits no seeable layer.
        bool canSeePlayer = !Physics.SphereCast(new Ray(positionOfEyes, dirToHead), 0.5f, distToEyes, lineMask);

        if (canSeePlayer && playerInSideView && !IsAsleep)
        {
            // Effective distance: crouching triples it, eyesight divides it (quality is floored at
            // 0.1), and a torch above 0.5 strength quarters it. For example, a crouching player at
            // 8 m counts as 24, seen but not close; with a lit torch it counts as 6, which is
            // close.
            float distToSeeTroll = playerDistance * ((player.outputInfo.crouchAmount > 0.5f) ? 3.0f : 1.0f);

            distToSeeTroll = distToSeeTroll / Mathf.Max(eyeSightQuality, 0.1f);

            if(PlayerCharacter.Torch.FireStrength > 0.5f)
            {
                distToSeeTroll /= 4.0f;
            }

            if (distToSeeTroll < 30f)
            {
                seesSomething = true;

                if (distToSeeTroll < 15f)
                {
                    seesSomethingClosely = true;
                }
            }
        }

        //Check for flashlight detection 
        if (flashlight.ShiningOnObject(headTransform.position))
        {
            Vector3 distBetweenFlashlightTroll = (positionOfEyes - flashlight.lightSource.transform.position);

            // Squared lengths are compared against 40 squared and 20 squared, so no square root is
            // needed.
            if (distBetweenFlashlightTroll.sqrMagnitude <= 40*40)
            {
                isFlashlight = true;
            }

            if (distBetweenFlashlightTroll.sqrMagnitude <= 20*20)
            {
                isFlashlightClose = true;
            }
        }

        //Check for if the player makes any noise nearby
        List<AISound> soundsHeard = AIHearingSystem.GetHeardSounds(positionOfFeet, 1f);

        if (soundsHeard.Count > 0)
        {
            canHearSomething = true;
        }

        // Both flags are fully recomputed each call, so they drop as soon as nothing is detected.
        detectionLevel1.IsTrue = seesSomething || isFlashlight || canHearSomething;
        detectionLevel2.IsTrue = seesSomethingClosely || isFlashlightClose;

        if (detectionLevel1.IsTrue)
        {
            // This is updated by any level 1 cue, including sound or the flashlight, and it always
            // stores the player's true position.
            lastSeenPlayerPos = player.BottomPos;
        }
    }

    #endregion

    #region Behaviors
    #region Audio
    /// <summary>
    /// Checks only events on this troll's own game object.
    /// </summary>
    public bool CheckAudioVocalizing()
    {
        if (UnfabricManager.IsEventActive(trollSoundName + "Groan", gameObject) ||
            UnfabricManager.IsEventActive(trollSoundName + "Anger", gameObject))
        {
            return true;
        }
        else return false;
    }
    
    /// <summary>
    /// Crude method to ensure no more than one troll is running breath sounds at a time
    /// </summary>
    /// <returns></returns>
    public bool CheckAudioBreathing()
    {
        if (UnfabricManager.IsEventActive(trollSoundName + "RunBreathe", gameObject))
        {
            return true;
        }
        else return false;
    }
    #endregion
    #endregion


    protected bool IsPointReachable(Vector3 point)
    {
        LayerMask collisionLayers = LayersAndTags.AllStoppingLayers_Mask;

        // The cast uses three quarters of the troll's radius, lifted by that radius plus 0.4 above
        // both ends so that it clears the ground.
        float agentRadius = Movement.ScaledRadius * 0.75f;
        Vector3 upOffset = Vector3.up * (agentRadius + 0.4f);

        Vector3 start = Movement.BottomPos + upOffset;
        Vector3 end = point + upOffset;
        RaycastHit hit = new RaycastHit();

        // Stopping one radius short keeps the sphere from hitting whatever the target point stands
        // on.
        return !Physics.SphereCast(start, agentRadius, end - start, out hit, (end - start).magnitude - agentRadius, collisionLayers);
    }

    #region New helpers

    //Manually driving gamepad/movement helpers for sitting or anything else

    public void SetMovement(Vector3 direction, float speed)
    {
        // While the animator's Sit flag is set, movement requests are ignored.
        if (this.animator.GetBool("Sit"))
        {
            return;
        }

        direction = Vector3.ProjectOnPlane(direction, Vector3.up);
        direction.Normalize();

        // A speed from 0 to 1 sets walk input, and from 1 to 2 adds sprint. For example, 1.5 gives
        // full movement with sprint 0.5, 2 gives full sprint, and 0.5 gives half movement with no
        // sprint.
        float sprint = Mathf.Clamp(speed - 1.0f, 0, 1);
        speed = Mathf.Clamp(speed, 0, 1);

        if(gamepad != null)
        {
            gamepad.SetMovementInput(direction * speed);
            gamepad.SprintValue = sprint;
        }
    }
    #endregion

    #region Voice

    public void VoiceGroan()
    {
        if (playerCantHearMe.IsTrue)
        {
            return;
        }

        // The other voice event and the breathing are stopped first, so only one vocal sound plays
        // at a time.
        UnfabricManager.StopEvent(trollSoundName + "RunBreathe", gameObject);
        UnfabricManager.StopEvent(trollSoundName + "Anger", gameObject);
        UnfabricManager.PlayEvent(trollSoundName + "Groan", gameObject);
    }

    public void VoiceAnger()
    {
        if (playerCantHearMe.IsTrue)
        {
            return;
        }

        UnfabricManager.StopEvent(trollSoundName + "RunBreathe", gameObject);
        UnfabricManager.StopEvent(trollSoundName + "Groan", gameObject);
        UnfabricManager.PlayEvent(trollSoundName + "Anger", gameObject);
    }
    
    #endregion

    #region Interface

    public void TravelTo()
    {
        // The state is found by its name string, so it must match the name set in the travel
        // state's constructor.
        FSMState travelState = myFSM.allStates.Find(x=> x.stateName == "state_TravelToGoal");

        if(travelState != null && travelGoal != null)
        {
            myFSM.SetState(travelState);
        }
        else
        {
            UnityEngine.Debug.LogError("Troll lacks travel state or location.");
        }
    }

    public void TriggerLosePlayer()
    {
        // Only sets the kill flag, which silences music and breathing; the current state is left
        // unchanged.
        playerKilled = true;
    }
    #endregion
}
