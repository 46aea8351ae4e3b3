/*
 * Drives a crow through a state machine run in FixedUpdate: sitting on a CrowSitLocation, taking
 * off, flying freely in the current CrowZone, flying to a free perch, and landing. Each physics
 * step runs the current state's branch, then records whether the state changed. On a change, the
 * next step runs that state's entry code and timeInState restarts from zero. Perches are claimed
 * from the zone and released on takeoff, on a failed approach or when kicked out, so occupancy is
 * shared with CrowSitLocation. FlyToGoal rotates and pushes the body toward flyGoal, and
 * FindRandomFlyGoal picks free-flight goals inside the zone.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class CrowLogic : MonoBehaviour {

    /// <summary>
    /// These animators receive the Flying bool and the Climbing float. If the list is left empty,
    /// Start fills it with every child Animator.
    /// </summary>
    public List<Animator> animators = new List<Animator>();
    public float baseFlySpeed = 1.0f;

 
    public enum CrowStates
    {
        SITTING,
        TAKING_OFF,
        FLYING_FREE,
        FLYING_TO_LAND,
        LANDING,
        NULL_STATE
    }
    public CrowStates currentCrowState;
    /// <summary>
    /// NULL_STATE is handled by no branch, so the first recorded state always differs from it.
    /// </summary>
    private CrowStates previousCrowState = CrowStates.NULL_STATE;
    /// <summary>
    /// Starts true so the first physics step runs the entry code of the state set in the inspector.
    /// </summary>
    private bool enterState = true;
    /// <summary>
    /// Seconds allowed in the sitting or free-flying state before moving on; it is rolled again on
    /// entry.
    /// </summary>
    private float behaviourInterval = 10;
    private float timeOfEnterState;
    private float timeInState;

    private LayerMask collideMask = 0;

    private Rigidbody body;

    private float flyingSpeed;
    private Vector3 flyGoal = Vector3.zero;
    private Vector3 flatForward = Vector3.zero;
    private Vector3 flatRight = Vector3.zero;

    private CrowSitLocation currentSitLocation;
    /// <summary>
    /// Copied from the perch's dropDownOnDeparture when the perch is claimed. It selects the
    /// takeoff style and is cleared when takeoff ends.
    /// </summary>
    private bool dropFromSitLocation;

    /// <summary>
    /// A smoothed 0..1 measure of how far the nose points away from the goal; FlyToGoal uses it to
    /// raise the steering and thrust amount.
    /// </summary>
    private float turningNeed;

    void Start()
    {
        if(animators.Count == 0)
            animators.AddRange(gameObject.GetComponentsInChildren<Animator>());

        body = gameObject.GetComponent<Rigidbody>();
        // Gravity is off and drag is 2: the crow moves only through the forces and MovePosition
        // calls here, and drag bleeds off speed between pushes.
        body.useGravity = false;
        body.isKinematic = false;
        body.drag = 2;
        // Raycasts in this class hit only the terrain and graphics-collider layers.
        collideMask = (1 << LayersAndTags.Terrain_Layer | 1 << LayersAndTags.GraphicsCollider_Layer);

        TrailRenderer rend = GetComponent<TrailRenderer>();
        if (rend != null)
        {
            // Gives each crow's trail a random RGB color.
            rend.materials[0].color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), 100.0f);
        }
    }

    void Update()
    {
 
    }

    public void WingFlap()
    {
    }

    void FixedUpdate()
    {
        // Horizontal forward and right are recomputed every step for steering, banking and the
        // ground ray.
        flatForward = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
        flatRight = Vector3.Cross(Vector3.up, flatForward);

        // Speed scales with the crow's x scale; for example, base 1 at scale 0.01 gives 1 × 0.01 ×
        // 2200 = 22.
        flyingSpeed = baseFlySpeed * transform.localScale.x * 2200;
        if(currentCrowState == CrowStates.SITTING)
        {
            if(enterState)
            {
                // Entry rolls a sitting time of 2–20 s, claims a perch if none is held, and stops
                // all motion. Perches with disallowRandomDepartures raise the interval to 10000 s,
                // so in practice only a zone change or a kick makes the crow leave.
                RandomizeBehaviourInterval();

                if(currentSitLocation == null)
                {
                    GetSitLocation();
                }
                body.velocity = Vector3.zero;

                if(currentSitLocation != null)
                {
                    if(currentSitLocation.disallowRandomDepartures)
                    {
                        behaviourInterval = 10000;
                    }
                }
            }

            if(currentSitLocation != null)
            {
                // Pins the crow to the perch every step. It turns toward the perch's rotation with
                // a slerp factor that grows with timeInState, so alignment starts slowly and then
                // speeds up.
                body.MovePosition(currentSitLocation.transform.position);
                body.MoveRotation(Quaternion.Slerp(body.rotation, currentSitLocation.transform.rotation, Time.deltaTime * timeInState * 0.05f));
            }


            // Takes off when there is no perch, when the sitting time has run out, or when the
            // current zone is no longer the perch's zone.
            if(currentSitLocation == null)
            {
                currentCrowState = CrowStates.TAKING_OFF;
            }
            else if(timeInState > behaviourInterval)
            {
                currentCrowState = CrowStates.TAKING_OFF;
            }
            else if(CrowZone.CurrentZone != currentSitLocation.MyZone)
            {
                currentCrowState = CrowStates.TAKING_OFF;
            }
        }
        else if (currentCrowState == CrowStates.TAKING_OFF)
        {
            if(enterState)
            {
                // Entry frees the perch. A drop departure aims 2 units ahead and 20 up; a normal
                // one aims 20 ahead and 10 up.
                ReleaseSitLocation();

                if(dropFromSitLocation)
                {
                    flyGoal = body.position + transform.forward * 2 + Vector3.up * 20;
                }
                else
                {
                    flyGoal = body.position + transform.forward * 20 + Vector3.up * 10;
                }
            }

            // For the first 0.3 s of a drop departure the crow only tips its nose toward flat
            // forward plus down, with no thrust.
            if(timeInState < 0.3f && dropFromSitLocation)
            {
                body.MoveRotation(Quaternion.Slerp(body.rotation, Quaternion.LookRotation(flatForward + Vector3.down), Time.deltaTime * 10));
            }
            else
            {
                FlyToGoal(1.3f);
            }

            // Takeoff ends after 1 s. A drop departure then re-aims 20 ahead and 10 up from its
            // current position.
            if(timeInState >= 1.0f)
            {
                if(dropFromSitLocation)
                    flyGoal = body.position + transform.forward * 20 + Vector3.up * 10;
        
                dropFromSitLocation = false;
                currentCrowState = CrowStates.FLYING_FREE;
            }
        }
        else if (currentCrowState == CrowStates.FLYING_FREE)
        {
            if(enterState)
            {
                RandomizeBehaviourInterval();
            }

            // Picks a new goal when none is set (the zero vector, sqrMagnitude below 1) or when
            // the crow is within 5 units of the goal (25 squared).
            if (flyGoal.sqrMagnitude < 1f || (transform.position - flyGoal).sqrMagnitude < 25)
            {
                FindRandomFlyGoal();
            }
            FlyToGoal(1.0f);

            if(timeInState > behaviourInterval)
            {
                currentCrowState = CrowStates.FLYING_TO_LAND;
            }
        }
        else if(currentCrowState == CrowStates.FLYING_TO_LAND)
        {
            if(enterState)
            {
                // Entry claims a free perch in the current zone and aims at it; with no perch, the
                // check below returns the crow to free flight.
                GetSitLocation();

                if(currentSitLocation != null)
                {
                    flyGoal = currentSitLocation.transform.position;
                }
            }
            FlyToGoal(1.0f);

            // Gives up after 15 s or when no perch was found, releasing any claim. Otherwise it
            // switches to landing within about 3.16 units (squared distance 10).
            if(currentSitLocation == null || timeInState > 15.0f)
            {
                ReleaseSitLocation();
                currentCrowState = CrowStates.FLYING_FREE;
            }
            else if((flyGoal - transform.position).sqrMagnitude <= 10)
            {
                currentCrowState = CrowStates.LANDING;
            }
        }
        else if (currentCrowState == CrowStates.LANDING)
        {
            
            // Adding -1.5 times the velocity leaves -0.5 times it, so the speed halves and flips
            // direction each step and quickly dies out.
            body.AddForce(-body.velocity * 1.5f, ForceMode.VelocityChange);
            if(currentSitLocation != null)
            {
                // Levels the crow to its horizontal heading while easing its position toward the
                // perch. The lerp factor grows with time in state, and sitting begins after 3 s.
                Quaternion wantedRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Vector3.up));
                body.MoveRotation(Quaternion.Slerp(body.rotation, wantedRotation , Time.deltaTime * 1.4f));
               
                body.MovePosition(Vector3.Lerp(transform.position, currentSitLocation.transform.position, Time.deltaTime * 3.0f * timeInState));
            }

            if(timeInState >= 3.0f)
            {
                currentCrowState = CrowStates.SITTING;
            }
        }

        //update animators flight state
        for (int i = 0; i < animators.Count; i++)
        {
            // Flying is true in every state except SITTING and LANDING.
            animators[i].SetBool("Flying", currentCrowState != CrowStates.SITTING && currentCrowState != CrowStates.LANDING);
        }

        //track if we have changed state, and therefore should run enterstate code on next update
        enterState = (currentCrowState != previousCrowState);
        previousCrowState = currentCrowState;

        if(enterState)
        {
            // On a state change the entry time is reset, so timeInState is 0 when the entry code
            // runs on the next step.
            timeOfEnterState = Time.timeSinceLevelLoad;
        }
        timeInState = Time.timeSinceLevelLoad - timeOfEnterState;
    }

    /// <summary>
    /// Rotates the nose toward the goal and banks toward the side of the turn, then pushes along
    /// forward as a velocity change. The goal is raised 0.5 units. Outside the landing states, a
    /// ray forward and steeply down caps the effective distance at the ground distance, so nearby
    /// ground counts like a close goal.
    /// </summary>
    private void FlyToGoal(float speedMultipy)
    {
        float deltaTime = Time.deltaTime;

        bool landing = currentCrowState == CrowStates.FLYING_TO_LAND || currentCrowState == CrowStates.LANDING;

        Vector3 fixedFlyGoal = flyGoal + new Vector3(0.0f, 0.5f, 0.0f);
        Vector3 directionToGoal = (fixedFlyGoal - transform.position).normalized;
        float distanceToGoal = (fixedFlyGoal - transform.position).magnitude;

        //used to rotate towards direction bird wants to fly by
        Vector3 dirToFlyGoalFlat = Vector3.ProjectOnPlane(directionToGoal, Vector3.up).normalized;

        float raycastDistance = 100.0f;
        if (!landing)
        {
            RaycastHit foundHit = new RaycastHit();
            if (Physics.Raycast(body.position, flatForward + (Vector3.down * 2.0f), out foundHit, 100, collideMask))
            {
                raycastDistance = foundHit.distance;
            }
        }

        float powerMultipliedWithCurveMod = distanceToGoal > raycastDistance ? raycastDistance : distanceToGoal;

        //used to check the current incline for bank angle
        float forwardBankDegree = Mathf.Clamp01((Vector3.Dot(dirToFlyGoalFlat, flatForward) - 1) * -1);
        //gives you either left or right 90-degree direction of flight
        Vector3 forwardOrTurnRightValue 
            = (Vector3.Dot(dirToFlyGoalFlat, flatRight) >= 0) ? flatRight : -flatRight;
            
        float turningNeedTarget = Mathf.Clamp01((Vector3.Dot(directionToGoal, transform.forward) - 1) * -1);
        this.turningNeed = Mathf.Lerp(this.turningNeed, turningNeedTarget, deltaTime);

        //used for when crows are flying extra fast towards a destination
        float addedSpeedZone = Mathf.Clamp(60.0f - powerMultipliedWithCurveMod, 0.0f, 60.0f) / 20.0f;

        //estimation for how much force to add on update
        float forceAmount = (0.2f + this.turningNeed * 0.8f) * deltaTime * (1.0f + addedSpeedZone);

        Vector3 targetDirV3 = directionToGoal;

        float angleDelta = Vector3.Angle(transform.forward, targetDirV3) * Mathf.Deg2Rad;

        // Per-step rotation is capped by forceAmount and by the remaining angle, and only 0.75 of
        // it is applied.
        float turnSmoothToAdd = forceAmount < angleDelta ? forceAmount : angleDelta;

        Vector3 lerpedRotation 
            = Vector3.RotateTowards(
                transform.forward, 
                targetDirV3, 
                turnSmoothToAdd * 0.75f,
                0.0f);

        // The expected up vector leans toward the turn side by twice the bank degree.
        Vector3 banektExpectedUp = (Vector3.up + forwardOrTurnRightValue * forwardBankDegree * 2).normalized;

        float angle = Vector3.Angle(transform.up, banektExpectedUp) * Mathf.Deg2Rad;

        float turnSmooth = forceAmount < angle ? forceAmount : angle;

        // The dot product runs from 1 to -1, so this multiplier runs from 0.5 to 2.5, rolling
        // faster the further the up vector is from the target.
        float turnSmoothDot = 0.5f + (Vector3.Dot(banektExpectedUp, transform.up) - 1) * -1;

        Vector3 lerpedUp = Vector3.RotateTowards(transform.up, banektExpectedUp, turnSmooth * turnSmoothDot, 0.0f);

        // Thrust scale is 0.5 at zero effective distance and rises to 1 at 10 units. While landing
        // it is 0.2, rising to 1 at 20 units, which slows the approach near the perch.
        float rotatedPower = 0.5f + 0.5f * Mathf.Clamp01(powerMultipliedWithCurveMod * 0.1f);

        if (landing) {
            rotatedPower = 0.2f + 0.8f * Mathf.Clamp01(powerMultipliedWithCurveMod * 0.05f);
        }

        body.MoveRotation(Quaternion.LookRotation(lerpedRotation, lerpedUp));

        body.AddForce(transform.forward * (rotatedPower) * flyingSpeed * speedMultipy * deltaTime, ForceMode.VelocityChange);

        for (int i = 0; i < animators.Count; i++)
        {
            // Climbing is 3 times the sine of the pitch: 3 straight up, -3 straight down.
            animators[i].SetFloat("Climbing", Vector3.Dot(transform.forward, Vector3.up) * 3.0f);
        }
    }

    /// <summary>
    /// Inside a zone, tries up to 10 random points around flyCenter, within flyRadius horizontally
    /// and ±3 vertically. It keeps the first point with a clear line from the crow on the collide
    /// layers; after 10 blocked tries it aims at the center. With no zone, it picks a point within
    /// 20 units horizontally at a height of 45–55.
    /// </summary>
    private void FindRandomFlyGoal()
    {
        if(CrowZone.CurrentZone != null)
        {
            float flyRange = CrowZone.CurrentZone.flyRadius;
            int failures = 0;
            while (true)
            {
                flyGoal = CrowZone.CurrentZone.flyCenter.transform.position + new Vector3(Random.Range(-flyRange, flyRange), Random.Range(-3.0f, 3.0f), Random.Range(-flyRange, flyRange));
                Vector3 toFlyGoalV3 = flyGoal - this.body.position;
                if (!Physics.Raycast(this.body.position, toFlyGoalV3, toFlyGoalV3.magnitude, collideMask))
                    break;
                failures++;
                if(failures >= 10)
                {
                    flyGoal = CrowZone.CurrentZone.flyCenter.transform.position;
                    break;
                }
            }
        }
        else
        {
            //if there's no zone, fly erratically
            float xDir = Random.Range(-20.0f, 20.0f);
            float zDir = Random.Range(-20.0f, 20.0f);
            flyGoal = transform.position + new Vector3(xDir, 0.0f, zDir);
            float yHit = Random.Range(45.0f, 55.0f);
            flyGoal.y = yHit;
        }
    }

    /// <summary>
    /// Releases the current perch first, so a crow never holds two. The zone returns only a free
    /// perch or null.
    /// </summary>
    private void GetSitLocation()
    {
        ReleaseSitLocation();

        //find new site location
        if(CrowZone.CurrentZone != null)
        {
            CrowSitLocation location = CrowZone.CurrentZone.GetFreeSitLocation();

            if(location != null)
            {
                currentSitLocation = location;
                currentSitLocation.OccupySitLocation(this.gameObject);

                dropFromSitLocation = currentSitLocation.dropDownOnDeparture;
            }
        }
    }
    private void ReleaseSitLocation()
    {
        if(currentSitLocation != null)
        {
            currentSitLocation.UnoccupySitLocation();
        }
        currentSitLocation = null;
    }

    /// <summary>
    /// Forces a takeoff with entry code even mid-state, but only while a perch is held. The next
    /// physics step then runs the takeoff entry.
    /// </summary>
    public void KickOutFromSitLocation()
    {
        if(currentSitLocation != null)
        {
            ReleaseSitLocation();
            currentCrowState = CrowStates.TAKING_OFF;
            enterState = true;
        }
    }

    /// <summary>
    /// Sitting gets 2–20 s; any other state, which in practice is free flight, gets 2–60 s.
    /// </summary>
    private void RandomizeBehaviourInterval()
    {
        if(currentCrowState == CrowStates.SITTING)
        {
            behaviourInterval = Random.Range(2f, 20f);
        }
        else
        {
            behaviourInterval = Random.Range(2f, 60f);
        }
    }
}
