// The player: gamepad input, walking, movement-limit zones, camera, flashlight and torch, breathing and fear.
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

/// <summary>
/// The camera is yawed 90 degrees, so camera-relative forward is +x. The test checks three things:
/// keys drive movement and the flashlight, ReadPlayerInput(false) cuts both off, and
/// SetMovementInput still moves the player after that.
/// </summary>
public class PlayerGamepadTests : World {
	[Fact]
	public void KeysReachMovementAndFlashlightUntilInputIsTakenAwayThenScriptsMoveThePlayer() {
		Ground();
		MainCamera(Vector3.zero, g => g.transform.rotation = Quaternion.Euler(0, 90, 0));
		Sounds();
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0));
		// Half a second lets the player settle on the ground before any key is held.
		FrameLoop.Run(0.5f);

		Hold(KeyCode.W); // forward is where the camera looks: +x
		Hold(KeyCode.LeftShift);
		FrameLoop.Run(3f);
		// After 3 seconds with sprint held, more than 4 units along +x shows that movement follows
		// the camera's yaw rather than the player's own starting axes.
		Assert.True(player.transform.position.x > 4f);
		Assert.True(player.Movement.outputInfo.sprintAmount > 0.4f);
		Hold(KeyCode.LeftShift, false);
		Hold(KeyCode.LeftControl);
		FrameLoop.Run(1f);
		Assert.True(player.Movement.outputInfo.crouchAmount > 0.9f);
		Hold(KeyCode.LeftControl, false);
		Tap(KeyCode.Mouse0);
		Assert.True(player.Flashlight.Activated);
		// Lighting the flashlight is expected to switch the movement options into lockOn.
		Assert.True(player.Movement.behaviourOptions.lockOn);

		// With input reading off, the still-held W must not move the player and a click must not
		// toggle the light. So the position freezes and the flashlight stays on.
		player.gamepad.ReadPlayerInput(false);
		FrameLoop.Run(1f);
		Vector3 stopped = player.transform.position;
		Tap(KeyCode.Mouse0);
		FrameLoop.Run(1f);
		Assert.Equal(stopped, player.transform.position);
		Assert.True(player.Flashlight.Activated);

		// Scripted movement works without key input: 1.5 seconds along the player's forward must
		// cover more than 3 units.
		player.gamepad.SetMovementInput(player.transform.forward);
		FrameLoop.Run(1.5f);
		Assert.True(Vector3.Distance(stopped, player.transform.position) > 3f);
		Assert.Equal("", Errors());
	}
}

public class PlayerWalkingTests : World {
	/// <summary>
	/// Counts the OnAnimatorMove calls that arrive on the player's root object. More than 200 by
	/// the end of the test shows they keep arriving frame after frame rather than once.
	/// </summary>
	class AnimatorMoves : MonoBehaviour { public int count; void OnAnimatorMove() { count++; } }

	/// <summary>
	/// The first second lets the speed settle after a key change and the second second is measured.
	/// So a result of 4 means 4 units per second along z.
	/// </summary>
	float Speed(Player player) {
		FrameLoop.Run(1f);
		float z = player.transform.position.z;
		FrameLoop.Run(1f);
		return player.transform.position.z - z;
	}

	[Fact]
	public void TheForwardKeyWalksSprintRunsFasterAndSneakCrouchesSlower() {
		Ground();
		SimpleColliderDetails details = null;
		AnimatorMoves moves = null;
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0), g => { details = g.AddComponent<SimpleColliderDetails>(); moves = g.AddComponent<AnimatorMoves>(); });
		FrameLoop.Step();
		// Before any movement, the collider's bottom sits at the spawn height of 0.07 to two
		// decimals, so the player stands on the ground and does not sink into it.
		Assert.Equal(0.07f, details.GetBottom().y, 2);
		Hold(KeyCode.W);
		// The expected bands: walking is about 4 units a second with Forward at 1, sprinting 9 to
		// 10 with Forward at 1.5, and sneaking 1.8 to 2.2, about half of walking.
		Assert.InRange(Speed(player), 3.8f, 4.2f);
		Assert.Equal(1f, player.Animator.GetFloat("Forward"), 2);
		Assert.Equal(0.07f, player.transform.position.y, 2);
		Assert.True(Vector3.Distance(player.Movement.BottomPos, details.GetBottom()) < 0.01f); // renewed each physics step

		Hold(KeyCode.LeftShift);
		Assert.InRange(Speed(player), 9f, 10f);
		Assert.Equal(1.5f, player.Animator.GetFloat("Forward"), 2);
		Hold(KeyCode.LeftShift, false);
		Hold(KeyCode.LeftControl);
		Assert.InRange(Speed(player), 1.8f, 2.2f);
		Assert.Equal(1f, player.Movement.outputInfo.crouchAmount, 2);
		Assert.Equal(1f, player.Animator.GetFloat("Crouch"), 2);
		// Crouching is also expected to shrink the capsule below 1.3 units.
		Assert.True(player.Movement.capsule.height < 1.3f);
		Assert.True(moves.count > 200); // the model's animator passes OnAnimatorMove on to the player
		Assert.Equal("", Errors());
	}

	[Fact]
	public void WalkingOffALedgeFallsAndLandsAndAFallFromHighKills() {
		Box("Cliff", new Vector3(0, 14.5f, 0), new Vector3(10, 1, 10)); // top at 15 up to z = 5
		Box("Ledge", new Vector3(0, 12.5f, 8), new Vector3(10, 1, 6)); // top at 13 from z = 5 to 11
		Ground();
		Player player = BuildPlayer(new Vector3(0, 15.07f, 0));
		Hold(KeyCode.W);
		// Walking along +z leaves the cliff edge at z = 5 and drops 2 units onto the ledge. That
		// is severity 1, which the player survives, and 0.3 seconds later they stand on the ledge
		// top at 13.
		Assert.True(FrameLoop.RunUntil(() => player.Movement.outputInfo.falling, 3f));
		Assert.True(FrameLoop.RunUntil(() => !player.Movement.outputInfo.falling, 2f));
		Assert.Equal(1, player.Animator.GetInteger("FallSeverity"));
		FrameLoop.Run(0.3f);
		Assert.InRange(player.transform.position.y, 13f, 13.1f);
		Assert.False(player.IsDead);

		// W is still held, so the player walks off the ledge's far end at z = 11 and takes the
		// much longer fall to the ground. That is severity 3, which kills.
		Assert.True(FrameLoop.RunUntil(() => player.Movement.outputInfo.falling, 3f));
		Assert.True(FrameLoop.RunUntil(() => !player.Movement.outputInfo.falling, 3f));
		Assert.True(player.IsDead);
		Assert.Equal(3, player.Animator.GetInteger("FallSeverity"));
		// Death also shows in the global variable and in GameManager's occupied flag.
		Assert.Equal(1, GlobalVariables.Instance.GetValue("PlayerIsDead"));
		Assert.True(GameManager.Instance.PlayerOccupied);
		FrameLoop.Run(1f);
		Vector3 lying = player.transform.position;
		FrameLoop.Run(1f);
		Assert.True(Vector3.Distance(lying, player.transform.position) < 0.05f); // W no longer moves the dead
		Assert.Equal("", Errors());
	}
}

public class PlayerLimitMovementTests : World {
	[Fact]
	public void InsideTheZoneTheListedPlayerCanNeitherSprintNorSneakAndWadesInWater() {
		Ground();
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0));
		Build("Stream", new Vector3(0, 0.5f, 20), g => {
			g.layer = LayersAndTags.Water_Layer;
			BoxCollider box = g.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(20, 2, 10);
			g.AddComponent<LimitMovement>().targets.Add(player.gameObject);
		});
		Hold(KeyCode.W);
		Hold(KeyCode.LeftShift);
		FrameLoop.Run(1f);
		// Sprint is confirmed before the zone is reached, so the later zero comes from the zone.
		Assert.True(player.Movement.outputInfo.sprintAmount > 0.4f);
		// The animator's Water bool marks the moment the player enters the zone.
		Assert.True(FrameLoop.RunUntil(() => player.Animator.GetBool("Water"), 3f));
		FrameLoop.Run(0.5f);
		Assert.Equal(0f, player.Movement.outputInfo.sprintAmount);
		Hold(KeyCode.LeftControl);
		FrameLoop.Run(0.5f);
		Assert.Equal(0f, player.Movement.outputInfo.crouchAmount);
		Hold(KeyCode.LeftControl, false);

		// On leaving, Water clears and z has passed the far edge at 25. Sprint, still held, comes
		// back.
		Assert.True(FrameLoop.RunUntil(() => !player.Animator.GetBool("Water"), 4f));
		Assert.True(player.transform.position.z > 25f);
		FrameLoop.Run(1f);
		Assert.True(player.Movement.outputInfo.sprintAmount > 0.4f);
		Assert.Equal("", Errors());
	}
}

public class PlayerCameraTests : World {
	/// <summary>
	/// Offset of the camera from the private orbitPoint field. Yaw is its heading from atan2(x, z):
	/// 0 along +z, 90 along +x. Pitch is its elevation, positive when the camera is above the orbit
	/// point.
	/// </summary>
	static Vector3 FromOrbit(CameraControl cam) { return cam.transform.position - (Vector3)Get(cam, "orbitPoint"); }
	static float Yaw(CameraControl cam) { Vector3 d = FromOrbit(cam); return Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg; }
	static float Pitch(CameraControl cam) { return Mathf.Asin(FromOrbit(cam).normalized.y) * Mathf.Rad2Deg; }

	[Fact]
	public void TheMouseOrbitsTheCameraWithTheSettingsSensitivityAndInversionWithinThePitchLimits() {
		Ground();
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0));
		CameraControl cam = BuildCamera(player, new Vector3(0, 2, -2));
		FrameLoop.Run(2f);
		// The same mouse input is used before and after the settings change, and the baseline turn
		// is 40 to 55 degrees in one second.
		Input.SetMouseMovement(10, 0);
		float yaw = Yaw(cam);
		FrameLoop.Run(1f);
		float turned = Mathf.DeltaAngle(yaw, Yaw(cam));
		GameSettings.Instance.CameraSensitivity = 2f;
		GameSettings.Instance.InvertCameraX = true;
		GameSettings.Instance.ApplyAllSettingsInScene(); // as SceneHandler.Awake does
		yaw = Yaw(cam);
		FrameLoop.Run(1f);
		float turnedBack = Mathf.DeltaAngle(yaw, Yaw(cam));
		Assert.InRange(Mathf.Abs(turned), 40f, 55f);
		// Doubling the sensitivity and inverting X should give about minus twice the first turn.
		// For example, 45 degrees becomes -90, a ratio of -2.
		Assert.InRange(turnedBack / turned, -2.1f, -1.8f);

		// Holding the mouse at y -10 for 3 seconds drives the pitch up to lookDownLimit, ending
		// within 5 degrees below it. The right stick on axis 4 then drives it to the opposite
		// limit, -lookUpLimit.
		Input.SetMouseMovement(0, -10);
		FrameLoop.Run(3f);
		Assert.InRange(Pitch(cam), cam.lookDownLimit - 5f, cam.lookDownLimit + 0.5f);
		Input.SetMouseMovement(0, 0);
		Input.SetJoystickAxis(4, 1f); // the right stick
		FrameLoop.Run(3f);
		Assert.InRange(Pitch(cam), -cam.lookUpLimit - 0.5f, -cam.lookUpLimit + 5f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AWallBetweenCameraAndPlayerBringsTheCameraInFrontOfIt() {
		Ground();
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0));
		CameraControl cam = BuildCamera(player, new Vector3(0, 2, -2));
		FrameLoop.Run(2f);
		Assert.True(cam.transform.position.z < -0.9f);
		Box("Wall", new Vector3(0, 2, -0.7f), new Vector3(10, 4, 0.1f));
		FrameLoop.Run(1f);
		Assert.InRange(cam.transform.position.z, -0.6f, 0f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AnImpactShakeNearTheCameraMovesItAndDiesOutAfterItsDuration() {
		Ground();
		CameraControl cam = BuildCamera(BuildPlayer(new Vector3(0, 0.07f, 0)), new Vector3(0, 2, -2));
		// The shake is read as the local offset and rotation of Camera.main's transform, which
		// should rest at zero under its parent.
		Transform nested = Camera.main.transform;
		FrameLoop.Run(1f);
		CameraShake.AddImpactShake(5f, 20f, cam.transform.position + Vector3.forward * 40f); // out of range
		float most = 0f;
		for (int i = 0; i < 25; i++) { FrameLoop.Step(); most = Mathf.Max(most, nested.localPosition.magnitude); }
		// An impact 40 units away keeps the peak offset under 0.001 over 25 steps. The running
		// maximum carries into the next loop, which does not matter since it stays this small.
		Assert.True(most < 0.001f);

		CameraShake.AddImpactShake(5f, 20f, cam.transform.position + Vector3.right);
		for (int i = 0; i < 25; i++) { FrameLoop.Step(); most = Mathf.Max(most, nested.localPosition.magnitude); }
		// An impact one unit away must move the camera more than 0.05. 1.5 seconds later both
		// offset and rotation must be back near zero.
		Assert.True(most > 0.05f);
		FrameLoop.Run(1.5f);
		Assert.True(nested.localPosition.magnitude < 0.002f);
		Assert.True(Quaternion.Angle(Quaternion.identity, nested.localRotation) < 0.05f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheCharacterLooksWhereTheCameraLooksAndFollowersFrustumQuadsAndBillboardsTrackTheirTargets() {
		Ground();
		Transform lookTarget = null;
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0), g => {
			LookAtIK ik = ModelAnimator(g).gameObject.AddComponent<LookAtIK>();
			ik.solver.head.transform = Child(ik.gameObject, "Head", new Vector3(0, 1.6f, 0)).transform;
			ik.solver.target = lookTarget = Child(g, "LookTarget", new Vector3(0, 1.6f, 2)).transform;
		});
		CameraControl cam = BuildCamera(player, new Vector3(0, 2, -2));
		// FollowObject copies the player's position plus 3 up, and the test asserts the two are
		// exactly equal after walking.
		GameObject follower = Build("Follower", g => { FollowObject f = g.AddComponent<FollowObject>(); f.ob = player.gameObject; f.position = true; f.positionOffset = Vector3.up * 3f; });
		GameObject sky = Build("SkyQuad", g => { g.transform.SetParent(Camera.main.transform, false); g.AddComponent<FitInFrustum>(); });
		GameObject sign = Build("Sign", new Vector3(5, 1, 5), g => g.AddComponent<Billboard>().LockY = true);
		// The wall at z = 20 gives the line of sight something to hit, so FlashlightTarget lands
		// on it.
		Box("Wall", new Vector3(0, 2, 20), new Vector3(20, 4, 0.2f));
		Hold(KeyCode.W);
		FrameLoop.Run(2f);
		Assert.True(player.transform.position.z > 3f);
		Assert.Equal(player.transform.position + Vector3.up * 3f, follower.transform.position);
		Hold(KeyCode.W, false);
		FrameLoop.Run(2f);

		Transform view = cam.transform;
		Vector3 seen = player.transform.Find("FlashlightTarget").position;
		// Crossing the unit view direction with the offset gives the distance from the view ray.
		// Under 0.05 means the target lies on that ray.
		Assert.True(Vector3.Cross(view.forward, seen - view.position).magnitude < 0.05f); // on the line of sight
		Assert.True(Physics.CheckSphere(seen, 0.3f)); // where it meets the wall
		Assert.True(Vector3.Distance(seen, lookTarget.position) < 0.3f); // and the character looks there
		// The quad's local corner (0.5, 0.5) is mapped to viewport space. A value of 1 to 1.01 on
		// both axes means the corner sits at, or just past, the top right of the view.
		Vector3 corner = Camera.main.WorldToViewportPoint(sky.transform.TransformPoint(new Vector3(0.5f, 0.5f, 0f)));
		Assert.InRange(corner.x, 1f, 1.01f); // the quad just covers the view
		Assert.InRange(corner.y, 1f, 1.01f);
		Vector3 toCamera = Camera.main.transform.position - sign.transform.position;
		toCamera.y = 0f;
		// With LockY, the sign is compared on the horizontal plane only, which is why toCamera's
		// height is zeroed.
		Assert.True(Vector3.Angle(sign.transform.forward, toCamera) < 0.5f);
		Assert.Equal("", Errors());
	}
}

public class PlayerFlashlightTests : World {
	[Fact]
	public void TheButtonTogglesTheLightButNotWhilePausedOrOccupiedAndItShinesOnlyOnWhatItReaches() {
		Ground();
		MainCamera();
		Sounds(new[] { "FlashlightOn", "FlashlightOff" });
		// A range of 10 puts the probe points below on both sides of the range.
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0), g => g.GetComponent<Flashlight>().lightSource.range = 10f);
		Flashlight flashlight = player.Flashlight;
		GameObject tip = flashlight.lightSource.gameObject;
		FrameLoop.Run(0.2f);
		Assert.False(tip.activeSelf);
		Tap(KeyCode.Mouse0);
		Assert.True(flashlight.Activated);
		Assert.True(tip.activeSelf);
		// The on and off sound events are checked on the light's own object.
		Assert.True(UnfabricManager.IsEventActive("FlashlightOn", tip));
		Tap(KeyCode.Mouse0);
		Assert.False(flashlight.Activated);
		Assert.True(UnfabricManager.IsEventActive("FlashlightOff", tip));

		// Pausing or occupying the player blocks the toggle. The light stays off through both and
		// turns on once both flags are cleared.
		GameManager.Instance.GamePaused = true;
		Tap(KeyCode.Mouse0);
		Assert.False(flashlight.Activated);
		GameManager.Instance.GamePaused = false;
		GameManager.Instance.PlayerOccupied = true;
		Tap(KeyCode.Mouse0);
		Assert.False(flashlight.Activated);
		GameManager.Instance.PlayerOccupied = false;
		Tap(KeyCode.Mouse0);
		Assert.True(flashlight.Activated);

		// The probes assume the beam points along +z. 8 ahead is lit; 4 to the side at 8 ahead is
		// about 27 degrees off the axis and unlit; 12 ahead is past the range; and a wall at 5
		// blocks the 8-ahead point.
		Vector3 from = tip.transform.position;
		Assert.True(flashlight.ShiningOnObject(from + new Vector3(0, 0, 8)));
		Assert.False(flashlight.ShiningOnObject(from + new Vector3(4, 0, 8))); // outside the beam
		Assert.False(flashlight.ShiningOnObject(from + new Vector3(0, 0, 12))); // out of range
		Box("Wall", from + new Vector3(0, 0, 5), new Vector3(4, 4, 0.2f));
		Assert.False(flashlight.ShiningOnObject(from + new Vector3(0, 0, 8)));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void WavingTheTorchStrengthensItsFireAndItBurnsWhatIsCloseInFront() {
		Ground();
		Torch torch = null;
		GameObject flame = null;
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0), g => {
			torch = g.GetComponent<Torch>();
			torch.startWithTorch = true;
			torch.torchObject = flame = Child(g, "TorchFlame", new Vector3(0.3f, 1.2f, 0.3f));
		});
		// Two objects, both named Wolf, stand 5 units ahead and 5 behind.
		GameObject wolf = Empty("Wolf", new Vector3(0, 0, 5)), behind = Empty("Wolf", new Vector3(0, 0, -5));
		FrameLoop.Run(0.2f);
		Assert.Equal(1f, torch.FireStrength);
		// Burn is 1 minus the distance over 9 times the strength. At rest that is 1 - 5/9 ≈ 0.444
		// and nothing behind. With the wave strength of 1.75 it becomes 1 - 5/15.75 ≈ 0.683.
		Assert.Equal(1f - 5f / 9f, torch.BurnAmount(wolf), 3);
		Assert.Equal(0f, torch.BurnAmount(behind), 3);

		Tap(KeyCode.E);
		Assert.True(torch.animator.GetBool("TorchWave"));
		Assert.Equal(1.75f, torch.FireStrength);
		Assert.Equal(1f - 5f / (9f * 1.75f), torch.BurnAmount(wolf), 3);
		torch.animator.SetBool("TorchWave", false); // as the end of the wave animation does
		FrameLoop.Run(0.4f);
		// Once the wave flag clears, 0.4 seconds brings the strength to 1.3 to 1.4, as 1.75 - 0.4
		// = 1.35. 0.5 seconds more brings it to exactly 1, not below.
		Assert.InRange(torch.FireStrength, 1.3f, 1.4f);
		FrameLoop.Run(0.5f);
		Assert.Equal(1f, torch.FireStrength);

		Hold(KeyCode.LeftControl);
		FrameLoop.Run(0.5f);
		Tap(KeyCode.E);
		Assert.False(torch.animator.GetBool("TorchWave")); // no waving while sneaking
		// Disabling the component is expected to zero the burn, hide the flame and zero animator
		// layer 3.
		torch.enabled = false;
		Assert.Equal(0f, torch.BurnAmount(wolf));
		Assert.False(flame.activeSelf);
		Assert.Equal(0f, torch.animator.GetLayerWeight(3));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void LimitBackwardsIKFadesTheWeightAsTheTargetGoesBehind() {
		Ground();
		LimitBackwardsIK limit = null;
		AimIK aim = null;
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0), g => {
			aim = ModelAnimator(g).gameObject.AddComponent<AimIK>();
			limit = g.AddComponent<LimitBackwardsIK>();
			limit.solvers.Add(aim);
			limit.lookAtTarget = Child(g, "AimTarget", Vector3.zero);
			limit.lookAtTarget.transform.SetParent(null);
		});
		Transform target = limit.lookAtTarget.transform;
		// Places the target 5 units from the player at the given yaw from world forward, waits 0.3
		// seconds and reads the solver weight. It expects full weight at 30 degrees, a quarter at
		// 120 and none at -170.
		float Weight(float angle) {
			target.position = player.transform.position + Quaternion.Euler(0, angle, 0) * Vector3.forward * 5f;
			FrameLoop.Run(0.3f);
			return aim.solver.IKPositionWeight;
		}
		Assert.Equal(1f, Weight(30f), 2);
		Assert.Equal(0.25f, Weight(120f), 2);
		Assert.Equal(0f, Weight(-170f), 2);
		Assert.Equal("", Errors());
	}
}

public class PlayerBreathingTests : World {
	[Fact]
	public void WalkingBreathTurnsToRunningBreathAfterSprintingAndStopsWhileOccupiedOrSpeaking() {
		Ground();
		MainCamera();
		Sounds(new[] { "WalkingBreath", "RunningBreath" });
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0), g => g.AddComponent<Breathing>());
		bool Breath(string name) { return UnfabricManager.IsEventActive(name, player.gameObject); }
		Hold(KeyCode.W);
		FrameLoop.Run(1f);
		Assert.True(Breath("WalkingBreath"));

		Hold(KeyCode.LeftShift);
		// After 1.5 seconds of sprint the walking breath still plays. The running breath must
		// start within the next 2 seconds and replace it.
		FrameLoop.Run(1.5f);
		Assert.True(Breath("WalkingBreath"));
		Assert.True(FrameLoop.RunUntil(() => Breath("RunningBreath"), 2f));
		Assert.False(Breath("WalkingBreath"));
		FrameLoop.Run(2f);
		Hold(KeyCode.LeftShift, false);
		Hold(KeyCode.W, false);
		// After stopping, the running breath lasts at least a second, then gives way to walking
		// within 3.
		FrameLoop.Run(1f);
		Assert.True(Breath("RunningBreath"));
		Assert.True(FrameLoop.RunUntil(() => Breath("WalkingBreath"), 3f));
		Assert.False(Breath("RunningBreath"));

		// Being occupied silences the breath on the next step, and clearing the flag restores it
		// on the next step. A dialogue line on the player silences it until the line ends.
		GameManager.Instance.PlayerOccupied = true;
		FrameLoop.Step();
		Assert.False(Breath("WalkingBreath"));
		GameManager.Instance.PlayerOccupied = false;
		FrameLoop.Step();
		Assert.True(Breath("WalkingBreath"));
		DialogueSystem.PlayDialogue("Karen_Line", false, false, player.gameObject);
		FrameLoop.Step();
		Assert.False(Breath("WalkingBreath"));
		Assert.True(FrameLoop.RunUntil(() => Breath("WalkingBreath"), 2f)); // the line has ended
		Assert.Equal("", Errors());
	}
}

public class PlayerFearTests : World {
	[Fact]
	public void InducedFearRisesHoldsAndThenDecays() {
		Ground();
		CH_FearManager_Player manager = null;
		Player player = BuildPlayer(new Vector3(0, 0.07f, 0), g => manager = g.AddComponent<CH_FearManager_Player>());
		// Both fear managers get identical calls, so each sample compares their factors to three
		// decimals.
		player.fearManager.InduceFear(0.3f, 1f);
		manager.InduceFear(0.3f, 1f); // held for 0.3 * 30 seconds, then it fades
		// Samples are taken by Time.time, each within ±0.02. Fear rises to 0.2 at 2 seconds,
		// reaches 0.3 by 5 and is still 0.3 at 8.5. It is halved at 12 and gone by 16.
		float[] at = { 2f, 5f, 8.5f, 12f, 16f }, expected = { 0.2f, 0.3f, 0.3f, 0.15f, 0f };
		for (int i = 0; i < at.Length; i++) {
			FrameLoop.RunUntil(() => Time.time >= at[i], 20f);
			Assert.InRange(player.fearManager.FearFactor, expected[i] - 0.02f, expected[i] + 0.02f);
			Assert.Equal(player.fearManager.FearFactor, manager.FearFactor, 3);
			if (i == 1) { player.fearManager.InduceFear(0.2f, 1f); manager.InduceFear(0.2f, 1f); } // less than now: no change
		}
		Assert.Equal("", Errors());
	}
}
