/*
 * Moves a third-person camera around a chosen actor, and separately shakes a nested camera
 * transform. Update turns look input into a smoothed rotation velocity. LateUpdate passes that to
 * MoveCamera, which recomputes the orbit point (SetOrbitPoint), rotates and pitch-clamps the
 * stored view direction, lengthens the distance with pitch, then shortens it with a cone of
 * raycasts (FindMaxSafeDistance). Each frame builds on state the last one left, chiefly
 * lastTargetDirection and lastTargetDistance. Changing actor or enabling the component starts a
 * timed blend from the saved pose. CameraShake gathers shakes in a static list and applies the
 * strongest one each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraControl : MonoBehaviour
{
	/// <summary>
	/// Tuning for where SetOrbitPoint places the orbit point relative to the followed object; it is
	/// read every frame.
	/// </summary>
	[System.Serializable]
	public class OffsetOptions {
		public float horizontalSmoothTime;
		public float heightOffset = 0.5f;
		/// <summary>
		/// x shifts the orbit point along the camera's right, and y along the camera's horizontal
		/// forward (its right crossed with world up). The default puts the point half a unit to the
		/// camera's left.
		/// </summary>
		public Vector2 horizontalOffset = new Vector2(-0.5f,0);
		public float verticalSmoothTime = 0.2f;
		public float maxVerticalDifference = 1;
		public float directionSmoothTime = 0.01f;
		public float settingChangeSmoothTime = 0.3f;
	}

	/// <summary>
	/// Shapes the raycast cone in FindMaxSafeDistance: one centre ray plus (spreadIterations - 1)
	/// rings of circleIterations rays, reaching areaCheckRadius off-axis at the far end.
	/// </summary>
	[System.Serializable]
	public class ObstacleDetectionOptions {
		public float cushionDistance = 0.2f;
		public float areaCheckRadius = 1;
		public int spreadIterations = 4;
		public int circleIterations = 8;
	}

	/// <summary>
	/// Controls how the camera distance grows as pitch nears its limit; the top multiplier applies
	/// while the camera is above the orbit point, and the bottom one applies below it.
	/// </summary>
	[System.Serializable]
	public class PitchAdjustmentOptions {
		/// <summary>
		/// Scales the pitch fraction before it is squared; at 0 pitch never changes the distance.
		/// </summary>
		[SerializeField] [Range(0,1)]
		public float adjustFromPitch = 1;
		public float topMaxDistMultiplier = 3;
		public float bottomMaxDistMultiplier = 1;
		public float topFOV = 55;
		public float middleFOV = 60f;
		public float bottomFOV = 70;
	}

	public OffsetOptions offsetOptions;
	public LayerMask cameraBlockingLayers;
	private LookAtTarget lookat;
	public bool useUnscaledTime;
	public ObstacleDetectionOptions obstacleDetectionOptions;
	public PitchAdjustmentOptions pitchAdjustmentOptions; 
	public float maxDistance = 1.2f;
	public float minDistance = 0.4f;
	public float rotationSpeed = 1;
	/// <summary>
	/// Largest angle in degrees, from the horizontal, that the camera may sit below the orbit point
	/// (looking up).
	/// </summary>
	[SerializeField] [Range(0,80)]
	public float lookUpLimit = 50;
	/// <summary>
	/// Largest angle in degrees, from the horizontal, that the camera may sit above the orbit point
	/// (looking down).
	/// </summary>
	[Range(0,80)] [SerializeField]
	public float lookDownLimit = 65f;

	private Camera mainCamera;
	private float objectHeightOffset;
	private float heightOffsetVelocity;
	private float offsetDist;
	private float offsetDistVelocity;
	private float lastTargetDistance;
	private float targetMaxDistance;
	private float distanceGoalVelocity;
	private float smoothMaxDistance;
	private float smoothMaxDistVelocity;
	/// <summary>
	/// Ranges from 0 to 1 and eases toward 1 while any obstacle ray hits; it blends the
	/// pitch-adjusted distance toward maxSafeDistance.
	/// </summary>
	private float smoothCollisionFlag;
	private float smoothCollisionFlagVelocity;
	private float maxSafeDistance;
	private float MaxSafeDistVelocity;

	private float smoothPitchTop;
	private float smoothPitchTopVelocity;
	private float smoothPitchBottom;
	private float smoothPitchBottomVelocity;

	public bool invertXMovement;
	public bool invertYMovement;
	private float smoothX;
	private float smoothY;
	private float smoothXvelocity;
	private float smoothYvelocity;

	/// <summary>
	/// Seconds after the last rotation input before the camera starts drifting back to follow the
	/// target; see inputFraction in MoveCamera.
	/// </summary>
	public float inputHonorDuration = 0.1f;
	/// <summary>
	/// Scales how far the direction from the new orbit point to the camera's current position
	/// replaces the stored direction. At 0 the stored direction is kept, so the camera holds a
	/// fixed angle as the target moves; at 1 it trails behind.
	/// </summary>
	[Range(0,1)] [SerializeField]
	public float cameraPhysicality = 1;
	public float targetDistanceSmoothTime = 0.1f;
	/// <summary>
	/// When set, only the yaw of that trailing direction is followed and the stored pitch is kept.
	/// </summary>
	public bool verticalFollowRotationLock = true;

	[System.Serializable]
	public class CameraActors {
		public string Name;
		public Collider col;
		public GameObject follow;
	}

	public List<Player> actors = new List<Player>();
	public int ActorIndex { get { return actorIndex; } }

	public GameObject objectToOrbit;
	public Collider characterCollider;
	private Vector3 smoothObjectPosition = Vector3.zero;
	private Vector3 objectPositionVelocity = Vector3.zero;
	private Vector2 smoothOffsetSetting = Vector3.zero;
	private Vector2 offsetSettingVelocity = Vector3.zero;
	private Vector3 cameraRight = Vector3.zero;
	private Vector3 cameraRightVelocity = Vector3.zero;
	private Vector3 offsetDir = Vector3.zero;
	private Vector3 offsetDirVelocity = Vector3.zero;
	private Vector3 orbitPoint = Vector3.zero;
	private Vector3 lookAtPoint = Vector3.zero;

	private Vector3 lastTargetDirection = Vector3.zero;

	public bool IgnoreInput;
	public float inputSensitivity = 1;
	private Vector3 inputVelocity = Vector3.zero;
	private float rotationInputSmoothing = 0.1f;
	private float timeSinceRotationInput;

	private float debugX;
	private float debugY;
	private float debugZ;

	/// <summary>
	/// Starts at -1 so that the first SetNextActor call lands on index 0, since (-1 + 1) % Count =
	/// 0.
	/// </summary>
	private int actorIndex = -1;

	private Vector3 savedPosition = Vector3.zero;
	private Vector3 savedForward = Vector3.zero;
	public float transitionStartTime = 0;

	/// <summary>
	/// Cycles through actors with wrap-around; with 3 actors, index 2 moves to 0. Does nothing when
	/// the list is empty.
	/// </summary>
	public void SetNextActor(float transitionTime = 1)
	{
		if (actors == null || actors.Count == 0) return;
		
		int nextIndex = (actorIndex + 1) % actors.Count;
        SetActorIndex(nextIndex, transitionTime);
	}

	public void SetActorIndex(int index)
	{
		SetActorIndex(index, 1);
	}

	/// <summary>
	/// index must be inside actors. The collider and the hook are set before StartTransition
	/// because it reads characterCollider and SetOrbitPoint reads objectToOrbit. lookat comes from
	/// Awake, so this needs Awake to have run.
	/// </summary>
	public void SetActorIndex(int index, float transitionTime)
	{
		if (actors == null || actors.Count == 0) return;

		objectToOrbit = actors[index].CameraHook;
		characterCollider = actors[index].GetComponentInChildren<Collider>();
		lookat.character = actors[index];
		lookat.flashlightTarget = actors[index].transform.FindChild("FlashlightTarget");

		StartTransition(transitionTime);

        actorIndex = index;
	}

	/// <summary>
	/// Selects the first actor whose GameObject is active in the hierarchy, using the default
	/// 1-second transition; if none is active, the current actor stays.
	/// </summary>
	public void UseFirstActiveActor()
	{
		for (int i = 0; i < actors.Count; i++)
		{
			if (actors[i].gameObject.activeInHierarchy)
			{
				SetActorIndex(i);
				break;
			}
		}
	}

	/// <summary>
	/// True for transitionDuration seconds after the last StartTransition; MoveCamera then blends
	/// from the saved pose.
	/// </summary>
	public bool IsTransitioning { get { return Time.time < transitionStartTime + transitionDuration; } }

	/// <summary>
	/// Records the current pose as the blend start. Calling SetOrbitPoint with a 10-second step
	/// lets every SmoothDamp in it all but reach its target, so the orbit point jumps to the
	/// current actor instead of easing over.
	/// </summary>
	public void StartTransition(float transitionTime = 1)
	{
		savedForward = transform.forward;
		savedPosition = transform.position;
		transitionStartTime = Time.time;
		transitionDuration = transitionTime;
		SetOrbitPoint(10);

		// Places the stored direction behind the character, because the direction points from the
		// orbit point toward the camera.
		lastTargetDirection = -characterCollider.transform.forward;
	}

	/// <summary>
	/// LookAtTarget must sit on the same GameObject, since SetActorIndex writes to it.
	/// </summary>
	void Awake()
	{
		mainCamera = GetComponent<Camera>();
		lookat = GetComponent<LookAtTarget>();
		if(mainCamera == null) mainCamera = Camera.main;
        // Init variables
        savedPosition = transform.position;
		savedForward = transform.forward;
		if (characterCollider != null) lastTargetDirection = -characterCollider.transform.forward;
		else lastTargetDirection = Vector3.forward;

		if (actors.Count == 0)
		{
			Debug.LogError("No player assigned to camera. Someone should assign a player. Using temporary fix.");

			// Falls back to any Player in the scene; if none exists, actors stays empty and no
			// actor is selected.
			Player player = FindObjectOfType<Player>();
			if (player != null) actors.Add(player);
		}

		if(actors.Count > 0) SetActorIndex(0);
	}

	/// <summary>
	/// Awake runs before OnEnable on the same component, so the actor chosen there is in place when
	/// the transition starts. inputVelocity is cleared so that rotation left over from before the
	/// component was disabled isn't applied.
	/// </summary>
	void OnEnable()
	{
		StartTransition();

		inputVelocity = Vector3.zero;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		float inputX = 0;
		float inputY = 0;

		// IgnoreInput zeroes both axes instead of skipping the smoothing below, so the smoothed
		// values still ease to 0.
		inputX = PlayerInput.ProcessCameraInput().x * (IgnoreInput ? 0 : inputSensitivity);
		inputY = PlayerInput.ProcessCameraInput().y * (IgnoreInput ? 0 : inputSensitivity);
		inputX *= invertXMovement ? -1 : 1;
        inputY *= invertYMovement ? -1 : 1;
		//Fix mouse jitter.
		if (PlayerInput.lastInputDevice != default(PlayerInput.Devices))
		{
			// For any device other than the enum's default, input is multiplied by the smoothed
			// frame time times 100: it stays the same at 100 fps (0.01 s), doubles at 50 fps, and
			// halves at 200 fps.
			inputX *= Time.smoothDeltaTime * 100;
            inputY *= Time.smoothDeltaTime * 100;
		}

		// NaN would otherwise enter the SmoothDamp state and persist in every later frame.
		if (float.IsNaN(inputX)) inputX = 0;
        if (float.IsNaN(inputY)) inputY = 0;

		// Scales the smoothing time with input strength: with no input it is 0.2, giving 0.1 × 0.2
		// = 0.02 s, so rotation stops almost at once. Combined input of 0.8 or more uses the full
		// 0.1 s.
		float smoothInput = (Mathf.Clamp01((Mathf.Abs(inputX) + Mathf.Abs(inputY) + 0.2f)));

		smoothX = Mathf.SmoothDamp(smoothX, inputX, ref smoothXvelocity, rotationInputSmoothing * smoothInput, float.MaxValue, dt);
		smoothY = Mathf.SmoothDamp(smoothY, inputY, ref smoothYvelocity, rotationInputSmoothing * smoothInput, float.MaxValue, dt);

		// A near-zero frame time, such as while paused, yields no rotation.
		if (dt > 0.0001f) inputVelocity = new Vector3(smoothX, smoothY, 0);
		else inputVelocity = Vector3.zero;
		// Any noticeable rotation resets the idle timer that MoveCamera uses to decide when to
		// resume following.
		if (inputVelocity.sqrMagnitude >= 0.0001f)
			timeSinceRotationInput = 0;
		else timeSinceRotationInput += dt;
	}

	/// <summary>
	/// Runs after every Update, so the camera follows the character's position for this frame.
	/// Unscaled time keeps the camera moving while Time.timeScale is 0.
	/// </summary>
	void LateUpdate()
	{
		if(useUnscaledTime)
			MoveCamera(Time.unscaledDeltaTime);
		else
			MoveCamera(Time.deltaTime);
	}

	private void MoveCamera(float deltaTime)
	{
		// Keeps maxDistance positive, because the later distance maths and clamps assume a
		// non-zero length.
		if (maxDistance < 0.03f) maxDistance = 0.03f;
		// On a paused or near-zero frame the camera and all smoothed state are left as they were.
		if (deltaTime < 0.0001f) return;

		SetOrbitPoint(deltaTime);

		// With inputHonorDuration 0.1, the fraction is 0 for the first 0.1 s after input, 0.4 at
		// 0.5 s, and 1 from 1.1 s on.
		float inputFraction = 1 - Mathf.Clamp01(inputHonorDuration + 1 - timeSinceRotationInput);
		float blendFraction = cameraPhysicality * inputFraction;

		// Direction from the freshly moved orbit point to where the camera still is; it differs
		// from lastTargetDirection only by the target's movement.
		Vector3 targetRelativeDir = (transform.position - orbitPoint).normalized;

		if (verticalFollowRotationLock)
		{
			// The following lines find the signed yaw between the two horizontal projections and
			// apply only that yaw to lastTargetDirection, which keeps the stored pitch.
			Vector3 a = Vector3.ProjectOnPlane(lastTargetDirection, Vector3.up).normalized;
			Vector3 b = Vector3.ProjectOnPlane(targetRelativeDir, Vector3.up).normalized;
			float blendAngle = Vector3.Angle(a, b);
			Vector3 axis = (b - a).normalized;
			// The cross product's vertical sign tells clockwise from counter-clockwise, since
			// Vector3.Angle is unsigned.
			blendAngle *= Vector3.Dot(Vector3.up, Vector3.Cross(a, axis).normalized) >= 0 ? 1 : -1;
			targetRelativeDir = Quaternion.AngleAxis(blendAngle, Vector3.up) * lastTargetDirection;
		}

		//blend between forward and rotation goal
		Vector3 blendTargetDir = Vector3.Lerp(lastTargetDirection, targetRelativeDir, blendFraction);

		Vector3 blendRelativeDir = blendTargetDir;
		
		// get rightward rotation input
		blendRelativeDir = Quaternion.AngleAxis(inputVelocity.x * rotationSpeed * 1, Vector3.up) * blendRelativeDir;

		// get upward rotation input
		Vector3 right = Vector3.Cross(-blendTargetDir, Vector3.up).normalized;
		// Pitch input turns about the horizontal axis perpendicular to the direction before yaw
		// was added; positive input.y turns by inputVelocity.y × rotationSpeed degrees.
		blendRelativeDir = Quaternion.AngleAxis(inputVelocity.y * rotationSpeed * 1, right) * blendRelativeDir;

		blendRelativeDir = blendRelativeDir.normalized;

		// lock y rotation constraints
		bool positiveSideYLimits = Vector3.Dot(blendRelativeDir, Vector3.up) >= 0;
		// A direction with an upward part means the camera sits above the orbit point and looks
		// down, so lookDownLimit applies; otherwise lookUpLimit applies.
		Vector3 yAxis = positiveSideYLimits ? Vector3.up : Vector3.down;
		float yAngleLimit = positiveSideYLimits ? lookDownLimit : lookUpLimit;

		Vector3 axis1 = Vector3.Cross(blendRelativeDir, yAxis).normalized;
		Vector3 xzProjected = Vector3.ProjectOnPlane(blendRelativeDir, Vector3.up).normalized;
		// Elevation of the camera above or below the horizontal plane, in degrees from 0 to 90.
		float yAngle = Vector3.Angle(blendRelativeDir, xzProjected);
		// A soft limit that applies only when this frame's rotation moved the direction further
		// toward the vertical than the pre-input direction.
		if (Vector3.Dot(blendRelativeDir, yAxis) > Vector3.Dot(blendTargetDir, yAxis))
		{
			float yDirDifference = Vector3.Angle(blendRelativeDir, Vector3.ProjectOnPlane(blendTargetDir, axis1));
			// Undoes part of the pitch added this frame, growing with the square of the fraction
			// of the limit used. With a limit of 65, 32.5° gives 0.25 × 0.9 = 22.5% undone, and at
			// the limit 90% is undone.
			float angleClampFraction = Mathf.Clamp01(Mathf.Pow(yAngle / yAngleLimit, 2) * 0.9f);
			blendRelativeDir = Quaternion.AngleAxis(yDirDifference * angleClampFraction, -axis1) * blendRelativeDir;
			yAngle = Vector3.Angle(blendRelativeDir, xzProjected);
		}
		// Hard limit: rebuilds the direction at exactly yAngleLimit from its horizontal
		// projection.
		if (yAngle >= yAngleLimit)
			blendRelativeDir = Quaternion.AngleAxis(yAngleLimit, axis1.normalized) * xzProjected;

		// maxDistance changes are eased over about 0.4 s; NaN resets the value to the setting.
		smoothMaxDistance = Mathf.SmoothDamp(smoothMaxDistance, maxDistance, ref smoothMaxDistVelocity, 0.4f, float.MaxValue, deltaTime);
		if (float.IsNaN(smoothMaxDistance)) smoothMaxDistance = maxDistance;

		smoothPitchTop = Mathf.SmoothDamp(smoothPitchTop, pitchAdjustmentOptions.topMaxDistMultiplier, ref smoothPitchTopVelocity, 0.4f, Mathf.Infinity, deltaTime);
		smoothPitchBottom = Mathf.SmoothDamp(smoothPitchBottom, pitchAdjustmentOptions.bottomMaxDistMultiplier, ref smoothPitchBottomVelocity, 0.4f, Mathf.Infinity, deltaTime);

		// Squared fraction of the pitch limit. With defaults maxDistance 1.2 and top multiplier 3,
		// 32.5° of 65 gives pitchT 0.25 and full 3.6, so Lerp(1.2, 3.6, 0.25) = 1.8 and the
		// adjustment is 0.6.
		float pitchT = yAngle / yAngleLimit * pitchAdjustmentOptions.adjustFromPitch;
		pitchT *= pitchT;
		float fullAdjustment = smoothMaxDistance * (positiveSideYLimits ? smoothPitchTop : smoothPitchBottom);
		float targetFOV = positiveSideYLimits ? pitchAdjustmentOptions.topFOV : pitchAdjustmentOptions.bottomFOV;
		float distAdjustment = Mathf.Lerp(smoothMaxDistance, fullAdjustment, pitchT) - smoothMaxDistance;
		float adjustedMaxDistance = smoothMaxDistance;
		adjustedMaxDistance += distAdjustment;

		// Never closer than minDistance and with no upper bound; NaN falls back to maxDistance.
		adjustedMaxDistance = Mathf.Clamp(adjustedMaxDistance, minDistance, float.MaxValue);
		if (float.IsNaN(adjustedMaxDistance)) adjustedMaxDistance = maxDistance;

		//Calculate max safe distance
		FindMaxSafeDistance(blendRelativeDir, adjustedMaxDistance, deltaTime);

		float previousTargetMaxDistance = targetMaxDistance;
		// While rays hit (flag near 1), the obstacle-limited distance wins; otherwise the
		// pitch-adjusted distance does.
		targetMaxDistance = Mathf.Lerp(adjustedMaxDistance, maxSafeDistance, smoothCollisionFlag);

		float targetDistanceChange = targetMaxDistance - previousTargetMaxDistance;
		// Asymmetric: when the goal shrinks, the previous distance drops by the same amount at
		// once so the camera pulls in without lag, and only growth is smoothed. For example, 1.8
		// falling to 1.0 starts this frame at 1.0.
		float targetDistance = lastTargetDistance + (Mathf.Sign(targetDistanceChange) < 0 ? targetDistanceChange : 0);
		float finalTargetDistance = Mathf.SmoothDamp(targetDistance, targetMaxDistance, ref distanceGoalVelocity, Mathf.Max(targetDistanceSmoothTime, 0.01f), float.MaxValue, deltaTime);
		// Any NaN, a distance under 0.01, or a direction far from unit length falls back to last
		// frame's direction and distance.
		if (float.IsNaN(finalTargetDistance) || finalTargetDistance < 0.01f || blendRelativeDir.sqrMagnitude < 0.8f || float.IsNaN(blendRelativeDir.x) || float.IsNaN(blendRelativeDir.y) || float.IsNaN(blendRelativeDir.z))
		{
			blendRelativeDir = lastTargetDirection;
			finalTargetDistance = lastTargetDistance;
			Debug.LogError("Camera direction or distance invalid. Resetting.");
 		}

		// The camera sits along the direction from the orbit point and looks back at lookAtPoint,
		// which is the same point.
		Vector3 goal = orbitPoint + blendRelativeDir * finalTargetDistance;
		Vector3 goalForward = (lookAtPoint - goal).normalized;
		if (IsTransitioning)
		{
			// Progress through the transition; with a 1 s duration, 0.25 s in places the camera
			// 25% of the way from the saved pose to this frame's goal, and the goal keeps moving
			// with the target.
			float transitionT = Mathf.Clamp01((Time.time - transitionStartTime) / Mathf.Max(transitionDuration, 0.01f));
			goal = Vector3.Lerp(savedPosition, goal, transitionT);
			goalForward = Vector3.Slerp(savedForward, goalForward, transitionT);
		}
		transform.position = goal;
		transform.forward = goalForward;

		// Stored for the next frame, which starts its blend and limits from these values.
		lastTargetDirection = blendRelativeDir.normalized;
		lastTargetDistance = finalTargetDistance;
	}

	/// <summary>
	/// Builds orbitPoint from a smoothed copy of the followed object's position, plus a height
	/// offset cut short by an upward spherecast and a sideways offset cut short by a spherecast
	/// along it. deltaTime drives every SmoothDamp here, so a large value nearly snaps them.
	/// </summary>
	public void SetOrbitPoint(float deltaTime)
	{
		Vector3 jankyUp = Vector3.up;
		cameraRight = transform.right;
		// Horizontal forward of the camera, because its right crossed with world up points ahead.
		Vector3 jankyRight = Vector3.Cross(cameraRight, jankyUp).normalized;

		//Move the orbit to the target.
		float horizontalX = Mathf.SmoothDamp(smoothObjectPosition.x, objectToOrbit.transform.position.x, ref objectPositionVelocity.x, offsetOptions.horizontalSmoothTime, float.MaxValue, deltaTime);
		float horizontalZ = Mathf.SmoothDamp(smoothObjectPosition.z, objectToOrbit.transform.position.z, ref objectPositionVelocity.z, offsetOptions.horizontalSmoothTime, float.MaxValue, deltaTime);
		float verticalY = Mathf.SmoothDamp(smoothObjectPosition.y, objectToOrbit.transform.position.y, ref objectPositionVelocity.y, offsetOptions.verticalSmoothTime, float.MaxValue, deltaTime);

		// Caps the vertical lag. With the target at y 10, smoothed y 8.5 and a max difference of
		// 1, y becomes 9.
		if (Mathf.Abs(objectToOrbit.transform.position.y - verticalY) >= offsetOptions.maxVerticalDifference)
			verticalY = objectToOrbit.transform.position.y + Mathf.Sign(verticalY - objectToOrbit.transform.position.y) * offsetOptions.maxVerticalDifference;
		smoothObjectPosition = new Vector3(horizontalX, verticalY, horizontalZ);

		// A smoothing time of 0.01 or less applies horizontalOffset at once.
		if (offsetOptions.settingChangeSmoothTime > 0.01f)
			smoothOffsetSetting = Vector2.SmoothDamp(smoothOffsetSetting, offsetOptions.horizontalOffset, ref offsetSettingVelocity, offsetOptions.settingChangeSmoothTime, float.MaxValue, deltaTime);
		else smoothOffsetSetting = offsetOptions.horizontalOffset;
		// Whenever the smoothed offset is shorter than about 0.32 (squared length under 0.1), its
		// y is set to -0.01. With a zero setting this keeps cameraOffset non-zero, so the later
		// division by its length stays finite.
		if (smoothOffsetSetting.sqrMagnitude < 0.1) smoothOffsetSetting.y = -0.01f;

		RaycastHit hit = new RaycastHit();
		Vector3 baseObjectPos = characterCollider.bounds.center;
		// Casts start at the collider's horizontal centre, at the object's height clamped to stay
		// 0.03 inside the collider's top and bottom.
		baseObjectPos.y = Mathf.Clamp(objectToOrbit.transform.position.y, characterCollider.bounds.center.y - characterCollider.bounds.extents.y + 0.03f, characterCollider.bounds.center.y + characterCollider.bounds.extents.y - 0.03f);
		// The sphere radius is the smaller horizontal extent minus 0.02, never below 0.01, so the
		// cast starts inside the collider's footprint.
		float cameraSphereSize = Mathf.Clamp(Mathf.Min(characterCollider.bounds.extents.x, characterCollider.bounds.extents.z) - 0.02f, 0.01f, float.MaxValue);
		// True while the offset setting itself is still easing after a change, which selects
		// faster, simpler smoothing below.
		bool wasMoving = offsetSettingVelocity.sqrMagnitude > 0.01f;
		float totalOffset = offsetOptions.heightOffset;

		// Casts up, or down for a negative heightOffset, for the offset's length; a hit shortens
		// the height offset to the hit distance and keeps its sign.
		if (Physics.SphereCast(baseObjectPos, cameraSphereSize, Vector3.up * Mathf.Sign(offsetOptions.heightOffset), out hit, Mathf.Abs(offsetOptions.heightOffset), cameraBlockingLayers))
		{
			totalOffset = hit.distance * Mathf.Sign(offsetOptions.heightOffset);
		}
		// The height offset eases over 0.5 s, so ceilings squeeze the orbit point gradually.
		objectHeightOffset = Mathf.SmoothDamp(objectHeightOffset, totalOffset, ref heightOffsetVelocity, 0.5f, float.MaxValue, deltaTime);

		//Apply the orbit to the camera
		Vector3 newOrbitPoint = smoothObjectPosition + Vector3.up * objectHeightOffset;

		// calculate offset
		{
			Vector3 cameraOffset = cameraRight * smoothOffsetSetting.x + jankyRight * smoothOffsetSetting.y;
			float offsetMag = cameraOffset.magnitude;
			Vector3 offsetDirection = cameraOffset.normalized;

			// A blocked side offset is cut to the hit distance, never below 0.01.
			if (Physics.SphereCast(baseObjectPos, cameraSphereSize, offsetDirection, out hit, cameraOffset.magnitude, cameraBlockingLayers))
			{
				offsetMag = Mathf.Clamp(hit.distance, 0.01f, cameraOffset.magnitude);
			}
			// When settled, a blocked offset is cut further by the square of its kept fraction.
			// With a full length of 0.5 and a hit at 0.25, the ratio is 0.5 and the length becomes
			// 0.25 × 0.25 = 0.0625; an unblocked offset is unchanged.
			if (!wasMoving) offsetMag *= Mathf.Pow(offsetMag / cameraOffset.magnitude, 2);

			// Takes 0.2 s while the setting changes, 0.3 s when the offset shrinks, and 0.75 s
			// when it grows back.
			float speed = wasMoving ? 0.2f : offsetMag < offsetDist ? 0.3f : 0.75f;
			float dirSpeed = wasMoving ? 0.1f : 0.01f;
			offsetDist = Mathf.SmoothDamp(offsetDist, offsetMag, ref offsetDistVelocity, speed, float.MaxValue, deltaTime);

			// Only the length is smoothed; the direction follows the camera's current right at
			// once.
			offsetDir = offsetDirection;
			cameraOffset = offsetDir * offsetDist;
			newOrbitPoint += cameraOffset;
		}

		// The camera both orbits and looks at this point.
		orbitPoint = newOrbitPoint;
		lookAtPoint = orbitPoint;
	}

	/// <summary>
	/// Sets maxSafeDistance to the nearest obstacle along a cone of rays from the orbit point
	/// toward the camera, minus the cushion. It also sets smoothCollisionFlag, which MoveCamera
	/// uses to choose between this value and the free distance. leeway shortens the smoothing for
	/// hits near the cone's axis.
	/// </summary>
	private void FindMaxSafeDistance(Vector3 targetRelativeDir, float adjustedMaxDistance, float deltaTime)
	{
		RaycastHit hit = new RaycastHit();
		bool foundCollisionObject = false;
		Vector3 posDir = targetRelativeDir.normalized;
		// Rays reach past the wanted distance by the cushion, so an obstacle just beyond it still
		// registers.
		float minimumDist = adjustedMaxDistance + obstacleDetectionOptions.cushionDistance;
		Vector3 origin = orbitPoint;
		Vector3 right = Vector3.Cross(posDir, Vector3.up).normalized;
		Vector3 dir = posDir;
		float smallestDist = minimumDist;
		// Stays 1 unless a hit is found, giving the slowest smoothing.
		float leeway = 1;

		// The cone edge lies areaCheckRadius to the side at minimumDist. With minimumDist 2 and
		// radius 1, the half-angle is about 26.6° and the edge ray is √5 ≈ 2.24 long.
		Vector3 edge = posDir * minimumDist + right * obstacleDetectionOptions.areaCheckRadius;
		float angle = Vector3.Angle(posDir * minimumDist, edge);
		float dstanceMultiplativeFactor = edge.magnitude;

		for (int spread = 0; spread < obstacleDetectionOptions.spreadIterations; spread++)
		{
			for (int theta = 0; theta < obstacleDetectionOptions.circleIterations; theta++)
			{
				float t = 0;
				dir = posDir;
				// Ring 0 is the single centre ray; later rings tilt outward and are spread evenly
				// around the axis.
				if (spread != 0)
				{
					// circle
					float circleFraction = (float)(spread + 1) / obstacleDetectionOptions.spreadIterations;
					// The tilt fraction, squared, reaches the full cone angle on the last ring.
					// With 4 rings: ring 1 gives (1 + 0.5)/4 = 0.375, squared ≈ 0.14; ring 2 gives
					// 0.6875, squared ≈ 0.47; ring 3 gives 1.
					t = ((spread + circleFraction) / obstacleDetectionOptions.spreadIterations);
					t *= t;
					dir = Quaternion.AngleAxis(angle * (t), right) * dir;
					// With 8 rays per ring, the steps are 45° around the central direction.
					dir = Quaternion.AngleAxis(theta * (360f / obstacleDetectionOptions.circleIterations), posDir) * dir;
				}

				// Tilted rays are lengthened toward the edge length so they reach the same depth
				// as the centre ray.
				float raycastDistance = Mathf.Lerp(minimumDist, dstanceMultiplativeFactor, t);
				if (Physics.Raycast(origin, dir, out hit, raycastDistance, cameraBlockingLayers))
				{
					float dist = hit.distance;
					Vector3 pointDir = hit.point - origin;
					Vector3 alignmentWithForward = Vector3.Project(pointDir, posDir);
					float forwardDistance = alignmentWithForward.magnitude;
					// Only the nearest hit across all rays counts, along with its leeway.
					if (dist < smallestDist)
					{
						foundCollisionObject = true;
						smallestDist = dist;
						// leeway is the hit's sideways distance from the axis, divided by the
						// cone's radius at that depth and clamped to 0–1. A centre-ray hit gives
						// 0, which makes the smoothing time 0, so the camera pulls in at once.
						float euclidianRightDistance = spread == 0 ? 0 : Mathf.Sqrt(dist * dist - forwardDistance * forwardDistance);
						float circularRightDistance = obstacleDetectionOptions.areaCheckRadius * (forwardDistance / minimumDist);
						float multiplier = euclidianRightDistance / circularRightDistance;
						leeway = Mathf.Clamp01(multiplier);
					}
				}
				// Ring 0 casts its one ray and leaves the inner loop.
				if (spread == 0) break;
			}
		}

		// The flag rises over about 0.05 s when something is hit and falls over about 0.3 s when
		// nothing is hit.
		smoothCollisionFlag = Mathf.SmoothDamp(smoothCollisionFlag, foundCollisionObject ? 1 : 0, ref smoothCollisionFlagVelocity, foundCollisionObject ? 0.05f : 0.3f, float.MaxValue, deltaTime);
		// Nearer hits closer to the axis smooth faster. For example, leeway 0.5 with a hit at 1 of
		// 2 gives 0.5 × 0.5 × 0.5 = 0.125 s.
		float collisionSmoothTime = 0.5f * leeway * (smallestDist / adjustedMaxDistance);
		// With no hit, smallestDist stays at adjusted + cushion, so the result equals
		// adjustedMaxDistance.
		float foundMaxDistance = smallestDist - obstacleDetectionOptions.cushionDistance;
		// While the flag is still low, the value is set directly, so the first frames of a
		// collision start from the found distance.
		if (smoothCollisionFlag < 0.1f)
		{
			maxSafeDistance = foundMaxDistance;
		}
		else
		{
			maxSafeDistance = Mathf.SmoothDamp(maxSafeDistance, foundMaxDistance, ref MaxSafeDistVelocity, collisionSmoothTime, float.MaxValue, deltaTime);
		}
		// Always between minDistance and the distance wanted without obstacles.
		maxSafeDistance = Mathf.Clamp(maxSafeDistance, minDistance, adjustedMaxDistance);
	}

	/// <summary>
	/// Places the camera maxDistance back from the orbit point so it faces along direction. The
	/// orbit point is re-snapped with a 10-second step between the two placements, so the final
	/// position uses the updated point. The pitch and obstacle adjustments apply from the next
	/// MoveCamera.
	/// </summary>
	public void SetLookDirection(Vector3 direction)
	{
		transform.position = orbitPoint - direction * maxDistance;
		lastTargetDirection = -direction;
		SetOrbitPoint(10);
		transform.position = orbitPoint - direction * maxDistance;
		transform.rotation = Quaternion.LookRotation(direction);
	}

	void OnDrawGizmos()
	{
		// Draws the smoothed object position in blue and the orbit point in white, then restores
		// the previous gizmo colour.
		Color defaultColor = Gizmos.color;

		Gizmos.color = new Color(0.2f, 0.4f, 1, 0.6f);
		Gizmos.DrawSphere(smoothObjectPosition, 0.3f);

		Gizmos.color = new Color(1, 1, 1, 0.6f);
		Gizmos.DrawSphere(orbitPoint, 0.15f);

		Gizmos.color = defaultColor;
	}

	/// <summary>
	/// Length of the current transition in seconds; StartTransition sets it and IsTransitioning
	/// reads it.
	/// </summary>
	public float transitionDuration = 1;
}

// Structure for smoothed shaking
public class CameraShake : MonoBehaviour
{
	/// <summary>
	/// One shake request: strength, falloff range, lifetime from startTime, and a source position,
	/// where Vector3.zero means no falloff.
	/// </summary>
	public class Shake
	{
		public float amount;
		public float range;
		public float duration;
		public float startTime;
		public Vector3 location;
		public bool sustained = true;

		public Shake(float amount, float range, float duration, float startTime, Vector3 location, bool sustained)
		{
			this.amount = amount;
			this.range = range;
			this.duration = duration;
			this.startTime = startTime;
			this.location = location;
			this.sustained = sustained;
		}
	}

	// Static access to the list
	static List<Shake> shakes = new List<Shake>();
	/// <summary>
	/// Its local rotation and position are overwritten every frame, so it should be a child of the
	/// moving camera.
	/// </summary>
	public Transform nestedMainCamera;

	/// <summary>
	/// Short one-off shake whose duration is amount × 0.2, kept between 0.1 and 3 s; an amount of 5
	/// lasts 1 s.
	/// </summary>
	public static void AddImpactShake(float amount, float range, Vector3 location)
	{
		Shake newShake = new Shake(amount, range, Mathf.Clamp(amount * 0.2f, 0.1f, 3f), Time.time, location, false);
		shakes.Add(newShake);
	}

	public static void AddSustainedShake(float amount, float range, float duration, Vector3 location)
	{
		Shake newShake = new Shake(amount, range, duration, Time.time, location, true);
		shakes.Add(newShake);
	}

	/// <summary>
	/// Shakes within this many units of the camera apply at full strength.
	/// </summary>
	float minRange = 5;

	private Vector2 smoothShake = Vector2.zero;
	private Vector2 smoothShakeVelocity = Vector2.zero;
	void Update()
	{
		// Distances are measured from the nested camera's world position.
		Vector3 cameraPosition = nestedMainCamera.position;
		// Shake Calculation
		List<Shake> shakesToRemove = new List<Shake>();
		float shakeAmt = 0;
		for (int i = 0; i < shakes.Count; i++)
		{
			// Has this shake finished?
			if (Time.time >= shakes[i].startTime + shakes[i].duration) // Yes
			{
				// Add to list to be removed
				shakesToRemove.Add(shakes[i]);
			}
			else // No
			{
				// A shake at Vector3.zero is treated as at the camera, so it always applies at
				// full strength.
				float dist = shakes[i].location == Vector3.zero ? 0 : (shakes[i].location - cameraPosition).magnitude;
				// Falloff over range. With range 15 and the camera 10 away, 1 - (10 - 5)/(15 - 5)
				// = 0.5, and the fourth power below gives 0.0625.
				float distanceMultiplier = 1 - Mathf.Clamp01(Mathf.Max(dist - minRange, 0) / Mathf.Max(shakes[i].range - minRange, 0.1f));
				distanceMultiplier = distanceMultiplier * distanceMultiplier * distanceMultiplier * distanceMultiplier;
				// Get how far along the shake is along its lifetime (in %)
				float sustained = (Time.time - shakes[i].startTime) / Mathf.Max(shakes[i].duration, 0.1f);
				if (shakes[i].sustained)
				{
					// Sustained shakes map progress to its distance from the midpoint (0 and 1
					// give 1, 0.5 gives 0) and raise it to the fifth power. After the next step
					// this makes a flat plateau with sharp ends: progress 0.25 keeps about 0.999.
					sustained = sustained >= 0.5f ? sustained * 2 - 1 : 1 - sustained * 2;
					sustained *= sustained * sustained * sustained * sustained;
				}
				// Conver % to a value of 0 - 1 on a sharp parabola
				sustained = 1 - sustained * sustained;
				// Apply this multiply to the shake
				float shakeFraction = sustained * distanceMultiplier;
				// Apply the shake force
				float existingShakeAmt = shakes[i].amount * shakeFraction;

				// Is this the biggest shake of all overlapping so far?
				if (existingShakeAmt > shakeAmt) // Yes
				{
					shakeAmt = existingShakeAmt; // Save it for future calculations
				}
			}
		}

		// Remove all ended shakes
		for (int i = 0; i < shakesToRemove.Count; i++) {
			// Ended shakes are removed after the loop so that the list isn't changed while it is
			// being indexed.
			shakes.Remove(shakesToRemove[i]);
		}

		// Apply our shake to the camera
		float wave1 = Mathf.Sin(Time.time * 35) * 0.3f * shakeAmt;
		// Two sine waves at 35 and 45 rad/s give an irregular motion of 0.3 × shakeAmt degrees of
		// pitch and 0.75 × shakeAmt degrees of yaw.
		float wave2 = Mathf.Sin(Time.time * 45 + 0.33f) * 0.75f * shakeAmt; // Offset
		// Eases toward the wave over 0.05 s, which softens jumps when a shake starts or ends.
		smoothShake = Vector2.SmoothDamp(smoothShake, new Vector2(wave1,wave2), ref smoothShakeVelocity, 0.05f, 10000, Time.deltaTime);
		Quaternion targetRot = Quaternion.Euler(smoothShake.x, smoothShake.y, 0); // No roll yet
		nestedMainCamera.localRotation = targetRot;
		// Adds a small matching position shift of 0.05 units per degree.
		nestedMainCamera.localPosition = new Vector3(smoothShake.y * 0.05f, -smoothShake.x * 0.05f, 0);
	}
}
