/*
 * Base NPC component that combines head look-at IK, checks on whether the player can be seen or
 * reached, and movement driven through a VirtualGamepad. Each Update eases the IK target toward
 * the goal given by SetLookAtTarget, updates the chargeable, walking and huntable AIFlags, and,
 * with AlwaysStayOnGrid, returns the character to its last valid node after being off the grid for
 * a while. MoveTo asks the Seeker for a path, and MoveToPathFound starts TraversePath, which
 * steers until the end or a timeout and then reports through the callback. GoToPoint and
 * GoToTransform steer straight at a point. StopWalking resets all movement and reports any pending
 * move as Interrupted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

[RequireComponent(typeof(VirtualGamepad))]
[RequireComponent(typeof(Seeker))]
public class Character : MonoBehaviour {

    private Player playerCharacter;
    public virtual Player PlayerCharacter 
    {
        get
        {
            // Searches for a Player once and caches it; if none is found the result stays null and
            // the search runs again on the next access.
            return playerCharacter ?? (playerCharacter = FindObjectOfType<Player>());
        }
    }
    /// <summary>
    /// IK stuff
    /// </summary>
    private RootMotion.FinalIK.LookAtIK lookAtIK;
    /// <summary>
    /// World point the head aims at; Update rewrites it when the goal has to be clamped.
    /// </summary>
    private Vector3 lookAtGoal = Vector3.zero;
    /// <summary>
    /// Time.time of the last SetLookAtTarget call; the IK weight moves toward 1 only for 3 seconds
    /// after it, unless the target was set as permanent.
    /// </summary>
    private float lastIKCall = 0;
    private bool permanentIK = false;
    private bool lookAtEnabled = true;
    /// <summary>
    /// Degrees from flat forward beyond which the look goal is pulled back; Update lowers this to
    /// 80 percent as the goal points more steeply up or down.
    /// </summary>
    private float maxBackwardsIKAngle = 150;
    /// <summary>
    /// Pathfinding, locomotion and other stuff
    /// </summary>
    public Seeker pathfinder { get; protected set; }
    public MovementBiped Movement { get; protected set;}
    public VirtualGamepad gamepad { get; protected set; }
    public Animator animator { get; protected set; }
    public AIFlag playerIsHuntable = new AIFlag();
    public AIFlag playerChargable = new AIFlag();
    public AIFlag IsWalking = new AIFlag();
    protected bool isWalking;
    public float SprintWeight;
    public float SneakWeight;
    public bool AlwaysStayOnGrid;
    public float InputWeight = 1;
    public int GraphMask = -1;
    public float PathProgress { get; private set; }
    NNConstraint pathGridConstraint;
    /// <summary>
    /// Last walkable node the character stood on; it is used for teleporting back, for
    /// IsPointAccessible and for the huntable check.
    /// </summary>
    GraphNode lastValidNode;
    AIFlag OutOfBounds = new AIFlag();

    // Use this for initialization
    protected virtual void Awake () 
    {
        pathfinder = GetComponent<Seeker>() ?? gameObject.AddComponent<Seeker>();
        gamepad = GetComponent<VirtualGamepad>() ?? gameObject.AddComponent<VirtualGamepad>();
        Movement = GetComponentInChildren<MovementBiped>();
        animator = GetComponentInChildren<Animator>();
        isWalking = false;

        if (lookAtIK == null)
        {
            lookAtIK = GetComponentInChildren<RootMotion.FinalIK.LookAtIK>();
        }
        if (lookAtIK != null)
        {
            // Unparenting the IK target means positions written to it each Update stay in world
            // space instead of moving with the character.
            lookAtIK.solver.target.parent = null;
        }

        pathGridConstraint = new NNConstraint();
        // With this constraint, GetNearest only returns walkable nodes.
        pathGridConstraint.constrainWalkability = true;
        pathGridConstraint.walkable = true;
    }

    protected virtual void Start()
    {
    }
    // Update is called once per frame
    protected virtual void Update () 
    {
        if(lookAtIK != null && lookAtEnabled)
        {

            float gotoTime = Time.time - lastIKCall;

            Vector3 originalLookAt = lookAtIK.solver.head.transform.position;
            // Forward is flattened onto the ground plane so that the body's pitch does not change
            // the angle limits.
            Vector3 forwardThisFrame = Vector3.ProjectOnPlane(transform.forward,Vector3.up).normalized;
            Vector3 goalThisFrame = (lookAtGoal - originalLookAt).normalized;
            Vector3 currentThisFrame = (lookAtIK.solver.target.position - originalLookAt).normalized;

            Vector3 finalGoal = goalThisFrame;
            float angle = Vector3.Angle(forwardThisFrame,finalGoal);

            // For example, a level goal gives a 150 degree limit, and a goal direction with y of
            // 0.5 gives 135 degrees.
            float dynamicMaxIKAngle = Mathf.Lerp(maxBackwardsIKAngle, maxBackwardsIKAngle * 0.8f, Mathf.Abs(finalGoal.y));

            //Clamp how far back the head can rotate
            //So aimed point can't be too close to the back of the character
            if (angle >= dynamicMaxIKAngle)
            {
                float l = (lookAtGoal - originalLookAt).magnitude;
                // The goal is rotated from forward by exactly the limit around their common axis,
                // placing it on the edge of the allowed cone while keeping its distance l.
                finalGoal = (Quaternion.AngleAxis(dynamicMaxIKAngle, Vector3.Cross(forwardThisFrame,finalGoal).normalized) * forwardThisFrame);
                finalGoal = finalGoal.normalized;
                angle = Vector3.Angle(forwardThisFrame, finalGoal);

                lookAtGoal = originalLookAt + finalGoal * l;
            }

            float offsetInMaxRange = Mathf.Clamp01(angle / dynamicMaxIKAngle);
            // Turning slows toward the edge of the range; at 75 of 150 degrees the multiplier is 1
            // - 0.25 = 0.75, so the turn rate is 202.5 degrees per second.
            float rotationSpeedMultiplier = 1 - offsetInMaxRange * offsetInMaxRange;

            //Clamp heads rotation relative to old angles
            float speedInDegrees = Time.deltaTime * 270 * Mathf.Clamp(rotationSpeedMultiplier, 0.2f, 1);
            if (lookAtIK.solver.IKPositionWeight < 0.05f)
            {
                // While the IK weight is almost zero, the target may jump straight to the goal,
                // because the head is not visibly following it yet.
                speedInDegrees = 360;
            }
            if (Vector3.Angle(currentThisFrame, finalGoal) >= speedInDegrees)
            {

                float l = (lookAtGoal - originalLookAt).magnitude;
                // This caps how far the IK target can turn in one frame, measured from its current
                // direction toward the goal.
                finalGoal = (Quaternion.AngleAxis(speedInDegrees, Vector3.Cross(currentThisFrame, finalGoal).normalized) * currentThisFrame);
                finalGoal = finalGoal.normalized;
                angle = Vector3.Angle(forwardThisFrame, finalGoal);

                lookAtGoal = originalLookAt + finalGoal * l;
            }

            //Interpolate IKWeight progress to normal lookat use
            bool isInTime = (gotoTime < 3) || permanentIK;

            float frontAngle = dynamicMaxIKAngle * 0.7f;
            float biggestOffset = Mathf.Max(Vector3.Angle(forwardThisFrame, goalThisFrame), angle);
            // The weight falls linearly from 1 at 70 percent of the limit to 0 at the limit; with
            // a 150 degree limit, a 127.5 degree offset gives 0.5.
            offsetInMaxRange = Mathf.Clamp01((biggestOffset - frontAngle) / (dynamicMaxIKAngle - frontAngle));
            rotationSpeedMultiplier = 1 - offsetInMaxRange;

            //If not in time, stop using IK
            float targetWeight = isInTime ? 1 * rotationSpeedMultiplier : 0;
            // The weight rises by at most 0.75 per second but falls by up to 5 per second.
            float toIKDesired = lookAtIK.solver.IKPositionWeight + Mathf.Clamp(targetWeight - lookAtIK.solver.IKPositionWeight, -Time.deltaTime * 5, Time.deltaTime * 0.75f);

            lookAtIK.solver.target.position = lookAtGoal;
            lookAtIK.solver.IKPositionWeight = Mathf.Clamp01(toIKDesired);
        }
        else if(lookAtIK != null && !lookAtEnabled) {
            // When look-at is disabled, the weight drains at 10 per second.
            lookAtIK.solver.IKPositionWeight = Mathf.Clamp01(lookAtIK.solver.IKPositionWeight - Time.deltaTime * 10);
        }

        //Can see player
        bool canSeePlayer = false;
        // The sight test runs only when this object is not on the player layer.
        if(gameObject.layer != LayersAndTags.Player_Layer)
        {
            Vector3 rayDirection = PlayerCharacter.transform.position - transform.position;
            float distance = rayDirection.magnitude;
            // Sight is tested only within 30 units and when the height difference is under twice
            // the step height.
            if (distance < 30 && Mathf.Abs(rayDirection.y) < Movement.maxStepHeight * 2)
            {
                RaycastHit hit;
                // The sphere is cast from above the feet, at radius plus step height, so low steps
                // do not block the view; no hit on stopping layers means the player is visible.
                Vector3 from = transform.position + Vector3.up * (Movement.ScaledRadius + Movement.maxStepHeight);

                canSeePlayer = !Physics.SphereCast(from, Movement.ScaledRadius, rayDirection, out hit, distance, LayersAndTags.AllStoppingLayers_Mask);
            }
        }

        playerChargable.IsTrue = canSeePlayer;
        IsWalking.IsTrue = isWalking;

        if (AstarPath.active != null)
        {
            bool outOfBounds = true;
            // GetNearest returns the closest walkable node to the character.
            NNInfo info = AstarPath.active.GetNearest(transform.position, pathGridConstraint);
            if (info.node != null)
            {
                if (lastValidNode == null)
                {
                    lastValidNode = info.node;
                    outOfBounds = false;
                }
                else if (info.node.Area == lastValidNode.Area || !AlwaysStayOnGrid)
                {
                    lastValidNode = info.node;
                    outOfBounds = false;
                }
            }
            if(AlwaysStayOnGrid)
            {
                OutOfBounds.IsTrue = outOfBounds;
                if (OutOfBounds.TimeTrueFor > 5)
                {
                    if (lastValidNode != null)
                    {
                        // The character is placed one unit above the last valid node and any
                        // Rigidbody velocity is cleared, so it does not keep falling or sliding
                        // after the teleport.
                        transform.position = (Vector3)lastValidNode.position + Vector3.up;

                        Rigidbody enemyBody = GetComponent<Rigidbody>();
                        if (enemyBody != null)
                        {
                            enemyBody.velocity = Vector3.zero;
                        }
                    }
                }
            }
            NNInfo playerInfo = AstarPath.active.GetNearest(PlayerCharacter.transform.position, pathGridConstraint);
            // True here means unreachable: the player is more than one unit from the nearest
            // walkable point, or no node was found.
            bool playerIsHuntableState = (playerInfo.clampedPosition - PlayerCharacter.transform.position).magnitude > 1 || playerInfo.node == null;
            if(lastValidNode != null && !playerIsHuntableState)
            {
                // Otherwise the player is unreachable if on a different graph or area from the
                // character's last valid node.
                playerIsHuntableState = (lastValidNode.GraphIndex != playerInfo.node.GraphIndex) || lastValidNode.Area != playerInfo.node.Area;
            }
            // The player counts as huntable if reachable or in sight, and also only when
            // GameManager does not report the player as occupied and the PlayerInSafeZone variable
            // is 0.
            playerIsHuntable.IsTrue = (!playerIsHuntableState || playerChargable.IsTrue) && !GameManager.Instance.PlayerOccupied && GlobalVariables.Instance.GetValue("PlayerInSafeZone") == 0;
        }
    }
    public virtual void Die()
    {
        // The base class only logs an error; subclasses are expected to override this.
        Debug.LogError(name + " Die() in Character base not implemented");
    }
    public void SetLookAtTarget(Vector3 target, bool permanent = false)
    {
        lookAtGoal = target;
        // Each call restarts the 3-second window in which Update raises the IK weight.
        lastIKCall = Time.time;
        permanentIK = permanent;
    }
    public void SetLookAtEnabled(bool enabled)
    {
        lookAtEnabled = enabled;
    }
    public virtual bool CanSeeObject(GameObject target)
    {
        int viewingAngle = 90;
        int viewDistance = 20;
        Vector3 diff = target.transform.position - gameObject.transform.position;
        float dp = Vector3.Dot(diff.normalized, gameObject.transform.forward);
        // Acos of the dot product gives the angle from forward; 90 degrees on either side is
        // allowed, so anything not behind passes.
        float degAngleBetween = Mathf.Acos(dp) * (180 / Mathf.PI);

        LayerMask raycastLayers = LayersAndTags.Default_Mask | LayersAndTags.GraphicsCollider_Mask | LayersAndTags.Terrain_Mask;
        float distance = diff.magnitude;

        if (degAngleBetween <= viewingAngle && distance < viewDistance)
        {
            // The object counts as seen only if the ray to it hits nothing on the default,
            // graphics-collider or terrain layers.
            bool hitAnything = Physics.Raycast(transform.position, diff, distance, raycastLayers);
            return !hitAnything;
        }
        return false;
    }
    public bool IsPointAccessible(Vector3 point)
    {
        NNInfo info = AstarPath.active.GetNearest(point, pathGridConstraint);
        // A point is accessible only if its nearest walkable node is on the same graph and area as
        // the last valid node, so this returns false before any valid node has been recorded.
        if (info.node != null && lastValidNode != null && info.node.GraphIndex == lastValidNode.GraphIndex && info.node.Area == lastValidNode.Area)
        {
            return true;
        }
        return false;
    }
    ///PATHFINDING AND PATH MOVEMENT///
    public enum MoveCompleteStatus
    {
        Finished = 0,
        Interrupted = 1,
        FailedToFindPath = 2,
        Timeout = 3
    };
    /// <summary>
    /// nodesTraveled receives the index of the closest path point, not a count of completed
    /// segments.
    /// </summary>
    public delegate void TraversePathEndDelegate(MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target);
    public delegate void AttackDelegate(Collider[] hitColliders);
    Path pathToFollow;
    TraversePathEndDelegate traversePathCallback;
    /// <summary>
    /// Seconds TraversePath may stay with the same closest point before it gives up with Timeout.
    /// </summary>
    protected float moveToTimeOutLimit = 5.0f;
    public void StopWalking()
    {
        if (traversePathCallback != null)
        {
            // The callback is cleared after it is called, so the same move cannot be reported
            // twice.
            traversePathCallback(MoveCompleteStatus.Interrupted, 0, 0, 0.0f, Vector3.zero);
            traversePathCallback = null;
        }

        if (pathTraveler != null)
        {
            StopCoroutine(pathTraveler);
        }
        if (pointTraveler != null)
        {
            StopCoroutine(pointTraveler);
        }
        // Zeroing gamepad input stops the locomotion that SetMovement was driving.
        gamepad.SetMovementInput(Vector3.zero);
        isWalking = false;

        PathProgress = 0;
    }
    public virtual void MoveTo(Vector3 endPoint, float inputSpeed = 1, float inputSprint = 0, TraversePathEndDelegate callback = null, bool waitForInput = false)
    {
            // An earlier move is reported as Interrupted before the new callback replaces it.
            StopWalking();
            traversePathCallback = callback;
            InputWeight = inputSpeed;
            SprintWeight = inputSprint;

            // isWalking is set before the path request, so MoveToPathFound can tell whether
            // StopWalking ran while the path was being computed.
            isWalking = true;
            pathfinder.StartPath(transform.position, endPoint, MoveToPathFound, GraphMask);
    }
    void MoveToPathFound(Path _p)
    {
        // The path result is dropped if the walk was cancelled while the Seeker was working.
        if (!isWalking)
            return;
        ABPath p = _p as ABPath;
        if (p == null) throw new System.Exception("This function only handles ABPaths, do not use special path types");
        if (p.error)
        {
            Debug.LogWarning(name + ": " + p.errorLog);
            if (traversePathCallback != null)
            {
                // A failed path search is reported once as FailedToFindPath and leaves the
                // character not walking.
                traversePathCallback(MoveCompleteStatus.FailedToFindPath,0,0,0.0f,Vector3.zero);
            }
            traversePathCallback = null;
            isWalking = false;
            return;
        }
        pathToFollow = p;
        List<Vector3> path = pathToFollow.vectorPath;
        pathTraveler = StartCoroutine(TraversePath(path));
    }

    Coroutine pathTraveler;
    Coroutine pointTraveler;
    /// <summary>
    /// Each frame this finds the path point nearest the character, steers from it toward the next
    /// one, and nudges the body onto that segment. It ends when the nearest point is the last one,
    /// or after moveToTimeOutLimit seconds without the nearest point changing.
    /// </summary>
    public IEnumerator TraversePath(List<Vector3> points)
    {
        if (InputWeight <= 0)
        {

            Debug.LogWarning("TraversePath, travelSpeed is 0, not going to move.");
        }
        bool timedOut = false;
        float startTime = Time.time;
        int closestIndex = 0;
        int lastIndex = 0;
        float timeoutCounter = 0;
        while (!timedOut)
        {
            lastIndex = closestIndex;
            float closestDistance = float.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                float distance = (points[i] - transform.position).magnitude;
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = i;
                }
            }
            // Progress uses the nearest point; with 4 points and nearest index 1, PathProgress is
            // 0.5.
            PathProgress = (float)(closestIndex + 1) / points.Count;

            //No change, progress towards timeout
            if (lastIndex == closestIndex)
            {
                // The timeout counts only time spent with the same nearest point and resets on any
                // change.
                timeoutCounter += Time.deltaTime;
            }
            //Progress changed, cancel timeout progress
            else
            {
                timeoutCounter = 0;
            }
            // The clamp keeps the next index on the last point when the nearest point is already
            // last.
            int nextIndex = Mathf.Clamp(closestIndex + 1,0,points.Count-1);
            Vector3 nextPoint = points[nextIndex];
            Vector3 fromPoint = points[closestIndex];

            // Both points are moved to the character's height so that steering and the segment
            // projection are horizontal.
            nextPoint.y = transform.position.y;
            fromPoint.y = transform.position.y;

            Vector3 posOnSegment = TUtilities.ClosestPointOnLine(fromPoint,nextPoint, transform.position);
            // The small push along the segment keeps the projected point just ahead of the
            // character.
            posOnSegment += (nextPoint - fromPoint).normalized * 0.01f;

            float segmentDistance = (transform.position - posOnSegment).sqrMagnitude;
            // When the character is more than one unit (squared distance above 1) off the segment,
            // it steers straight from its own position to the next point instead.
            if(segmentDistance > 1)
            {
                fromPoint = transform.position;
            }

            Vector3 directionToPoint = Vector3.ProjectOnPlane(nextPoint - fromPoint, Vector3.up);
            directionToPoint.Normalize();
            SetMovement(directionToPoint * InputWeight,SprintWeight,SneakWeight);

            // Reaching the last point as the nearest one ends the walk, even if the character is
            // not exactly on it.
            if (closestIndex == points.Count - 1)
            {
                break;
            }
            if (timeoutCounter > moveToTimeOutLimit)
            {
                timedOut = true;
            }
            Vector3 toMagnet = posOnSegment - transform.position;
            Vector3 toMagnetDir = toMagnet.normalized;
            float toMagnetDist = toMagnet.magnitude;
            // The character is pulled toward the segment at no more than 0.5 units per second and
            // never past it.
            transform.position += toMagnetDir * Mathf.Min(Time.deltaTime * 0.5f, toMagnetDist);

            float pointViz = 0.3f;
            Debug.DrawLine(transform.position, transform.position + directionToPoint, Color.blue);
            Debug.DrawLine(nextPoint + new Vector3(-pointViz, pointViz, pointViz), nextPoint + new Vector3(pointViz, pointViz, -pointViz), Color.cyan);
            Debug.DrawLine(nextPoint + new Vector3(-pointViz, pointViz, -pointViz), nextPoint + new Vector3(pointViz, pointViz, pointViz), Color.cyan);

            yield return new WaitForEndOfFrame();
        }
        if (traversePathCallback != null)
        {
            // Reports Timeout or Finished, with the nearest index, the point count, the elapsed
            // time and the final path point.
            traversePathCallback(timedOut ? MoveCompleteStatus.Timeout : MoveCompleteStatus.Finished, closestIndex, points.Count, Time.time - startTime, points[points.Count - 1]);
        }
        // The callback is cleared before StopWalking so the finished move is not reported again as
        // Interrupted.
        traversePathCallback = null;
        

        StopWalking();
    }




    ///POINT TO POINT MOVEMENT///
    Transform dummyPointTransform;


    public void GoToPoint(Vector3 point)
    {
        StopWalking();
        // One helper transform per character is created on first use and reused; OnDestroy removes
        // it.
        if (dummyPointTransform == null)
        {
            dummyPointTransform = new GameObject().transform;
            dummyPointTransform.name = "HelperTransform (" + name + ")";
        }
        dummyPointTransform.position = point;

        pointTraveler = StartCoroutine(DirectToPoint(dummyPointTransform));
    }
    void OnDestroy()
    {
        if (dummyPointTransform != null)
        {
            Destroy(dummyPointTransform.gameObject);
        }
    }
    public void GoToTransform(Transform t,bool stopwhenclose = true)
    {
        StopWalking();
        pointTraveler = StartCoroutine(DirectToPoint(t,stopwhenclose));
    }

    float CloseEnoughDistance = 0.1f;
    /// <summary>
    /// Steers straight at the transform using only horizontal distance, and it follows a moving
    /// transform. With stopwhenclose, it stops within 0.1 units; otherwise it runs until
    /// StopWalking stops it. It never sets isWalking or calls a callback.
    /// </summary>
    protected IEnumerator DirectToPoint(Transform t, bool stopwhenclose = true)
    {
        
        bool traveling = true;
        while (traveling)
        {
            float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(t.position.x, t.position.z));
            if (stopwhenclose && distance < CloseEnoughDistance)
            {
                traveling = false;
                gamepad.SetMovementInput(Vector3.zero);
            }
            else
            {
                Vector3 directionToPoint = (t.position - transform.position);

                //Ignore y pos
                Vector3 direction = Vector3.ProjectOnPlane(directionToPoint, Vector3.up);
                direction.Normalize();

                SetMovement(direction * InputWeight, SprintWeight, SneakWeight);

                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// All steering goes through the VirtualGamepad, so movement input, sprint and sneak are
    /// applied together.
    /// </summary>
    public void SetMovement(Vector3 movement, float sprintAmount = 0, float sneakAmount = 0)
    {
        gamepad.SetMovementInput(movement);
        gamepad.SprintValue = sprintAmount;
        gamepad.SneakValue = sneakAmount;
    }
}
