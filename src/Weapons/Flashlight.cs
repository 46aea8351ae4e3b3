using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;

/// <summary>
/// Handheld light: toggled by the gamepad, drives arm IK and animator layer weights, adjusts the
/// camera, and places point lights at ray hits as cheap bounce light.
/// </summary>
[RequireComponent(typeof(VirtualGamepad))]
public class Flashlight : MonoBehaviour {

	private bool activated = false;

	public Light lightSource;

	public GameObject MeshHolder;
	public Renderer glassRenderer;

	//Components
	private VirtualGamepad gamepad;

	[System.Serializable]
	public class ArmOptions
	{
		public AimIK flashlightIK;
		public Animator animator;
		public float ikAngleLimit = 140f;
		public float ikSmoothTime = 0.1f;
		public float sprintIKMultiplier = 0.4f;
		public int armLayer = 1;
		public float animatorSmoothTime = 0.2f;
		public float sprintAnimatorMultiplier = 0.2f;
	}
	public ArmOptions armOptions;

	//Default Flashlight Settings
	public bool StartWithFlashlight = true;			//If player starts with this item. Only seen from inside Unity.
	private bool playerHasControl = true;

	[System.Serializable]
	public class CameraOptions
	{
		public float maxDistanceAdd = -0.2f;
		public float heightOffsetAdd = 0.1f;
		public Vector2 horizontalOffsetAdd = Vector2.zero;
	}
	public CameraOptions cameraOptions;

	[System.Serializable]
	public class FakeGISettings
	{
		public bool useBounceIntensity;			//Drive the probes through bounce intensity with a cleared cookie instead of direct intensity
		public bool useFakeGI = true;			//Fake global illumination switch
		public LayerMask hitMask;		//Layermask for fake global illumination shadow sources
		public float checkAngle = 30;			//Angle to check outwards from the middle of lightsource.spotAngle
		public int spreadIterations = 3;		//Number of iterations to divide the check angle into
		public int circleIterations = 8;		//Number of iterations to rotate over the 360 degree cone for each iteration of the spreadIterations
		public float intensityMultiplier = 1;	//Multiplier for the probe mesh scatter intensity
		public float rangeMultiplier = 0.5f;	//Multiplier for the probe mesh scatter range (in comparison to the flashlight's range
		public float probeExtraDistance = 0.1f;	//Extra distance of the probe light attached to the point of collision -- move it back a bit (probably just needed at grazing contact angles)
	}
	public FakeGISettings fakeGISettings;

	//Shine on object settings
	[System.Serializable]
	public class ShineOnCheckSettings
	{
		public float spotAngleCheckFactor = 0.5f;
		public LayerMask lightSeeBlockLayers = 1;
	}
	public ShineOnCheckSettings shineOnCheckSettings;

	//Fake GI Related Stuff
	private float flashlightBeamCos = 0;
	private Cubemap probeCookie;

	private class GIProbe
	{
		public Light light;

		public float smoothDistance;
		public float smoothVelocity;
	}

	private List<GIProbe> GIProbes = new List<GIProbe>();

	public bool Activated
	{
		get { return activated; }
		set { TurnOn(value, true); }
	}

	//Components on the GameObject
	private MovementBiped movementScript;
	private CameraControl cameraScript;

	private bool cameraAltered = false;
	private float ikWeight = 0;
	private float ikWeightVelocity = 0;
	private float animatorWeight = 0;
	private float animatorWeightVelocity = 0;

	private float storedCamPitchTop;
	private float storedCamPitchBottom;

	void Awake()
	{
		gamepad = GetComponent<VirtualGamepad>();
		movementScript = GetComponent<MovementBiped>();
		cameraScript = FindObjectOfType<CameraControl>();

		if (glassRenderer != null) {
			// sharedMaterial changes reach every renderer using this material.
			glassRenderer.sharedMaterial.EnableKeyword("_EMISSION");
		}
	}

	/// <summary>
	/// Turns off silently. A 10 s delta makes the arm weights settle almost at once instead of
	/// easing.
	/// </summary>
	void OnDisable() {
		TurnOn (false, false);
		MeshHolder.SetActive (false);
		UpdateArm (10 );
	}
	void OnEnable() {
		TurnOn (false, false);
		MeshHolder.SetActive (true);
		UpdateArm (10 );
	}
	//Initialization
	void Start () {
		if (lightSource == null) Debug.LogError("Please link the tip of the flashlight(Light emitter) to the LightObject property");

		// The cookie must exist before FakeGI can assign it in bounce mode.
		InitializeProbeCookie();

		//Identify layers for Flashlight LOS checking
		shineOnCheckSettings.lightSeeBlockLayers = LayersAndTags.AllSeeableLayers_Mask;

		//Disable flashlight by default
		TurnOn(false, true);
		//If the StartWithFlashlight parameter is false, do not consider this weapon when looking for the most recent weapon equiped

		if (!StartWithFlashlight)
			this.enabled = false;
	}

	//Flashlight Update Tasks
	void Update () {
		//Toggle input
		if(gamepad.FlashlightButton   && playerHasControl && !GameManager.Instance.GamePaused && !GameManager.Instance.PlayerOccupied){
			TurnOn(!activated, true);
		}

		FakeGI();
		// Recomputed after FakeGI and the arm; ShiningOnObject reads it. Factor 0.5 makes it the
		// half-angle: spotAngle 60 gives cos 30 ≈ 0.866. Until the first Update it is 0, the whole
		// front hemisphere.
		UpdateArm(Time.deltaTime);

		// calculate light beam cone
		flashlightBeamCos = Mathf.Cos(lightSource.spotAngle * shineOnCheckSettings.spotAngleCheckFactor * Mathf.Deg2Rad);
	}

	/// <summary>
	/// The sound plays only on an actual state change.
	/// </summary>
	public void TurnOn(bool on, bool useSound = true)
	{
		lightSource.gameObject.SetActive(on);
		if (on != activated && useSound) {
			UnfabricManager.PlayEvent(on? "FlashlightOn" : "FlashlightOff", lightSource.gameObject);
		}
		activated = on;

		if (glassRenderer != null) {
			var color = new Color(1, 0.95f, 0.9f) * (activated? 2.5f : 0);
			glassRenderer.sharedMaterial.SetColor("_EmissionColor", color);
			DynamicGI.SetEmissive (glassRenderer, color);
		}

		// FakeGI resets probe activity every frame from useFakeGI as well.
		foreach (var p in GIProbes) {
			if (p.light != null) {
				p.light.gameObject.SetActive(on);
			}
		}

		//Character reaction to the flashlight: toggle lockon + change camera settings
		if (movementScript != null) {
			movementScript.behaviourOptions.lockOn = on;
		}
		if (cameraScript != null) {
			// cameraAltered makes each offset apply once per transition. Repeated TurnOn(true)
			// calls never stack. With maxDistanceAdd -0.2, on subtracts 0.2 and off adds it back.
			if (on != cameraAltered) {
				cameraScript.maxDistance += cameraOptions.maxDistanceAdd * (on? 1 : -1);
				cameraScript.offsetOptions.heightOffset += cameraOptions.heightOffsetAdd * (on? 1 : -1);
				cameraScript.offsetOptions.horizontalOffset += cameraOptions.horizontalOffsetAdd * (on? 1 : -1);

				// Multipliers are saved on switching on, forced to 1, and restored on switching
				// off.
				if (on) {
					storedCamPitchTop = cameraScript.pitchAdjustmentOptions.topMaxDistMultiplier;
					storedCamPitchBottom = cameraScript.pitchAdjustmentOptions.bottomMaxDistMultiplier;
					cameraScript.pitchAdjustmentOptions.topMaxDistMultiplier = 1;
					cameraScript.pitchAdjustmentOptions.bottomMaxDistMultiplier = 1;
				} else {
					cameraScript.pitchAdjustmentOptions.topMaxDistMultiplier = storedCamPitchTop;
					cameraScript.pitchAdjustmentOptions.bottomMaxDistMultiplier = storedCamPitchBottom;
				}
			}

			cameraAltered = on;
		}
	}

	private void UpdateArm(float deltaTime) {
		//Sprint alteration
		float sprintAmount = 0;
		if (movementScript != null) {
			sprintAmount = movementScript.outputInfo.sprintAmount;
		}

		//IK Update
		if (armOptions.flashlightIK != null) {
			var solver = armOptions.flashlightIK.solver;
			var dirToTarget = (solver.target.position - transform.position).normalized;
			var dot = Vector3.Dot(dirToTarget, transform.forward);
			// Weight is full while the target is within about 100 degrees of forward (dot ≥ -1/6)
			// and zero beyond 120 degrees (dot ≤ -0.5). Full sprint scales it by
			// sprintIKMultiplier.
			dot = Mathf.Clamp01((dot + 0.5f) * 3) * Mathf.Lerp(1, armOptions.sprintIKMultiplier, sprintAmount);

			if (!activated) {
				dot = 0;
			}
			ikWeight = Mathf.SmoothDamp(ikWeight, dot, ref ikWeightVelocity, armOptions.ikSmoothTime, float.MaxValue, deltaTime);

			solver.IKPositionWeight = ikWeight;
		}
		
		//Animator Update
		if (armOptions.animator != null && armOptions.animator.isInitialized && armOptions.animator.layerCount > armOptions.armLayer) {
			// The enclosing check avoids setting a layer index the animator does not have.
			var target = (activated? 1 : 0) * Mathf.Lerp(1, armOptions.sprintAnimatorMultiplier, sprintAmount);
			animatorWeight = Mathf.SmoothDamp(animatorWeight, target, ref animatorWeightVelocity, armOptions.animatorSmoothTime, float.MaxValue, deltaTime);

			armOptions.animator.SetLayerWeight(armOptions.armLayer, animatorWeight);
		}
	}

	//Flashlight Checks
	//Checks if flashlight shines on target
	public bool ShiningOnObject(Vector3 target) {

		// Every check here fails closed: off, disabled or inactive means not lit.
		if(!activated || !this.enabled || !gameObject.activeInHierarchy){
			return false;
		}

		Vector3 lightToTarget = target - lightSource.transform.position;
		float targetDist = lightToTarget.magnitude;

		//Check for light distance
		if(targetDist > lightSource.range){
			return false;
		}

		//Check for light angle
		float distThreshold = 6;	  //Targets under this distance ignore spot angle. :) kind of.
		if(targetDist < distThreshold){
			// Under 6 m the required cosine scales down with distance. At 3 m it is half the beam
			// cosine, and near 0 m any forward direction passes.
			if(Vector3.Dot(lightToTarget.normalized, lightSource.transform.forward) < flashlightBeamCos * (targetDist / distThreshold) ){
				return false;
			}
		}else{
			//if too far from the center of the beam cone
			if(Vector3.Dot(lightToTarget.normalized, lightSource.transform.forward) < flashlightBeamCos){
				return false;
			}
		}

		//Check if there's something between target and player.
		Debug.DrawLine(target, target - lightToTarget, Color.blue, 1);
		// Cast from the target back toward the light over the full distance.
		if(Physics.Raycast(target, -lightToTarget, lightToTarget.magnitude, shineOnCheckSettings.lightSeeBlockLayers)){
			return false;
		}

		return true;
	}

	//Event to break the flashlight
	public void BreakFlashlight(){
		playerHasControl = false;
		// The off sound plays only if the light was on. playerHasControl blocks toggling but not
		// the Activated setter.
		TurnOn(false, Activated);
	}

	//Event to repair the flashlight
	public void RepairFlashlight(){
		playerHasControl = true;
	}

	private void FakeGI() {
		// Clamped every frame so inspector edits take effect and NumberOfProbes stays at least 1.
		ClampGISettings();

		//Add or remove gi probes as needed
		if (NumberOfProbes() != GIProbes.Count) {
			ManageGIProbes();
		}

		//Check current fakeGI status and return if the result is negative
		var gi = fakeGISettings.useFakeGI && Activated;
		foreach (var p in GIProbes) {
			p.light.gameObject.SetActive(gi);
		}
		if (!gi) return;

		//Check raycasts in a spreading sphere
		var hit = new RaycastHit();
		var pos = lightSource.transform.position;
		var direction = lightSource.transform.forward;
		var rayMaxDist = lightSource.range;
		var startDeviation = fakeGISettings.checkAngle * 0.5f;

		var spreadDir = lightSource.transform.right;

		var aimDir = direction;

		//Base Light Intensity
		var baseLightIntens = lightSource.intensity * fakeGISettings.intensityMultiplier;

		var probeIndex = 0;
		// Ring 0 is one centre ray (the break at the end of the inner loop). Every later ring has
		// circleIterations rays, matching NumberOfProbes. Values 3 and 8 give 17 probes.
		for (var d = 0; d < fakeGISettings.spreadIterations; d++) {
			for (var i = 0; i < fakeGISettings.circleIterations; i++) {
				if (probeIndex >= GIProbes.Count) break;

				var spreadProgress = 0f;
				
				//First cast retains old angle. Every other cast becomes decreasingly off angle from the main line
				//If angle reduction is made non-exponential, it will generate an evenly distributed space over the check angle cone.
				aimDir = direction;
				if (d != 0) {
					// Offset is ((d+1)/spreadIterations)² of half the check angle. With 3 rings
					// and checkAngle 30: about 6.7 degrees, then 15 degrees.
					spreadProgress = ((float)d + 1) / (float)fakeGISettings.spreadIterations;
					spreadProgress *= spreadProgress;

					aimDir = Quaternion.AngleAxis(startDeviation * spreadProgress, spreadDir) * aimDir;
					//Secondary rotation around the main direction
					aimDir = Quaternion.AngleAxis(i * (360f/(float)fakeGISettings.circleIterations), direction) * aimDir;
				}

				// A miss gives max+1, which clamps distanceFactor to 0, so that probe emits
				// nothing.
				var rayHitDist = rayMaxDist + 1;
				if (Physics.Raycast(pos, aimDir, out hit, rayMaxDist, fakeGISettings.hitMask)) {
					rayHitDist = hit.distance;
				}

				// While time is nearly stopped, probes keep their last smoothed distance.
				if (Time.timeScale > 0.01f)
					//Smooth distance.
					GIProbes[probeIndex].smoothDistance = Mathf.SmoothDamp(GIProbes[probeIndex].smoothDistance, rayHitDist + fakeGISettings.probeExtraDistance, ref GIProbes[probeIndex].smoothVelocity, 0.01f, float.MaxValue, Time.deltaTime);

				GIProbes[probeIndex].light.transform.position = pos + aimDir.normalized * GIProbes[probeIndex].smoothDistance;
				GIProbes[probeIndex].light.range = lightSource.range * 0.5f;
				GIProbes[probeIndex].light.color = lightSource.color;
				var distanceFactor = Mathf.Clamp01(1 - rayHitDist / rayMaxDist);

				// The centre ray gets 0.75; the outermost ring gets 1.25.
				var spreadFactor = 1 + (spreadProgress - 0.5f) * 0.5f;

				// Dividing by probe count keeps the summed intensity near the base intensity at
				// any probe count.
				var targetIntens = baseLightIntens / GIProbes.Count * distanceFactor * spreadFactor;

				// Bounce mode uses the zero-alpha cookie with intensity 1, and the computed value
				// goes to bounceIntensity.
				GIProbes[probeIndex].light.cookie = fakeGISettings.useBounceIntensity? probeCookie : null;
				GIProbes[probeIndex].light.intensity = fakeGISettings.useBounceIntensity? 1 : targetIntens;
				GIProbes[probeIndex].light.bounceIntensity = fakeGISettings.useBounceIntensity? targetIntens : 0;
				
				probeIndex++;
				if (d == 0) break;
			}
		}
	}

	private void InitializeProbeCookie() {
		// 8x8 per face, every pixel white with zero alpha.
		probeCookie = new Cubemap (8, TextureFormat.ARGB32, false);
		probeCookie.name = "GeneratedCubeCookie";
		probeCookie.wrapMode = TextureWrapMode.Clamp;

		Color[] clearBuffer = new Color[8 * 8];
		for (var j = 0; j < 8 * 8; j++)
		{
			clearBuffer[j] = new Color(1,1,1,0);
		}
		probeCookie.SetPixels(clearBuffer, CubemapFace.PositiveX);
		probeCookie.SetPixels(clearBuffer, CubemapFace.PositiveZ);
		probeCookie.SetPixels(clearBuffer, CubemapFace.NegativeZ);
		probeCookie.SetPixels(clearBuffer, CubemapFace.NegativeX);
		probeCookie.SetPixels(clearBuffer, CubemapFace.NegativeY);
		probeCookie.SetPixels(clearBuffer, CubemapFace.PositiveY);
		probeCookie.Apply();
	}

	/// <summary>
	/// New probes have no parent. Removal destroys the tail objects and trims the list in the same
	/// call.
	/// </summary>
	private void ManageGIProbes() {
		//Manage probe objects by slowly adding or subtracting light from the stack
		if (NumberOfProbes() >= GIProbes.Count) {
			var newNumber = NumberOfProbes() - GIProbes.Count;
			for (var i = 0; i < newNumber; i++) {
				var probeObj = new GameObject();
				var probeLight = probeObj.AddComponent<Light>();
				probeObj.name = "_FakeGIProbe";
				probeLight.type = LightType.Point;
				probeLight.shadows = LightShadows.None;

				var newProbe = new GIProbe();
				newProbe.light = probeLight;

				GIProbes.Add(newProbe);
			}
		} else {
			var stopIndexOffset = GIProbes.Count - NumberOfProbes();
			for (var i = 0; i < stopIndexOffset; i++) {
				// Entries from index NumberOfProbes() onward are the surplus.
				Destroy(GIProbes[NumberOfProbes() + i].light.gameObject);
			}
			GIProbes.RemoveRange(NumberOfProbes(), stopIndexOffset);
		}
	}

	private int NumberOfProbes() {
		ClampGISettings();
		// With both settings clamped to at least 1 this is at least 1, e.g. 3 and 8 give 2*8+1 =
		// 17.
		var number = (fakeGISettings.spreadIterations - 1) * fakeGISettings.circleIterations + 1;
		return number;
	}

	private void ClampGISettings() {
		fakeGISettings.checkAngle = Mathf.Clamp(fakeGISettings.checkAngle, 1, 360);
		fakeGISettings.spreadIterations = Mathf.Clamp(fakeGISettings.spreadIterations, 1, 100);
		fakeGISettings.circleIterations = Mathf.Clamp(fakeGISettings.circleIterations, 1, 100);
	}
}
