using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A highly customisable and extendable character movement script. <br />
/// Capabilities include: <br />
/// - Natural slope handling, sliding and falling <br />
/// - Pivoting during a normal stand idle, so keeps character idle animations fresh <br />
/// - Ramp creation system to automatically make walking off ledges smooth <br />
/// - Raycast calculations can be performed at a really large number of iterations with minimal CPU usage, for accurate physics calculations on platforms, obstacles, etc. <br />
/// - Natural slopes that are too steep are treated as walls to walk into <br />
/// - Directional movement blending system <br />
/// </summary>
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(VirtualGamepad))]
public class MovementBiped : MonoBehaviour {
	/// <summary>
	/// A turn value of 1 stands for 90 degrees of rotation.
	/// </summary>
	private const float DegreesPerTurn = 90f;

	[Serializable]
	public class FallingAndSliding {
		public float landStunTime; /// <summary> How long the character is inactive upon landing, when landing is not read from the animator. </summary>
		public bool allowFalling = true;
		public bool allowSliding = true;
		[Range(0.1f, 5f)] public float gravityMultiplier = 2f; /// <value> Multiplies calculated gravity by this much, e.g. 2 means gravity is twice as strong. </value>
		public float fallHeightInjury = 6f; /// <summary> Falls from this high = fall injury animations/sounds/etc. </summary>
		public float fallHeightDeath = 10f; /// <summary> Falls from this high = death. </summary>
		public float slopeStartAngle = 15f;
		public float slideStartAngle = 51f;
		[Range(0f, 1f)] public float slopeSpeedReduction = 0.3f; /// <value> How much speed is reduced when walking up slopes. 0.5 is notable, 0 is none at all. </value>
	}
	[Serializable]
	public class BlendSpeed {
		public SegmentBlendSpeeds idleBlendSpeed = new SegmentBlendSpeeds();
		public SegmentBlendSpeeds walkBlendSpeed = new SegmentBlendSpeeds();
		public SegmentBlendSpeeds sprintBlendSpeed = new SegmentBlendSpeeds();
		public SegmentBlendSpeeds backwardsBlendSpeed = new SegmentBlendSpeeds();
	}
	[Serializable]
	public class BehaviourOptions {
		public bool lockOn; /// <summary> Whether to lock the character's forward always towards an object. </summary>
		public bool lockOnFromCamera; /// <summary> Use the forward direction of the camera as the direction to look towards. "lockOnTarget" overrides this if it is not null. </summary>
		public GameObject lockOnTarget;
		public bool useObstacleAvoidance = true; /// <summary> Whether to use raycast-based obstacle avoidance. </summary>
		public bool restrictTurning = true; /// <summary> Whether to allow turning when the character is not moving. </summary>
		public bool sprintOverrideLockOn = true;
		[Header("Details")]
		public float lockOnTurnStartAngle = 60f;
		public float lockOnTurnStopAngle = 2f;
		public float backMoveStartAngle = 110f;
		public float backMoveStickAngle = 30f;
	}
	[Serializable]
	public class AnimatorOptions {
		public bool useTurn180; /// <summary> Perform 180 turns in the direction of travel, restricted by applied turns. </summary>
		public bool useForward = true; /// <summary> Pass the forward value to the animator. </summary>
		public bool useTurn = true; /// <summary> Pass the turn value to the animator. </summary>
		public bool UseCrouchNormal = true; /// <summary> Pass the crouch and normal values to the animator. </summary>
		public bool UseSlidingFallingEtc = true; /// <summary> Pass whether the character is sliding, falling, etc. to the animator. </summary>
		public bool readLandingFromAnimator = true; /// <summary> Allow blocking of character actions until landing animations have played. </summary>
	}
	[Serializable]
	public class ScriptMovementOptions {
		public float walkSpeed = 4f; /// <summary> The speed of the character when set to 100% walking, but not sprinting. </summary>
		public float turnSpeed = 180f; /// <summary> The speed the character turns in degrees per second. </summary>
		public float sprintSpeed = 15f; /// <summary> The forward speed when it is 100% sprinting. </summary>
		public float backwardsSpeed = 2f; /// <summary> The speed of the character when moving backwards. </summary>
		public float crouchSpeedMultiplier = 0.5f; /// <summary> This multiplies all forward movement speeds by this amount. </summary>
	}
	[Serializable]
	public class RaycastPerformance {
		public enum QualityLevel { Player, NPC, Custom };
		public QualityLevel qualityLevel;
		public int groundCastIterations = 4; /// <summary> The number of times to cast down to check for the ground, less than a radius length away from the radius center each loop. </summary>
		public int middleGroundRayWeight = 2; /// <summary> The weight of a raycast down from the middle of the collider, worth "weight" number of raycasts all along the radius orbit. Recommended to be quite high to avoid stumbling. </summary>
		[Range(0.5f, 10f)] [SerializeField] public float rampCheckFineness = 2f; /// <value> Checks a radius every 1 / value away along the way. </value>
		public int wedgeIterations = 8; /// <summary> Number of rays fired outwards from the character to search for walls to be circle-casted around. </summary>
		public int upDownIterations = 3; /// <summary> Number of rays fired each time along the middle spine of the character. More iterations = better accuracy at the cost of performance. </summary>
		public float smallestWallCastAngle = 5f; /// <summary> The smaller the angle, the closer walls will be approached by the character. </summary>
		public float wallCastInterval = 0.05f; /// <summary> The number of seconds between wall-detection casts. Should probably keep this low, like 0.05, to avoid jerkiness. </summary>
	}
	[Serializable]
	public class AdvancedBehaviour {
		public float rampsLastFor = 1f; /// <summary> How long ramps can last before there is some stumbly physics nonsense. </summary>
		public float slopeBecomesWallAtAngle = 51f;
		public float walkWallDetectDistance = 0.8f;
		public float walkWallPadding = 0.3f;
		public float sprintWallDetectDistance = 3f;
		public float sprintWallPadding = 0.5f;
		public float avoidanceSmoothingTime = 0.2f; /// <summary> Higher = smoother but less accurate obstacle avoidance. </summary>
		public float frontStopAngle = 15f; /// <summary> When the character hits a wall head on, how long the cancel threshold is. Looks nicer than a large distance. </summary>
		public float frontStopStickiness = 10f; /// <summary> Allows for more threshold before a wall-hit is cancelled. Avoids flickering. </summary>
		public float keepDistanceCorrection = 0.2f; /// <summary> After avoidance manoevural, push the character away from the wall so it does not "rub" around it. </summary>
	}
	[Serializable]
	public class OutputInfo { /// <summary> Output info for external scripts (player input/ AI) to access things like sprinting amount, falling state, or whether the character can currently move. </summary>
		public float walkAmount; /// <value> How much walk speed has been applied, normally either 0 or 1. </value>
		public float sprintAmount; /// <value> How much sprint speed has been applied, between 0 and 1 (0 to 100%). </value>
		public float backwardsAmount; /// <value> How much backwards speed has been applied, normally either 0 or 1. </value>
		public float crouchAmount;
		public bool falling;
		public bool sliding;
		public bool canMove;
	}
	/// <summary>
	/// The increase rate applies while a value's magnitude grows, the decrease rate while it
	/// shrinks.
	/// </summary>
	[Serializable]
	public class SegmentBlendSpeeds {
		public float forwardIncrease = 2f, forwardDecrease = 2f; /// <value> Unit: Forward Amount Per 100%/second. </value>
		public float turnIncrease = 4f, turnDecrease = 4f; /// <value> Unit: Turn Amount Per 100%/second. </value>
		public float crouchIncrease = 2f, crouchDecrease = 2f; /// <value> Unit: Crouch Amount Per 100%/second. </value>
	}

	public float maxStepHeight = 0.55f; /// <summary> The highest step height that the character will automatically glide over. </summary>
	public LayerMask walkableLayers = 0; /// <summary> The ground, walkable platforms, etc. </summary>
	public LayerMask blockingLayers = 0; /// <summary> Anything that is not walkable. So like a wall. </summary>
	public float crouchColliderScale = 0.7f;
	[Range(0f, 1f)] public float maxSprint = 0.5f; /// <summary> Maximum forward speed increase due to sprinting. </summary>
	private float groundFloatHeight = 0.07f; /// <summary> Offsetter to float the character above the ground by approximately this much, also used in ramps. </summary>

	public CapsuleCollider capsule;
	private Rigidbody body;
	private VirtualGamepad gamepad;
	private Animator animator;

	/// <summary> How the character behaves when falling and sliding (sliding when on slopes). </summary>
	public FallingAndSliding fallingAndSliding;
	/// <summary> Changes how quickly the character changes between poses/directions. </summary>
	public BlendSpeed blendSpeed;
	/// <summary> How the character intentionally behaves, such as locking on to a target, restricting turning, etc. </summary>
	public BehaviourOptions behaviourOptions;

	/// <summary>
	/// Each pair of weights is added in PerformMovement, not normalised. Both at 1 doubles the
	/// motion.
	/// </summary>
	[Header("Sources of Movement")]
	public AnimatorOptions animatorOptions;
	[Range(0f, 1f)] [SerializeField] public float ForwardFromAnimator = 1f; /// <summary> Weighting multiplier of forward movement from animation. </summary>
	[Range(0f, 1f)] [SerializeField] public float TurnFromAnimator = 1f; /// <summary> Weighting multiplier of turning movement from animation. </summary>
	[Range(0f, 1f)] [SerializeField] public float ForwardFromScript = 0f; /// <summary> Weighting multiplier of forward movement from script. </summary>
	[Range(0f, 1f)] [SerializeField] public float TurnFromScript = 0.3f; /// <summary> Weighting multiplier of turning movement from script. </summary>
	public ScriptMovementOptions scriptMovementOptions;

	[Header("Complicated shit")]
	public RaycastPerformance raycastPerformance;
	public AdvancedBehaviour advancedBehaviour;
	public OutputInfo outputInfo;

	//last physics frame
	private float forwardInput, turnInput;
	private float sprintInput, crouchInput;
	private Vector3 lastMoveInput = Vector3.zero;

	//current frame
	private float currentForward, smoothForwardVelocity;
	private float currentTurn, smoothTurnVelocity;
	private float currentCrouch, smoothCrouchVelocity;
	private float currentNormal, currentFatigue;
	private bool isFalling, isSliding, isLanding;
	private float originalHeight;
	private Vector3 originalCenter;
	private bool enableBackwardsMovement, backWalkCanceled;
	bool turningToFaceLockOn;
	private float lookAtTurnAdd;

	private Vector3 animVelocity = Vector3.zero;
	private Vector3 animDeltaRot = Vector3.zero;
	private Vector3 scriptVelocity = Vector3.zero;
	private Vector3 scriptDeltaRot = Vector3.zero;
	private bool isInNormalMoveMode = true;
	private float speedDespiteSlope = 1f;
	private Vector3 facingGoal = Vector3.zero;

	private float groundHeight;
	private float avgGroundHeight;
	private float groundHeightRelativeToAvg;
	private List<Vector3> groundRayOrigins = new List<Vector3>();
	private Vector3 groundNormal = Vector3.up;
	private Vector3 groundSlideNormal = Vector3.up;
	private Vector3 avgUngroundedPos = Vector3.zero;
	private float fallStartHeight;
	private float landTime;
	private float currentFallDistance;
	private float groundedArea = 1f;

	private Vector3 rampOrigin = Vector3.zero;
	private Vector3 rampGoal = Vector3.zero;
	private Vector3 rampNormal = Vector3.zero;
	private float currentRampHeight;
	private bool isOnRamp;
	private float rampCreateTime;

	private float slideOnSteadyGroundFor;

	/// <summary>
	/// Each entry points from a wall towards the character, and its length is the wall strength.
	/// </summary>
	private List<Vector3> weightedWalls = new List<Vector3>();
	private Vector3 smoothAvoidedWall = Vector3.zero;
	private Vector3 smoothAvoidWallVelocity = Vector3.zero;
	private bool wasWalkingIntoWall;
	private float lastWallcastTime;
	private float obstacleForwardValue;
	private float obstacleForwardOverride;
	private float obstacleTurnValue;
	private float obstacleTurnOverride;

	//debugging
	private Vector3 debugStartPos = Vector3.zero;

	private float fullCapsuleHeight;
	private float minimumCrouch;
	private bool doing180;
	private bool canSprint = true;
	private bool canCrouch = true;

	public void LimitMovementTrue() {
		LimitMovement(true);
	}
	public void LimitMovementFalse() {
		LimitMovement(false);
	}
	/// <summary>
	/// Turns off sprint and crouch input until called again with false.
	/// </summary>
	public void LimitMovement(bool limit){
		canSprint = !limit;
		canCrouch = !limit;
	}

	/// <summary>
	/// Taken from the world bounds, so scale and rotation are included. BottomPos is the bottom of
	/// that box.
	/// </summary>
	public Vector3 CenterPos {
		get { return capsule.bounds.center; }
	}
	public Vector3 BottomPos {
		get { return CenterPos + capsule.bounds.extents.y * Vector3.down; }
	}
	public Vector3 TopPos {
		get { return CenterPos + capsule.bounds.extents.y * Vector3.up; }
	}
	public float ScaledHeight {
		get { return capsule.height * capsule.transform.lossyScale.y; }
	}
	/// <summary>
	/// Uses the x scale only.
	/// </summary>
	public float ScaledRadius {
		get { return capsule.radius * capsule.transform.lossyScale.x; }
	}

	void Awake() {
		gamepad = GetComponentInChildren<VirtualGamepad>();
		animator = GetComponentInChildren<Animator>();
		body = GetComponentInChildren<Rigidbody>();
		// Casting with as gives null if the first collider found is not a capsule.
		capsule = GetComponentInChildren<Collider>() as CapsuleCollider;
		originalHeight = capsule.height;
		originalCenter = capsule.center;
		// Gravity is applied by hand in PerformMovement, and rotation only through MoveRotation,
		// so contacts cannot tip the capsule.
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezeRotation;
		// Eight unit directions 45 degrees apart around the capsule. 0.707 is cos 45.
		groundRayOrigins.Add(new Vector3(0, 0, 1));
		groundRayOrigins.Add(new Vector3(0.707f, 0, 0.707f));
		groundRayOrigins.Add(new Vector3(1, 0, 0));
		groundRayOrigins.Add(new Vector3(0.707f, 0, -0.707f));
		groundRayOrigins.Add(new Vector3(0, 0, -1));
		groundRayOrigins.Add(new Vector3(-0.707f, 0, -0.707f));
		groundRayOrigins.Add(new Vector3(-1, 0, 0));
		groundRayOrigins.Add(new Vector3(-0.707f, 0, 0.707f));
		// Ground values are filled before the first physics step.
		RaycastGround();
		debugStartPos = transform.position;
		fullCapsuleHeight = ScaledHeight;
	}

	void Update() {
		float deltaTime = Time.deltaTime;

		//sometimes turned by AI/etc. but is not unchecked, even though it should not be
		//just set to 0 the x and z euler angles to tell it to only rotate on the y axis
		Vector3 euler = transform.rotation.eulerAngles;
		// Pitch and roll are discarded, so only rotation about the vertical axis survives.
		transform.rotation = Quaternion.Euler(0f, euler.y, 0f);

		Vector3 playerForward = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
		Vector3 playerSide = Vector3.Cross(Vector3.up, playerForward).normalized;
		// A tiny forward bias keeps a direction for the angle maths when the stick is centred. It
		// gives 0.02 forward and about no turn.
		Vector3 velocityPreserver = playerForward * 0.01f;

		//get player input
		Vector3 moveInput = gamepad.GetMovementInput() + velocityPreserver;
		sprintInput = canSprint? gamepad.SprintValue : 0;
		crouchInput = canCrouch? gamepad.SneakValue : 0;

		// Doubling makes half stick deflection count as full. A magnitude of 0.5 gives 1.
		moveInput = moveInput.normalized * Mathf.Clamp01(moveInput.magnitude * 2f); //allow adjustment of analog stick sensitivity
		sprintInput = Mathf.Clamp01(sprintInput * 2f); //note stick is shared with directional movement if on a gamepad, using v.magnitude gives this control
		crouchInput = Mathf.Clamp01(crouchInput * 2f);

		//enable backward movement and handle player input
		backWalkCanceled = sprintInput >
			0.1f && moveInput.sqrMagnitude > 0.1f && moveInput.sqrMagnitude >= 0.1f && behaviourOptions.sprintOverrideLockOn;
		// cos(110 degrees) is about -0.34. While already moving backwards the angle is 100 degrees
		// (cos about -0.17), so backwards holds over a wider range.
		float backwardsAngle = Mathf.Cos((behaviourOptions.backMoveStartAngle + (currentForward < 0f ? -10f : 0f)) * Mathf.Deg2Rad);
		bool goingBackwards = enableBackwardsMovement && Vector3.Dot(playerForward, moveInput.normalized) < backwardsAngle && !backWalkCanceled;
		float backwardsMultiplier = goingBackwards ? -1f : 1f;
		forwardInput = goingBackwards? -1f : 1f;
		forwardInput *= Mathf.Clamp01(moveInput.magnitude);

		//analog sprint implementation
		maxSprint = Mathf.Clamp01(maxSprint);
		if(sprintInput > 0.1f && forwardInput > 0.1f) {
			// Forward 1, full sprint, no crouch and maxSprint 0.5 give 1.5. That is what later
			// shows as sprintAmount 0.5.
			forwardInput = ApplySprintToForward(forwardInput);
		}

		//general rotation movement calculation
		float previousTurn = turnInput;
		// Turn is measured in quarter turns: 45 degrees right gives 0.5, and directly behind gives
		// about 2.
		turnInput = Vector3.Angle(moveInput, playerForward * backwardsMultiplier);
		turnInput *= Vector3.Dot(moveInput, playerSide * backwardsMultiplier) > 0f ? 1f : -1f;
		turnInput /= DegreesPerTurn;
		turnInput *= Mathf.Clamp01(moveInput.magnitude);

		//pivot while idle
		if(!enableBackwardsMovement && turnInput * previousTurn < 0f //they have different signs, but aren't 0
			&& Mathf.Abs(turnInput * DegreesPerTurn) >= 89 && Mathf.Abs(previousTurn * DegreesPerTurn) >= 89) {
			//fixes pivoting around
			turnInput *= -1f;
		}

		//forward input is weaker when required to turn around corners
		if(forwardInput < 1.05f) { //don't want overrun backwards/forwards stoppiness (i.e. if backWalking, hold startWalking button, release, will continue for a short period)
			// Forward is reduced by the turn but never past zero. Forward 1 with turn 0.5 gives
			// 0.5; turn 2 gives 0. Sprint values of 1.05 and above skip this.
			forwardInput -= Mathf.Clamp(Mathf.Abs(turnInput), 0f, Mathf.Abs(forwardInput)) * Mathf.Sign(forwardInput);
		}

		lastMoveInput = moveInput;

		if(animator != null) {
			animator.speed = speedDespiteSlope;
			if(animatorOptions.useForward) { animator.SetFloat("Forward", currentForward); }
			if(animatorOptions.useTurn) { animator.SetFloat("Turn", currentTurn); }
			if(animatorOptions.UseCrouchNormal) {
				animator.SetFloat("Crouch", currentCrouch);
				animator.SetFloat("Normal", currentNormal);
			}
			if(animatorOptions.UseSlidingFallingEtc) {
				animator.SetBool("Falling", isFalling);
				animator.SetBool("Sliding", isSliding);
				if(!animatorOptions.readLandingFromAnimator) {
					animator.SetBool("Landing", isLanding);
				}

				// Severity 3 at or over the death height, 2 for injury, 1 past one step height,
				// otherwise 0.
				if(currentFallDistance >= fallingAndSliding.fallHeightDeath) { animator.SetInteger("FallSeverity", 3); }
				else if(currentFallDistance >= fallingAndSliding.fallHeightInjury) { animator.SetInteger("FallSeverity", 2); }
				else if(currentFallDistance >= maxStepHeight) { animator.SetInteger("FallSeverity", 1); }
				else { animator.SetInteger("FallSeverity", 0); }
			}
			if(animatorOptions.useTurn180) {
				if(behaviourOptions.lockOn) {
					// Lock-on suppresses 180 turns and keeps turning restricted.
					behaviourOptions.restrictTurning = true;
					doing180 = false;
				}
				else if(!animator.GetBool("Turn180") && Vector3.Dot(moveInput.normalized, transform.forward) < -0.8f) {
					animator.SetBool("Turn180", true);
					behaviourOptions.restrictTurning = false;
					doing180 = true;
				}
				else if(animator.GetBool("Turn180")) {
					behaviourOptions.restrictTurning = false;
					doing180 = true;
				}
				else { behaviourOptions.restrictTurning = true; doing180 = false; }
			}
		}

		//script movement
		float crouchMultiplier = Mathf.Lerp(1f, scriptMovementOptions.crouchSpeedMultiplier, currentCrouch);
		float finalForwardSpeed = Mathf.Lerp(0f, scriptMovementOptions.walkSpeed, outputInfo.walkAmount);
		// Speed is lerped walk, then sprint, then backwards. Walk 1 and sprint 0.5 give lerp(4,
		// 15, 0.5) = 9.5.
		finalForwardSpeed = Mathf.Lerp(finalForwardSpeed, scriptMovementOptions.sprintSpeed, outputInfo.sprintAmount);
		finalForwardSpeed = Mathf.Lerp(finalForwardSpeed, scriptMovementOptions.backwardsSpeed, outputInfo.backwardsAmount);
		finalForwardSpeed *= goingBackwards? -1f : 1f;
		finalForwardSpeed *= speedDespiteSlope;
		scriptVelocity = playerForward * crouchMultiplier * finalForwardSpeed;
		// Rotation is summed across render frames and consumed by the next FixedUpdate, so several
		// Update calls between physics steps add up instead of overwriting.
		scriptDeltaRot += Vector3.up * currentTurn * scriptMovementOptions.turnSpeed * crouchMultiplier * deltaTime;
	}

	/// <summary>
	/// Inside FixedUpdate Time.deltaTime returns the fixed timestep. Planning must come first,
	/// because PerformMovement reads the ground, ramp and state values it sets.
	/// </summary>
	void FixedUpdate() {
		float deltaTime = Time.deltaTime;
		PlanMovement(deltaTime);
		PerformMovement(deltaTime);
	}


	private void PlanMovement(float deltaTime) {
		//ground check
		RaycastGround();
		RaycastRamps();

		//obstacle avoidance circle raycasting (cast around, find walls, cast into them by a circle)
		if(behaviourOptions.useObstacleAvoidance) {
			ObstacleAvoidance();
		}

		//lock on logic
		LockOnLogic(deltaTime);

		//prevent crouching when there is no space for it
		CollisionCheckCrouch();

		//determine if falling or not
		float slopeness = FindSurfaceSlopeness(groundNormal);
		if(isOnRamp) {
			// The ramp normal takes over as the ramp height leaves the averaged ground. With
			// maxStepHeight 0.55 a 0.1 gap gives 0.36, and 0.275 or more gives all ramp.
			float rampInfluence = Mathf.Clamp01(Mathf.Abs(avgGroundHeight - currentRampHeight) / (maxStepHeight * .5f));
			slopeness = FindSurfaceSlopeness(Vector3.Lerp(groundNormal, rampNormal, rampInfluence));
		}
		bool aboveGround = groundedArea > 0f || isOnRamp;
		// Sliding starts at slopeness 0.95 but ends only below 0.75. With 15 and 51 degrees that
		// is about 49 degrees to start and 42 to stop.
		bool groundedEnoughToSlide = (groundedArea >= 0.5f || isOnRamp) && (isSliding ? slopeness < 0.75f : slopeness < 0.95f); //applies hysteresis for on/off slope movement to prevent flickering
		bool wasFalling = isFalling;
		isFalling = !aboveGround;
		if(isSliding && groundedEnoughToSlide) { slideOnSteadyGroundFor += deltaTime; }
		else { slideOnSteadyGroundFor = 0f; }
		// The step a fall ends can never start a slide. The slide has to be detected again
		// afterwards.
		if(isFalling || wasFalling) { isSliding = false; } //make absolely certain does not detect incorrectly
		else if(!groundedEnoughToSlide) { isSliding = true; } //when the slope is steep, start sliding (automatically sets when falling so don't need to worry about that)
		else if(slideOnSteadyGroundFor >= 0.15f) { isSliding = false; } //when on flat ground, stop sliding, with a little stickiness
		//check options and reset falling/sliding if not enabled
		if(!fallingAndSliding.allowFalling) { isFalling = false; }
		if(!fallingAndSliding.allowSliding) { isSliding = false; }

		//fall distance calculation and landing
		if(!wasFalling && isFalling) { fallStartHeight = BottomPos.y; } //start of falling
		else if(wasFalling) {
			currentFallDistance = Mathf.Abs(BottomPos.y - fallStartHeight);
			if(!isFalling) { //end of falling, landing
				landTime = Time.time;
				if(tag == "Player" && currentFallDistance >= fallingAndSliding.fallHeightDeath) {
					SendMessage("Die", 0.2f);
				}
			}
		}
		//landing variable
		if(animator != null && animatorOptions.readLandingFromAnimator) {
			isLanding = animator.GetBool("Landing");
		}
		else { isLanding = Time.time > landTime && Time.time < landTime + fallingAndSliding.landStunTime; }

		//determine if in normal move mode
		isInNormalMoveMode = !isFalling && !isSliding && !isLanding;

		//easy input/motion blending
		if(isInNormalMoveMode) {
			//determine blend speeds
			SegmentBlendSpeeds usedBlend = blendSpeed.idleBlendSpeed;
			if(outputInfo.backwardsAmount > 0f) { usedBlend = blendSpeed.backwardsBlendSpeed; }
			else if(outputInfo.sprintAmount > 0f) { usedBlend = blendSpeed.sprintBlendSpeed; }
			else if(outputInfo.walkAmount > 0f) { usedBlend = blendSpeed.walkBlendSpeed; }
			//forward
			float newForward = forwardInput;
			newForward = Mathf.Lerp(newForward, obstacleForwardValue, obstacleForwardOverride);
			// Values under 0.1 snap to 0, so the animator receives exactly 0 when idle.
			if(Mathf.Abs(newForward) < 0.1f) { newForward = 0f; } //snap when at low blend amount so exactly 0 when desired
			// SmoothDamp runs with smooth time 0, so the max speed cap is what sets how fast each
			// value moves. The increase rate applies when moving away from 0, the decrease rate
			// when moving back.
			float blendSpeedForward = 100f *
				(Mathf.Abs(newForward) > Mathf.Abs(currentForward) ? usedBlend.forwardIncrease : usedBlend.forwardDecrease) * (100f * deltaTime);
			currentForward = Mathf.SmoothDamp(currentForward, newForward, ref smoothForwardVelocity, 0f, blendSpeedForward, deltaTime);
            //turn
            float newTurn = turnInput + lookAtTurnAdd;
			newTurn = Mathf.Lerp(newTurn, obstacleTurnValue, obstacleTurnOverride);
			newTurn = Mathf.Clamp(newTurn, -1f, 1f);
			facingGoal = (Quaternion.AngleAxis(newTurn * 89f, Vector3.up) * transform.forward).normalized;
			float blendSpeedTurn = 100f * (Mathf.Abs(newTurn) > Mathf.Abs(currentTurn) ? usedBlend.turnIncrease : usedBlend.turnDecrease);
			currentTurn = Mathf.SmoothDamp(currentTurn, newTurn, ref smoothTurnVelocity, 0f, blendSpeedTurn, deltaTime);
            //crouch normal
            float newCrouch = Mathf.Clamp(crouchInput, minimumCrouch, 1f);
			float blendSpeedCrouch = 100f * (Mathf.Abs(newCrouch) > Mathf.Abs(currentCrouch) ? usedBlend.crouchIncrease : usedBlend.crouchDecrease);
			currentCrouch = Mathf.SmoothDamp(currentCrouch, newCrouch, ref smoothCrouchVelocity, 0f, blendSpeedCrouch, deltaTime);
            //slopes
            speedDespiteSlope = Mathf.Clamp01(1f - slopeness * fallingAndSliding.slopeSpeedReduction); //less speed as the ground is steeper
        }
		//this is a separate case for when going into slide/fall, needs the fake forward and turn values generated if the character is not faced directly into the slope (determines up/down dir)
		else {
			//only alter current movement values if sliding, otherwise let physics take over while landing, etc.
			Vector3 bodyDirection = body.velocity.normalized;
			float forwardAmount = Vector3.Dot(bodyDirection, transform.forward);
			float sideAmount = Vector3.Dot(bodyDirection, transform.right);
			float dot = Mathf.Abs(Vector3.Dot(bodyDirection, -transform.up));
			//get forward/turn input adjustments for sliding down a slope
			float newForward = 0f;
			float newTurn = 0f;
			// Below 0.95 the velocity is not almost straight down, so it is a slide rather than a
			// drop. Forward is 0.4 per m/s, capped at 2.
			if(isSliding && dot < 0.95f) { //not continue falling
				newForward = Mathf.Sign(forwardAmount) * Mathf.Clamp(body.velocity.magnitude * 0.4f, 0f, 2f);
				//generate the -1 to 1 left-right movement from just straight ahead to one side or the other
				newTurn = Vector3.Angle(Vector3.ProjectOnPlane(bodyDirection, Vector3.up).normalized, transform.forward * Mathf.Sign(forwardAmount)) *
					(Mathf.Sign(sideAmount) * Mathf.Sign(forwardAmount));
				// Turn is scaled so 45 degrees between velocity and facing gives 1.
				newTurn /= 45f; //easier to use
			}
			//turning can adjust the turn value during active movement, so add turn to current turn value
			if(!isLanding) { //don't check for side-to-side movement (but do still check front/back!) during landing, body.velocity.z = 0
				newTurn += turnInput * Mathf.Sign(Vector3.Dot(transform.forward, body.velocity));
			}

			//apply values
			currentForward = Mathf.SmoothDamp(currentForward, newForward, ref smoothForwardVelocity, 0.2f, float.MaxValue, deltaTime);
			currentTurn = Mathf.SmoothDamp(currentTurn, newTurn, ref smoothTurnVelocity, (isSliding ? 0.2f : 0.5f), float.MaxValue, deltaTime);
			//hold crouch
			float newCrouch = Mathf.Clamp(0f, minimumCrouch, 1f);
			currentCrouch = Mathf.SmoothDamp(currentCrouch, newCrouch, ref smoothCrouchVelocity, 0.2f, float.MaxValue, deltaTime);
			//hold speed despite slope
			speedDespiteSlope = 1f;
		}

		//send to external apps
		outputInfo.walkAmount = Mathf.Clamp01(currentForward);
		outputInfo.sprintAmount = Mathf.Clamp01(currentForward - 1f);
		outputInfo.backwardsAmount = Mathf.Clamp01(-currentForward);
		outputInfo.crouchAmount = Mathf.Clamp01(currentCrouch - outputInfo.sprintAmount);
		outputInfo.falling = isFalling;
		outputInfo.sliding = isSliding;
		outputInfo.canMove = isInNormalMoveMode;
		//for lower calculations
		currentNormal = 1f - currentCrouch;
	}


	private void PerformMovement(float deltaTime) {
		//combine sources of velocity
		Vector3 combinedVelocity = animVelocity * ForwardFromAnimator + scriptVelocity * ForwardFromScript;
		Vector3 combinedDeltaRot = animDeltaRot * TurnFromAnimator +
			(!doing180 ? scriptDeltaRot * TurnFromScript : Vector3.zero); //don't have having 180 animation restricted by script, that's dumb
		// Both rotation sums are emptied once read. Update and OnAnimatorMove keep adding to them
		// until the next physics step.
		animDeltaRot = Vector3.zero;
		scriptDeltaRot = Vector3.zero;
		// Combined speeds under 0.1 m/s are zeroed.
		if(combinedVelocity.sqrMagnitude < 0.01f) { combinedVelocity = Vector3.zero; } //prevent really slow movement

		//apply gravity/etc. if out of normal movement control
		if(!isInNormalMoveMode) {
			if(isSliding) {
				Vector3 slideNormal = groundSlideNormal;
				if(isOnRamp) { slideNormal = rampNormal; }
				Vector3 normalSurfaceSide = Vector3.ProjectOnPlane(slideNormal, Vector3.up).normalized;

				//add down force
				if(body.velocity.sqrMagnitude < 0.5) { body.AddForce(normalSurfaceSide * 1f, ForceMode.Acceleration); }

				//calc bodyforward direction for use
				Vector3 bodyForward = Vector3.ProjectOnPlane(body.velocity, Vector3.up);
				if(bodyForward.sqrMagnitude < 0.1f) { bodyForward = transform.forward; }
				else { bodyForward.Normalize(); }

				//find the direction that the player would run head on into a wall and push them when they get close
				Vector3 dominantWall = Vector3.zero;
				for(int i = 0; i < weightedWalls.Count; i++) {
					Vector3 wallDirection = weightedWalls[i].normalized;
					// Wall vectors point towards the character, so this is positive when the wall
					// lies ahead of the motion. Above 0.5 means within 60 degrees of the direction
					// of travel.
					float headOnAmount = Vector3.Dot(wallDirection, bodyForward) * -1f;
					if(headOnAmount > 0.5f) { //a little in front of the player, from anywhere is too difficult
						float distance = weightedWalls[i].magnitude;
						// The stored length is strength, so the score is strength plus how head-on
						// the wall is. The highest score wins.
						if(distance + headOnAmount > dominantWall.magnitude) {
							dominantWall = wallDirection * (distance + headOnAmount);
						}
					}
				}

				//instead of sliding directly down the gradient, push the player around so they hug walls like a race car, rather than just a skier
				Vector3 tangent = Vector3.Cross(Vector3.up, dominantWall.normalized).normalized;
				tangent *= Mathf.Sign(Vector3.Dot(tangent, bodyForward));
				tangent = Vector3.ProjectOnPlane(tangent, slideNormal).normalized;
				Vector3 extraPush = tangent * (dominantWall.magnitude * 2f);

				//add wall avoidance force
				Vector3 tangentForce = extraPush;
				body.AddForce(tangentForce, ForceMode.Acceleration);

				//pull breaks so they don't start sliding around wildly into walls
				Vector3 inputForward = transform.forward * Mathf.Sign(Vector3.Dot(transform.forward, body.velocity.normalized));
				inputForward -= Vector3.Project(inputForward, normalSurfaceSide); //flatten
				body.AddForce(Vector3.ProjectOnPlane(inputForward, slideNormal).normalized * 2f * Mathf.Clamp01(lastMoveInput.magnitude), ForceMode.Acceleration);
			}
			//fall
			if(!isLanding) { //so body can smoothly land on the ground rather than nudging it down
				float gravM = fallingAndSliding.gravityMultiplier;
				// Each m/s of downward speed while sliding removes 0.2 from the multiplier. With
				// the default of 2, from 10 m/s down it reaches zero, and past that the force
				// points up, so descent speed levels off.
				if(isSliding) { gravM -= Mathf.Clamp(-body.velocity.y * 0.2f, 0f, Mathf.Infinity); } //smoothly reduce the gravity while sliding to prevent awkward bouncing
				// Acceleration mode ignores mass. This replaces the Rigidbody gravity turned off
				// in Awake.
				body.AddForce(Vector3.down * 9.81f * gravM, ForceMode.Acceleration);

				if(isFalling || isSliding) {
					body.MoveRotation(body.rotation * Quaternion.Euler(combinedDeltaRot));
				}
			}
			else {
				//smoothly lock player to the ground, raycast from before is used to make this stuff smooth and prevent jerkiness
				float detectHeight = isOnRamp ? currentRampHeight : groundHeight;
				groundHeightRelativeToAvg = detectHeight - avgGroundHeight;
				// Offset from the capsule bottom to the body position, so the target puts the
				// capsule bottom at groundFloatHeight above the detected ground. Example: ground
				// 1.0 puts the bottom at 1.07.
				Vector3 offset = ScaledHeight * 0.5f * Vector3.up - transform.TransformVector(capsule.center);
				Vector3 target = new Vector3(
				    body.position.x, //x not affected by rotation
				    avgGroundHeight + groundHeightRelativeToAvg + groundFloatHeight, //y is average and corrective ground height
				    body.position.z //z not affected by rotation
				);
				target += offset;
				// Landing eases 5% of the gap per physics step, against 20% in normal movement, so
				// touchdown is softer.
				body.MovePosition(Vector3.Lerp(body.position, target, 0.05f));
				body.velocity = Vector3.Lerp(body.velocity, new Vector3(combinedVelocity.x, combinedVelocity.y, combinedVelocity.z), 1f);
			}
		}
		//move in normal movement control
		else {
			//smoothly lock player to the ground, raycast from before is used to make this stuff smooth and prevent jerkiness
			float detectHeight = isOnRamp ? currentRampHeight : groundHeight;
			groundHeightRelativeToAvg = detectHeight - avgGroundHeight;
			Vector3 offset = ScaledHeight * 0.5f * Vector3.up - transform.TransformVector(capsule.center);
			Vector3 target = new Vector3(
			    body.position.x, //x not affected by rotation
			    avgGroundHeight + groundHeightRelativeToAvg + groundFloatHeight, //y is average and corrective ground height
			    body.position.z //z not affected by rotation
			);
			target += offset;
			// Closes 20% of the gap to the ground target each physics step instead of snapping,
			// which evens out small height changes.
			body.MovePosition(Vector3.Lerp(body.position, target, 0.2f));

			//restrict turning if character is not moving
			if(behaviourOptions.restrictTurning) {
				//restrict turning and teleporting while idle, could work better, but works ok
				float angleDifference = Vector3.Angle(transform.forward, facingGoal) * Mathf.Sign(Vector3.Dot(facingGoal, transform.right));
				if(Mathf.Sign(angleDifference) * Mathf.Sign(combinedDeltaRot.y) <= 0f) { combinedDeltaRot.y = 0f; }
				combinedDeltaRot.y = Mathf.Clamp(Mathf.Abs(combinedDeltaRot.y), 0f, Mathf.Abs(angleDifference)) *
					Mathf.Sign(angleDifference);
			}
			//apply rotation
			body.MoveRotation(body.rotation * Quaternion.Euler(combinedDeltaRot));
			body.velocity = Vector3.Lerp(body.velocity, new Vector3(combinedVelocity.x, combinedVelocity.y, combinedVelocity.z), 1f);
		}

		// Crouch 1 with scale 0.7 sizes the capsule to 0.7 of its original height.
		ScaleCapsule(Mathf.Lerp(1f, crouchColliderScale, currentCrouch)); //due to forces, character sometimes sinks into crouch if done with physics, so just do it with a function
	}



	private void RaycastGround() {
		float scaledHalfHeight = ScaledHeight * 0.5f;
		Vector3 checkOrigin = BottomPos + Vector3.up * scaledHalfHeight;
		// Reaches maxStepHeight, plus the float height and 0.1, below the bottom. Half height 0.9
		// gives 1.62.
		float distance = scaledHalfHeight + maxStepHeight + groundFloatHeight + 0.1f;
		int middleGroundRayWeight = raycastPerformance.middleGroundRayWeight; //this is the weight of the normal only downward, from the center, raycast CENTER_RAYCAST_ADDS times more than the out rays
		int iterations = raycastPerformance.groundCastIterations; //number of "rings" of downward raycasting (all at pre-defined positions)
		// With 4 rings of 8 plus a centre weight of 2, this is 34 weighted rays.
		int totalWeightedRays = iterations * groundRayOrigins.Count + middleGroundRayWeight; //because can have heavier weighting, calculate average using total weighted possibilities to avoid bugs with averge and height
		int countedHits = 0; //the number of rays that ended up counting for consideration in the calculations
		// With no rays nothing is updated and the previous ground values stay.
		if(totalWeightedRays <= 0) { return; }

		//but not the highest, so that it doesn't walk on ledges
		float average = 0f;
		float highest = float.MinValue;
		Vector3 normalAverage = Vector3.zero;
		Vector3 slideNormalAverage = Vector3.zero;
		Vector3 ungroundedAverage = Vector3.zero;

		//cast a ray down from the very center of the character's radius, for middleground ground detection weighting
		RaycastHit hit;
		// Built from the previous step's average ground height.
		Vector3 averageHitUp = new Vector3(BottomPos.x, avgGroundHeight, BottomPos.z); //to prevent flickering when centeredly on ledge
		Vector3 slideAverage = Vector3.zero;
		if(Physics.Raycast(checkOrigin, Vector3.down, out hit, distance, (int)walkableLayers)) { //valid hit
			// A hit closer than this is more than maxStepHeight above the feet. It is too high to
			// step onto and counts as ungrounded.
			if(hit.distance > scaledHalfHeight - maxStepHeight) { //doesn't start above the max step height (we are on it or above it)
				average += hit.point.y * middleGroundRayWeight;
				if(hit.point.y > highest) { highest = hit.point.y; }
				countedHits += middleGroundRayWeight;
				normalAverage += hit.normal * middleGroundRayWeight;
				Vector3 ave = (hit.point - averageHitUp).normalized;
				slideAverage += Vector3.Cross(ave, Vector3.Cross(hit.normal, ave).normalized).normalized * middleGroundRayWeight;
			}
			else { ungroundedAverage += (checkOrigin + Vector3.down * scaledHalfHeight) * middleGroundRayWeight; }
		}
		//didn't hit
		else { ungroundedAverage += (checkOrigin + Vector3.down * scaledHalfHeight) * middleGroundRayWeight; }

		// Rings sit at 0.98 radius times 1/i, so 4 rings land at a quarter, a third, half and the
		// full radius.
		for(int i = iterations; i > 0; i--) {
			for(int j = 0; j < groundRayOrigins.Count; j++) {
				Vector3 rayOrigin = checkOrigin + groundRayOrigins[j] * ScaledRadius * 0.98f * (1f / i);
				if(Physics.Raycast(rayOrigin, Vector3.down, out hit, distance, (int)walkableLayers)) { //valid hit
					if(hit.distance > scaledHalfHeight - maxStepHeight) { //doesn't start above the max step height (we are on it or above it)
						average += hit.point.y;
						if(hit.point.y > highest) { highest = hit.point.y; }
						countedHits++;
						normalAverage += hit.normal;
						Vector3 ave = (hit.point - averageHitUp).normalized;
						slideAverage += Vector3.Cross(ave, Vector3.Cross(hit.normal, ave).normalized).normalized;
					}
					else {
						ungroundedAverage += rayOrigin + Vector3.down * scaledHalfHeight;
					}
				}
				else {
					//didn't hit
					ungroundedAverage += rayOrigin + Vector3.down * scaledHalfHeight;
				}
			}
		}

		groundedArea = (float)countedHits / (float)totalWeightedRays;
		float groundedThreshold = 1f / totalWeightedRays;
		if(groundedArea >= groundedThreshold) { //check that at least something has impacted
			groundHeight = highest;
			avgGroundHeight = average / countedHits;
			groundNormal = normalAverage.normalized; //normal vector
			groundSlideNormal = slideAverage.normalized;
		}
		// Averaged over the missed weights only, and only when at least one ray missed.
		if(groundedArea <= 1f - groundedThreshold) { avgUngroundedPos = ungroundedAverage * (1f / (totalWeightedRays - countedHits)); }
	}



	private void RaycastRamps() {
		//only the new raycast down positions (casted along the player's velocity along the ground plane)
		Vector3 playerForward = Vector3.ProjectOnPlane(body.velocity, Vector3.up); //horizontal forward velocity
		Vector3 playerNeededForward = transform.forward * forwardInput * 2f; //input based forward velocity, higher so that no sudden loss of velocities
		//if the velocity vector is lower than the input vector, use the input
		Vector3 finalForward = playerForward.sqrMagnitude > playerNeededForward.sqrMagnitude ? playerForward : playerNeededForward;
		Vector3 finalForwardNormalized = finalForward.normalized;
		//raycast along the ground plane with distances up to speed * diameter of the radius
		float raysAddedAmount = ScaledRadius * 1.5f; //rays are thrown in the centres of characters, and the middle rays should be assumed to be large gaps, so can be put far away from each other
		// Look-ahead reach is 2.5 radii at full speed, scaled up by sprint. Radius 0.3 reaches
		// 0.75, or 1.125 at sprint 0.5.
		float negateAdjustmentDistance = Mathf.Clamp01(finalForward.magnitude) * (ScaledRadius + raysAddedAmount) * (1 + outputInfo.sprintAmount);
		float sphereRadius = ScaledRadius * 0.95f;
		float distance = sphereRadius + maxStepHeight * 2f + 0.1f; //max step height distance cast
		// Samples are radius / rampCheckFineness apart, so fineness 2 gives half-radius steps. The
		// loop stops at the reach or after 50 samples.
		float rayAddIterations = 1f / raycastPerformance.rampCheckFineness;
		//a rough value as to how close the ramp should be to the ground values to count as a ramp
		float minRampStepHeight = ScaledRadius * 0.5f;
		//last raycast hit position used to determine ascertain the nature of the ground
		Vector3 lastGoodHit = BottomPos;
		//final position for ramp
		Vector3 rampGoalPosition = rampGoal;
		Vector3 rampOriginPosition = rampOrigin;
		//whether a good ramp was found
		bool goodRampFound = false;
		//ray casting along the ground from the middle of the character (moving forward a bit)
		RaycastHit hit;
		for(int i = 0; i < 50; i++) { //problem solving protection
			float increment = ScaledRadius * rayAddIterations * i;
			if(increment > negateAdjustmentDistance) { break; } //not going to find anything outside the total distance it's able to check
			// The sphere starts above the tallest climbable step and sweeps to about maxStepHeight
			// below the feet.
			Vector3 sphereOrigin = BottomPos + Vector3.up * (maxStepHeight + sphereRadius + 0.1f) + finalForwardNormalized * increment;
			if(Physics.SphereCast(sphereOrigin, sphereRadius, Vector3.down, out hit, distance, (int)walkableLayers)) {
				Debug.DrawLine(sphereOrigin, hit.point, new Color(0.5f, 0.5f, 0.5f, 0.5f));
				Vector3 hitPoint = hit.point + Vector3.up * groundFloatHeight;
				float hitPointHeight = hitPoint.y;
				// A hit too far from the ground height, or a sphere that already starts inside
				// geometry, ends the scan there.
				if(Mathf.Abs(hitPointHeight - groundHeight) > maxStepHeight + 0.01f ||
				    Physics.CheckSphere(sphereOrigin, sphereRadius, (int)walkableLayers)) { //if the height difference between this hit and the ground is too big, then it isn't a slope, it's something separate
					Debug.DrawLine(sphereOrigin, hitPoint, Color.red);
					lastGoodHit = hitPoint;
					break; //move on
				}
				else { //otherwise small height difference, this is a slope
					//if it is a big enough step, remember it
					Debug.DrawLine(sphereOrigin, hitPoint);
					float stepHeight = Mathf.Abs(hitPointHeight - lastGoodHit.y);
					// The first sample only seeds lastGoodHit. Later ones count as a step only
					// when they rise or fall at least half a radius.
					if(i != 0 && stepHeight >= minRampStepHeight) { //cast more times on the way down to check that it is a rampy shape and not just a ledge that needs to be fell off
						//want to now check if the step is a ramp or a step-type direction by casting down in the middle this time
						if(goodRampFound && (rampGoalPosition.y - rampOriginPosition.y) * (hitPoint.y - lastGoodHit.y) < 0f) {
							//want to continue in steps (step -> step -> step), so if any direction switches to ramps again, end at the current location and don't do the rest
							lastGoodHit = hitPoint;
							break;
						}

						// The midpoint is probed from one radius above, so a surface higher than
						// that above the midpoint is not seen.
						Vector3 rampCheckPos = (hitPoint + lastGoodHit) * 0.5f;
						if(Physics.Raycast(rampCheckPos + Vector3.up * ScaledRadius, Vector3.down, out hit, distance, (int)walkableLayers)) {
							rampCheckPos = hit.point;
						}
						// The ramp is recorded only when the surface under the midpoint sits near
						// one of the two levels, as a step-shaped drop does. An even slope puts
						// the midpoint near the average height and is skipped. Example: step 0.4,
						// threshold 0.18; a midpoint on the upper level is 0.2 off the average, so
						// it counts. If the middle ray misses, the check point stays at the
						// average and nothing is recorded.
						if(Mathf.Abs(rampCheckPos.y - ((hitPoint.y + lastGoodHit.y) * 0.5f)) >= stepHeight * 0.45f) { //just a bit of lenience, not quite spot on
							//so it's a slope, must be a ramp as there is a second check through the middle, so now record everything and carry on
							rampGoalPosition = hitPoint;
							rampOriginPosition = lastGoodHit;
							goodRampFound = true;
							Debug.DrawLine(sphereOrigin, hitPoint, Color.green);
						}
					}
					lastGoodHit = hitPoint;
				}
			}
			else {
				//nothing hit, draw raycast line
				Debug.DrawLine(sphereOrigin, sphereOrigin + Vector3.down * distance, Color.black);
			}
		}

		//if a good ramp was found, set it up in the variables for editing under slideCentered by a script
		if(goodRampFound) {
			//ramp is the one found this loop, and it is different from the current ramp, and should check the first time
			if((rampGoalPosition - rampGoal).sqrMagnitude >= 0.01f && !isOnRamp) {
				rampGoal = rampGoalPosition; //set, then force origin to go background a bit so that slopes aren't directly centered on a character
				rampOrigin = rampOriginPosition;
				//force the beginning to go backwards a bit and face up towards the ramp, so that generated ramps are agressively upwards from the ground
				if(rampGoal.y > BottomPos.y) {
					// Upward ramps start two radii behind and end half a radius higher, a quarter
					// radius further on, so the climb begins early.
					rampOrigin += -finalForwardNormalized * ScaledRadius * 2f;
					rampGoal += Vector3.up * ScaledRadius * 0.5f + finalForwardNormalized * ScaledRadius * 0.25f;
					float lookSteepestAtAngle = 40f;
					// Elevation angle from the feet to the goal: 90 minus its angle from straight
					// up.
					float steepness = DegreesPerTurn - Vector3.Angle(rampGoal - BottomPos, Vector3.up);
					//if the current slope is within the 40 to slideStartAngle range, then do the raycast up the slope to find the start (taller ledge ramps only)
					if(steepness >= lookSteepestAtAngle && steepness < fallingAndSliding.slideStartAngle * 0.95f) {
						//get direction up the slope from the goal to the origin position
						Vector3 pos = Vector3.ProjectOnPlane(BottomPos - rampGoal, Vector3.up);
						pos.Normalize();
						//then rotate the vector by the previousy found angle minus a small amount, around the perpendicular of it and its up vector
						pos = Quaternion.AngleAxis(lookSteepestAtAngle, Vector3.Cross(Vector3.up, pos).normalized) * pos;
						//then out it out from the goal position and raycast up to it
						if(Physics.Raycast(rampGoal, pos, out hit, 100f, (int)walkableLayers)) {
							//then set the new oriign to this position
							rampOrigin = hit.point + Vector3.up * groundFloatHeight;
						}
					}
				}
				else {
					//other ramps are allowed to go at the speed of the character
					rampGoal += finalForwardNormalized * ScaledRadius;
				}
				//fix up z-fighting by scanning down to the surface of the ground
				if(Physics.Raycast(rampOrigin + Vector3.up * ScaledRadius, Vector3.down, out hit, ScaledRadius, (int)walkableLayers)) {
					rampOrigin = hit.point + Vector3.up * groundFloatHeight;
				}
				if(Physics.Raycast(rampGoal + Vector3.up * ScaledRadius, Vector3.down, out hit, ScaledRadius, (int)walkableLayers)) {
					rampGoal = hit.point + Vector3.up * groundFloatHeight;
				}
				//start using the ramp with graph logic in a minute
				isOnRamp = true;
				rampCreateTime = Time.time;
			}
		}

		//if on ramp, do things with it
		if(isOnRamp) {
			Vector3 difference = (rampGoal - rampOrigin).normalized;
			Vector3 flatDifference = new Vector3(difference.x, 0f, difference.z).normalized;
			Vector3 worldBackLocation = BottomPos - rampOrigin;
			// Signed distance from the origin along the ramp: the full offset length, negative
			// when behind the origin horizontally.
			float straightUpMeasure = worldBackLocation.magnitude * (Vector3.Dot(worldBackLocation.normalized, flatDifference) >= 0f ? 1f : -1f);
			float ratio = straightUpMeasure / (rampGoal - rampOrigin).magnitude; //whereabouts the character is along the ramp
			float timeRatio = Mathf.Clamp01((Time.time - rampCreateTime) / advancedBehaviour.rampsLastFor);
			float distanceFromRamp = TUtilities.PointDistanceFromLine(new Vector3(BottomPos.x, 0f, BottomPos.z), new Vector3(rampOrigin.x, 0f, rampOrigin.z), new Vector3(rampGoal.x, 0f, rampGoal.z));

			//if the current location is out of the ramp, nullify it
			if(ratio < -0.2f || ratio >= 0.95f || distanceFromRamp >= ScaledRadius || timeRatio >= 1f) {
				rampGoal = Vector3.zero;
				rampOrigin = Vector3.zero;
				isOnRamp = false;
				rampCreateTime = 0f;
			}

			if(isOnRamp) {
				//interpolate the ramp heights by where on ramp the character is
				currentRampHeight = Mathf.Lerp(rampOrigin.y, rampGoal.y, Mathf.Clamp01(ratio));
				//lerp back the ramp height slowly to the normal ground height (via ground calculations)
				float lerpBack = Mathf.Clamp01((Time.time - rampCreateTime) / advancedBehaviour.rampsLastFor);
				// The largest of age fraction, ratio squared and lateral fraction is cubed to
				// weight the ground height. Ratio 0.5, age 0.2 and no side offset give about
				// 0.016, nearly all ramp; ratio 0.9 gives about 0.53.
				float a = Mathf.Max(Mathf.Max(lerpBack, ratio * ratio), Mathf.Clamp01(distanceFromRamp / ScaledRadius));
				currentRampHeight = Mathf.Lerp(currentRampHeight, groundHeight, Mathf.Pow(a, 3f));
				//normal used for sliding
				rampNormal = Vector3.Cross(difference, Vector3.Cross(Vector3.up, difference).normalized).normalized;

				Debug.DrawLine(rampOrigin, rampGoal, Color.yellow);
				Debug.DrawLine(rampOrigin, rampOrigin + (rampGoal - rampOrigin) * ratio, Color.red);
				Debug.DrawLine(rampGoal, rampGoal + rampNormal * 0.3f, Color.red);
			}
			else {
				//nullify all
				currentRampHeight = 0f;
				rampNormal = Vector3.zero;
			}
		}
	}



	//do capsule casts upwards to prevent crouching on speed casing locations
	private void CollisionCheckCrouch() {
		minimumCrouch = 0f;
		if(currentCrouch > 0.1f) {
			//upwards sweep with just enough vertical push to stop stuff bouncing off the roof
			RaycastHit hit;
			// Checked only once already crouched. Sweeps from one radius above the feet up to the
			// standing height minus 1.5 radii. A hit keeps crouch at 1 for this step;
			// minimumCrouch is reset every step.
			if(Physics.SphereCast(BottomPos + ScaledRadius * Vector3.up, ScaledRadius * 0.9f, Vector3.up, out hit,
				fullCapsuleHeight - ScaledRadius * 1.5f, (int)LayersAndTags.AllStoppingLayers_Mask)) {
				//at prefect 0.5 crouch, there should be just enough headroom for the character
				//the number 1.5 comes from 2 (two radii for top and bottom), if crouching at 0.7, then substract 0.3 from it
				minimumCrouch = 1f;
			}
		}
	}


	//avoidance of obstacles by using lots of raycasting around the feet and checking if any hit that is within some amount of the direction the character is trying to move in
	//the closer there is to there being an obstacle in the direction input, the more ducking occurs, as if walking around it
	private void ObstacleAvoidance() {
		// Mathf.Sign returns 1 for 0, so an idle character counts as facing forwards.
		float forwardSign = Mathf.Sign(currentForward);
		Vector3 facingForward = transform.forward * forwardSign; //make sure it's -1 when going backwards
		Vector3 moveDir = lastMoveInput.normalized;
		float moveAmount = Mathf.Clamp01(lastMoveInput.magnitude); //don't want to be affected if there is no input, that isn't the movement vector purpose

		//raycast around the character at walkCastIterations intervals of the circle, towards any walls, get distances back from the wall hits
		//use these to display an at all times temporary capsule around the hit position to the wall, and average the hit positions
		//this will pull the character around any physical wall, and use a little bit of extra height to knock the character back away from the wall
		//with a better system like raycastPerformage, this is getting a low maximum performance cost for a very high yield

		if(Time.time > lastWallcastTime + raycastPerformance.wallCastInterval) {
			weightedWalls.Clear();
			float startAngle = 360f / raycastPerformance.wedgeIterations;
			for(int i = 0; i < raycastPerformance.wedgeIterations; i++) {
				Vector3 castDirection = Quaternion.AngleAxis(startAngle * i, Vector3.up) * transform.forward;
				castDirection.Normalize();
				// Wedges are 360 / wedgeIterations apart (45 degrees for 8), and refinement starts
				// at half a wedge on each side. The forward wedge is refined even without a hit,
				// so walls just off straight ahead are still found.
				if(PerformWallRaycast(castDirection) || i == 0) { //the forward direction is always refined
					FineWallCasts(castDirection, startAngle * 0.5f);
				}
			}
			lastWallcastTime = Time.time;
		}

		if(weightedWalls.Count > 0) {
			//find the most dominant wall
			float highestStrength = 0f;
			Vector3 dominantDirection = Vector3.zero;
			for(int i = 0; i < weightedWalls.Count; i++) {
				float strength = weightedWalls[i].magnitude;
				Vector3 direction = weightedWalls[i].normalized;
				if(strength >= highestStrength) {
					highestStrength = strength;
					dominantDirection = direction;
				}
			}
			//update smoothed values
			smoothAvoidedWall = Vector3.SmoothDamp(smoothAvoidedWall, dominantDirection * highestStrength, ref smoothAvoidWallVelocity,
				advancedBehaviour.avoidanceSmoothingTime, Mathf.Infinity, Time.deltaTime);
		}
		else {
			//update smoothed values with nothing if no walls detected
			smoothAvoidedWall = Vector3.SmoothDamp(smoothAvoidedWall, Vector3.zero, ref smoothAvoidWallVelocity,
				advancedBehaviour.avoidanceSmoothingTime, Mathf.Infinity, Time.deltaTime);
		}

		//the accurate to reality stuff done, now apply manipulation to input to avoid walls
		float newForward = 0f; //definition
		float forwardOverride = 0f;
		float turnValue = 0f;
		float turnOverride = 0f;
		if(smoothAvoidedWall.magnitude >= 0.1f && moveAmount >= 0.1f) { //avoidance values are low
			//calculate signal room
			Vector3 smoothedWallDirection = smoothAvoidedWall.normalized;
			float smoothedStrength = smoothAvoidedWall.magnitude;
			bool stopMovement = false;
			//setup locking out control based on angle
			if(Vector3.Angle(moveDir, -smoothedWallDirection) <
				advancedBehaviour.frontStopAngle + (wasWalkingIntoWall ? advancedBehaviour.frontStopStickiness : 0f)
				&& smoothedStrength >= 0.2f && outputInfo.sprintAmount < 0.1f) { //and sprinting is low, to make all chance of stopping up control
				stopMovement = true;
			}

			//don't want to go back to "normal" after getting close to a wall, so introduce bool check stickiness
			if(stopMovement) {
				// With strength 0.6 this gives 0.2 forward, weighted fully because the override is
				// 1 from strength 0.5 upwards.
				newForward = Mathf.Clamp01(1f - smoothedStrength) * forwardSign * 0.5f; //probably backwards adjustments because moving away from a wall= forward adjust then chop down at the end
				forwardOverride = Mathf.Clamp01(smoothedStrength * 2f);
				turnOverride = 0f;
			}
			else {
				//the more in the wall direction the direction is, the more the input should be rotated so as to point away from the wall
				//forward angle of the player description according to their input
				if(Vector3.Dot(moveDir, facingForward) >= 0f) { //if input vector is pointing forward relative to the character
					//get angle between wall normal and player input angle and rotate player around it randomly by it (to ensure it goes into a walking pivot around obstacles)
					Vector3 wallSide = Vector3.ProjectOnPlane(moveDir, smoothedWallDirection).normalized;
					Vector3 finalPoint = Vector3.Slerp(facingForward, wallSide, smoothedStrength).normalized; //going in -normal, move along normal (90f -> 0f)...
					// Strength 1 marks the padding line. Closer walls (strength above 1) push the
					// goal away, and farther ones pull it slightly in, so the path holds near the
					// padding. With correction 0.2, strength 1.5 moves the goal 0.1 away from the
					// wall.
					finalPoint += (smoothedStrength - 1f) * (smoothedWallDirection * advancedBehaviour.keepDistanceCorrection);
					Debug.DrawLine(TopPos, TopPos + finalPoint, Color.red);
					//calculate direction to turn in, to speed up turn animation
					turnValue = Vector3.Angle(facingForward, finalPoint) / DegreesPerTurn;
					turnValue *= Mathf.Sign(Vector3.Dot(finalPoint, transform.right)) * forwardSign; //easier way of getting direction turn towards the player is
					turnValue = Mathf.Clamp(turnValue, -1f, 1f);
					//apply forward movement based on how much the character is walking into the wall
					float dot = Mathf.Clamp01(Vector3.Dot(facingForward, finalPoint));
					dot *= dot;
					newForward = moveAmount * forwardSign * dot;
					if(newForward >= 0.1f) { newForward = ApplySprintToForward(newForward); }

					if(Vector3.Dot(moveDir, -smoothedWallDirection) >= 0f) {
						forwardOverride = Mathf.Clamp01(smoothedStrength * 2f); //stop moving forward if going head first into a wall
						turnOverride = Mathf.Clamp01(smoothedStrength * 2f); //speed up turns
					}
				}
			}
			wasWalkingIntoWall = stopMovement;
		} else { wasWalkingIntoWall = false; }

		obstacleForwardValue = newForward;
		obstacleTurnValue = turnValue;
		obstacleForwardOverride = forwardOverride;
		obstacleTurnOverride = turnOverride;
	}

	private void FineWallCasts(Vector3 lastDirection, float lastAngle) {
		//pretty eloquent, good, accurate, but not too CPU heavy
		float newHalfAngle = lastAngle * 0.515f;
		if(newHalfAngle < Mathf.Max(raycastPerformance.smallestWallCastAngle, 1f)) { return; } //reached performance limit or accuracy is good enough to just stop
		//look each way along the circumference of a theoretical circle using only quarter angles at a time
		Vector3 newDirectionA = Quaternion.AngleAxis(newHalfAngle, Vector3.up) * lastDirection;
		newDirectionA.Normalize();
		// A side is refined further only when its ray found a wall, so open directions cost a
		// single cast.
		if(PerformWallRaycast(newDirectionA)) { FineWallCasts(newDirectionA, newHalfAngle); }
		Vector3 newDirectionB = Quaternion.AngleAxis(-newHalfAngle, Vector3.up) * lastDirection;
		newDirectionB.Normalize();
		if(PerformWallRaycast(newDirectionB)) { FineWallCasts(newDirectionB, newHalfAngle); }
	}

	private bool PerformWallRaycast(Vector3 castDirection) { //if you understand this, then well done because it's tricky
															 //wall casts (highest vertical height to lowest, to take into account different angles on slopes, etc.)
															 //applies walkCastDistance if walking, or sprintCastDistance if sprinting
		float sprintScale = !isSliding ? outputInfo.sprintAmount * 2f : 1f;
		float castDistance =
			ScaledRadius + Mathf.Lerp(advancedBehaviour.walkWallDetectDistance, advancedBehaviour.sprintWallDetectDistance, sprintScale);
		float radiusThicknessWithBuffer =
			ScaledRadius + Mathf.Lerp(advancedBehaviour.walkWallPadding, advancedBehaviour.sprintWallPadding, sprintScale);
		// Rays are spread evenly from the top of the capsule down to maxStepHeight above the
		// bottom. Lower obstacles are left to stepping. With 3 iterations the span splits into 2
		// gaps.
		float sectionIncrementer = (BottomPos + Vector3.up * maxStepHeight - TopPos).magnitude / (raycastPerformance.upDownIterations - 1);
		List<RaycastHit> hits = new List<RaycastHit>();
		//when the direction at some points doesn't hit anything walls with shadows can occur
		for(int i = 0; i < raycastPerformance.upDownIterations; i++) {
			Vector3 castOrigin = TopPos + Vector3.down * sectionIncrementer * i;
			//only draw lines where the walls are! then it will "feel" that when the character touches a line, it is corrupt
			RaycastHit hit;
			if(Physics.Raycast(castOrigin, castDirection, out hit, castDistance * 3f, (int)blockingLayers)) {
				hits.Add(hit);
			}
		}
		if(hits.Count <= 0) { return false; } //nothing hit = no walls

		//take into account slopes, etc. to make a transparent wall on the spot the middle average collider would connect with the ground
		//the performance saving of this compared to simply firing a middle ray downward, is that it doesn't have to be in the middle, and is already being performed

		Vector3 inputDirection = -castDirection;
		Vector3 upDownDominance = Vector3.down; //down will be set if nothing is hit, or only one thing is hit
		//1 hit
		//we have some/some information about where the down is
		if(hits.Count > 1) {
			upDownDominance = Vector3.zero;
			// Sums the offsets between consecutive hits from top to bottom, giving the direction
			// the wall face runs downwards. If a later offset turns against the running sum, as on
			// a stepped surface, it falls back to straight down.
			for(int i = 0; i < hits.Count - 1; i++) {
				//combine direction towards previous hit if the previous hit was below, so that it is increasingly weighted based on overlapping hits that are pointing into the same direction, like the slope of a ramp
				Vector3 dominanceThisCast = (hits[i + 1].point - hits[i].point);
				if(i != 0 && Mathf.Sign(Vector3.Dot(upDownDominance, dominanceThisCast)) <= 0f) { upDownDominance = Vector3.down; break; } //when walking up ramp, going down and up each step, reset calculations
				upDownDominance += dominanceThisCast;
			}
			upDownDominance.Normalize();
		}
		//0 hits, set to down, 1 hit, calculate the direction down
		else if(hits.Count == 1) {
			// With a single hit, n x (n x up) equals n(n.up) - up. That is the up direction
			// flattened onto the wall plane and negated, so it points down along the wall face.
			upDownDominance = Vector3.Cross(hits[0].normal, Vector3.Cross(hits[0].normal, Vector3.up)).normalized;
		}


		//figure out the closest wall point
		float closestWallDistance = Mathf.Infinity;
		Vector3 closestWallPos = Vector3.zero;
		for(int i = 0; i < hits.Count; i++) {
			if(hits[i].distance < closestWallDistance) { closestWallDistance = hits[i].distance; closestWallPos = hits[i].point; }
		}

		Debug.DrawLine(closestWallPos, closestWallPos + upDownDominance, Color.green);

		//nudge the wall hit height to the position where the top-down tangent hits the plane of the character at some point
		//so if the wall is blowing up towards the end, it will fake the position as it would be where the ground meets the plane at some point, since this is the physically more accurate location

		//check that the point is even above the bottom (in physics-derived-terms it may be passable, e.g. if vertical, or if down is the raw "blockingLayers" fallback)
		Vector3 finalWallPos = closestWallPos;
		float wallAngleFromUp = 0f;
		// Only when the face leans towards the character is the hit extended along it to foot
		// height. Moving yAmount along a direction angleFromDown off vertical drops y by yAmount *
		// cos, which is exactly y. Example: 30 degrees and y = 1 gives 1.155.
		if(Vector3.Dot(inputDirection, upDownDominance) > 0f) {
			//find angle from down to the wall direction and distance along the direction of the wall corresponding with the height of the character
			float angleFromDown = Vector3.Angle(upDownDominance, Vector3.down);
			float y = Mathf.Abs((closestWallPos - BottomPos).y);
			float yAmount = y / Mathf.Cos(angleFromDown * Mathf.Deg2Rad);
			finalWallPos = closestWallPos + upDownDominance * yAmount;
			//find the angle to somewhat de-prioritize/make transparent walls that aren't very wall-like
			wallAngleFromUp = Mathf.Clamp(DegreesPerTurn - angleFromDown, 0f, DegreesPerTurn); //too small and the player takes the child-ish approach of turning into slopes insteasd of avoiding them
		}
		else {
			wallAngleFromUp = DegreesPerTurn; //in case of something going wrong, there's this
		}

		//constrain the distance z-wise to the middle of the radius
		finalWallPos.y = BottomPos.y;
		float finalDirectionMagnitude = (finalWallPos - BottomPos).magnitude;

		//a direction has been found and calculated, add to the collection of directions to be averaged out later to avoid jerky movement
		//slopes, since they are not "blockingLayers", are not wall-like
		if(finalDirectionMagnitude < castDistance && wallAngleFromUp >= advancedBehaviour.slopeBecomesWallAtAngle) {
			Debug.DrawLine(finalWallPos, finalWallPos + Vector3.up * 5f, Color.blue);
			//make it a lower priority when it is outside the assured space and great on the check distance
			float directionStrength = finalDirectionMagnitude - radiusThicknessWithBuffer;
			float assuredBufferStrength = 1f - directionStrength / (castDistance - radiusThicknessWithBuffer);
			// The stored vector points from the wall towards the character, since inputDirection
			// is the negated cast direction. Its length is the strength, not a distance.
			weightedWalls.Add(inputDirection * assuredBufferStrength);
			return true;
		}
		return false;
	}


	private void LockOnLogic(float deltaTime) {
		float newLockOnTurnA = 0f;
		if(behaviourOptions.lockOn && (behaviourOptions.lockOnTarget != null || behaviourOptions.lockOnFromCamera)) {
			//the direction to look at
			Vector3 lookToPos = Vector3.zero;
			// The camera direction is checked first, so it wins when a target is also set.
			if(behaviourOptions.lockOnFromCamera) {
				lookToPos = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up).normalized;
			}
			else if(behaviourOptions.lockOnTarget != null) {
				lookToPos = Vector3.ProjectOnPlane(behaviourOptions.lockOnTarget.transform.position - TopPos, Vector3.up).normalized;
			}
			//the direction of travel
			Vector3 moveDir = lastMoveInput.sqrMagnitude >= 0.1f ? lastMoveInput.normalized : lookToPos;
			//the angle from facing towards the target, and the angle from the movement direction towards the target
			float moveLookAngle = Vector3.Angle(lookToPos, moveDir);
			float forwardLookAngle = Vector3.Angle(lookToPos, transform.forward);

			//used for "stick" checking with the backwalk-back angle
			bool wasBackwalking = enableBackwardsMovement;

			//lock on logic
			Vector3 lookAtTurningGoal = Vector3.zero;
			//allow the turning at the right speed
			//turn towards if large difference between angles, until small difference between angles, then start moving away from target
			if(forwardLookAngle >= behaviourOptions.lockOnTurnStartAngle || turningToFaceLockOn) {
				if(moveLookAngle < behaviourOptions.lockOnTurnStopAngle) {
					lookAtTurningGoal = lookToPos;
					turningToFaceLockOn = true;
				}
			}
			//backwards movement to restrict turning too large, using variable angle ranges depending on if (backwards walking,normal walking forward) and (is forward walking or not)
			//backwards walking logic when larger lastlookatangle
			if(moveLookAngle >= behaviourOptions.backMoveStartAngle - (wasBackwalking ? behaviourOptions.backMoveStickAngle : 0f) && !backWalkCanceled) {
				enableBackwardsMovement = true;
				// Facing opposite the movement keeps the character facing the target while moving
				// away.
				lookAtTurningGoal = -moveDir;
			}
			else {
				enableBackwardsMovement = false;
			}

			//only actually adjust the forward turn when looking at nonzero vector, i.e. look goal set
			if(lookAtTurningGoal != Vector3.zero) {
				//angle to the target
				float angle = Vector3.Angle(lookAtTurningGoal, transform.forward);
				//determine direction of rotation target on a 180 to -180 scale
				angle *= Mathf.Sign(Vector3.Dot(lookAtTurningGoal, transform.right));
				//make the rotation amount relative to the current movement angles
				newLockOnTurnA = angle / DegreesPerTurn - turnInput;
				//once an angle has await been turning into, disable further turning into logic, to be reset later
				if(Mathf.Abs(angle) <= behaviourOptions.lockOnTurnStopAngle) { turningToFaceLockOn = false; }
			}
		}
        else {
            enableBackwardsMovement = false;
        }
		lookAtTurnAdd = newLockOnTurnA;
	}














	/// <summary> Another class can use this to find the normal slopeness of the ground. 0 = up to slopeStartAngle, 1 = slideStartAngle or steeper. </summary>
	private float FindSurfaceSlopeness(Vector3 normal) {
		return Mathf.Clamp01((Vector3.Angle(Vector3.up, normal) - fallingAndSliding.slopeStartAngle) / (fallingAndSliding.slideStartAngle - fallingAndSliding.slopeStartAngle));
	}
	private float ApplySprintToForward(float forward) {
		return forward * (1f + Mathf.Clamp01(sprintInput - crouchInput) * maxSprint);
	}
	/// <summary>
	/// Called from OnGUI, so the Player and NPC presets overwrite inspector edits to these fields
	/// while running. Custom keeps them.
	/// </summary>
	private void SetRaycastSettings() {
		if(raycastPerformance.qualityLevel == RaycastPerformance.QualityLevel.Player) {
			raycastPerformance.groundCastIterations = 4;
			raycastPerformance.middleGroundRayWeight = 2;
			raycastPerformance.rampCheckFineness = 2;
			raycastPerformance.wedgeIterations = 8;
			raycastPerformance.upDownIterations = 3;
			raycastPerformance.smallestWallCastAngle = 5f;
			raycastPerformance.wallCastInterval = 0.05f;
		}
		else if(raycastPerformance.qualityLevel == RaycastPerformance.QualityLevel.NPC) {
			raycastPerformance.groundCastIterations = 4;
			raycastPerformance.middleGroundRayWeight = 2;
			raycastPerformance.rampCheckFineness = 1;
			raycastPerformance.wedgeIterations = 6;
			raycastPerformance.upDownIterations = 2;
			raycastPerformance.smallestWallCastAngle = 6f;
			raycastPerformance.wallCastInterval = 0.2f;
		}
	}




	public void OnAnimatorMove() { //uses the animation/root motion to cancel out movement at the last physics frame and apply a script similar to it at the current physics frame allowing for greater control and certainty of animation framerate vs. physics framerate
		if(animator == null) { return; }
        if (Time.deltaTime > 0f) {
			// Root motion becomes a velocity. Rotation is summed until PerformMovement clears it.
			animVelocity = animator.deltaPosition / Time.deltaTime;
			//rotation need to be euler first to keep stuff in sync when the character turns 180 degrees due to "facingGoal" being couting-like
			animDeltaRot += animator.deltaRotation.eulerAngles;
			animDeltaRot.y = animDeltaRot.y % 360f;
			// Yaw is kept in -180..180, so 350 becomes -10.
			if(animDeltaRot.y > 180f) { animDeltaRot.y -= 360f; }
        }
		else {
			animVelocity = Vector3.zero;
			animDeltaRot = Vector3.zero;
		}
	}



	void OnGUI() {
		SetRaycastSettings();
	}

	void OnDrawGizmos() {
		if(body == null) { return; }
		if(isFalling) { Gizmos.color = Color.red; }
		else if(isSliding || isLanding) { Gizmos.color = Color.yellow; }
		else { Gizmos.color = Color.cyan; }
		Gizmos.DrawSphere(new Vector3(BottomPos.x, avgGroundHeight, BottomPos.z), 0.1f);
		Gizmos.color = new Color(1f, 0.1f, 0.1f, 0.95f - groundedArea);
		Gizmos.DrawSphere(avgUngroundedPos, 0.2f);
	}
	protected void ScaleCapsule(float multiplier) {
		if(capsule.height != originalHeight * multiplier) {
			//not originalHeight * multiplier due to physics issues, Mathf.MoveTowards to keep it smooth
			capsule.height = Mathf.MoveTowards(capsule.height, originalHeight * multiplier, 1f);
			capsule.center = Vector3.MoveTowards(capsule.center, originalCenter * multiplier, 1f);
		}
	}




	//rotating and finding angles around characters :D
	public void RigidbodyRotateAround(Vector3 point, Vector3 axis, float angle) {
		Quaternion q = Quaternion.AngleAxis(angle, axis); // get the desired rotation
		Vector3 d = transform.position - point; // find current direction relative to center
		body.MovePosition(point + q * d); // rotate the object around the center
		body.MoveRotation(q * transform.rotation); // also rotate the object around its own center
	}

	public float GetAngleFromForward(Vector3 worldDirection) {
		float angle = 0f;

		Vector3 normDir = (transform.InverseTransformDirection(worldDirection));
		// Signed yaw from local forward, positive to the right. Local (1, 0, 1) gives 45.
		angle = Mathf.Atan2(normDir.x, normDir.z) * 180 / Mathf.PI;
		return angle;
	}





	void OnDisable() {
		lastMoveInput = Vector3.zero;
		forwardInput = 0f; turnInput = 0f;
		sprintInput = 0f; crouchInput = 0f;
		currentForward = 0f; smoothForwardVelocity = 0f;
		currentTurn = 0f; smoothTurnVelocity = 0f;
		currentCrouch = 0f; smoothCrouchVelocity = 0f;
		currentNormal = 0f;
		currentFatigue = 0f;
		isFalling = false; isSliding = false; isLanding = false;
		animVelocity = Vector3.zero; animDeltaRot = Vector3.zero;
		scriptVelocity = Vector3.zero; scriptDeltaRot = Vector3.zero;
		// Pushes the zeroed values to the animator too, so a re-enabled character starts idle.
		// isInitialized guards an animator that has not started.
		body.velocity = Vector3.zero;

		if(animator != null && animator.isInitialized) {
			animator.speed = speedDespiteSlope;
			if(animatorOptions.useForward) { animator.SetFloat("Forward", currentForward); }
			if(animatorOptions.useTurn) { animator.SetFloat("Turn", currentTurn); }
			if(animatorOptions.UseCrouchNormal) {
				animator.SetFloat("Crouch", currentCrouch);
				animator.SetFloat("Normal", currentNormal);
			}
			if(animatorOptions.UseSlidingFallingEtc) {
				animator.SetBool("Falling", isFalling);
				animator.SetBool("Sliding", isSliding);
				if(!animatorOptions.readLandingFromAnimator) {
					animator.SetBool("Landing", isLanding);
				}

				if(currentFallDistance >= fallingAndSliding.fallHeightDeath) { animator.SetInteger("FallSeverity", 3); }
				else if(currentFallDistance >= fallingAndSliding.fallHeightInjury) { animator.SetInteger("FallSeverity", 2); }
				else if(currentFallDistance >= maxStepHeight) { animator.SetInteger("FallSeverity", 1); }
				else { animator.SetInteger("FallSeverity", 0); }
			}
		}
	}
}
