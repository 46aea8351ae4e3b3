// The creatures of issue 7 that this file covers: the NPC base (Character, AIFlag, AIHearingSystem), the troll and the wolf.
// The player is as round as the creatures (0.4 m): the troll's reach depends on it.
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

public class CreatureNpcTests : World {
	// A plain NPC: the Character base on a body, with its look-at IK (head bone and target).
	static Character BuildNpc(Vector3 at) {
		return Build("Npc", at, g => {
			g.layer = LayersAndTags.Enemy_Layer;
			Body(g);
			var ik = g.AddComponent<LookAtIK>();
			// The head and look target sit at the same 1.8 m height, with the target 2 m ahead, so
			// the IK starts out looking straight forward.
			ik.solver.head.transform = Child(g, "Head", new Vector3(0, 1.8f, 0)).transform;
			ik.solver.target = Child(g, "LookTarget", new Vector3(0, 1.8f, 2f)).transform;
			g.AddComponent<Character>();
		}).GetComponent<Character>();
	}

	[Fact]
	public void MoveToWalksThePathToItsEndGoToTransformFollowsAndTheHeadLooksThenLetsGo() {
		Ground();
		// The player stands about 70 m away so that it stays out of the NPC's walk.
		BuildPlayer(new Vector3(50, 0, 50), radius: 0.4f);
		Character npc = BuildNpc(Vector3.zero);
		// One frame lets the components start before MoveTo is called.
		FrameLoop.Step();
		var ends = new List<Character.MoveCompleteStatus>();
		npc.MoveTo(new Vector3(0, 0, 10), 1, 0, (s, n, total, t, target) => ends.Add(s));
		FrameLoop.Run(1f);
		Assert.True(npc.IsWalking.IsTrue);
		Assert.True(npc.animator.GetFloat("Forward") > 0.5f);
		// RunUntil returns false if the callback has not fired within 10 s, so a walk that never
		// ends fails here rather than hanging.
		Assert.True(FrameLoop.RunUntil(() => ends.Count > 0, 10f));
		Assert.Equal(new[] { Character.MoveCompleteStatus.Finished }, ends);
		// Arrival counts anywhere from 1 m short of the target to 0.5 m past it.
		Assert.InRange(npc.transform.position.z, 9f, 10.5f);
		FrameLoop.Step();
		Assert.False(npc.IsWalking.IsTrue);

		LookAtIK ik = npc.GetComponent<LookAtIK>();
		Assert.Equal(0f, ik.solver.IKPositionWeight);
		Vector3 point = npc.transform.position + new Vector3(3, 1.8f, 5);
		npc.SetLookAtTarget(point);
		// Before a target is set the weight is 0; two seconds after SetLookAtTarget it is fully on
		// and the solver target is within 0.1 m of the point, and 1.5 s later it has dropped back
		// to 0.
		FrameLoop.Run(2f);
		Assert.Equal(1f, ik.solver.IKPositionWeight);
		Assert.InRange(Vector3.Distance(ik.solver.target.position, point), 0f, 0.1f);
		FrameLoop.Run(1.5f);
		Assert.Equal(0f, ik.solver.IKPositionWeight);

		GameObject mover = Empty("Mover", npc.transform.position + new Vector3(0, 0, 8));
		npc.GoToTransform(mover.transform);
		// The mover slides 0.2 m every 0.1 s for 20 steps, which is 4 m sideways at 2 m/s, so
		// GoToTransform has to keep re-aiming; the extra 3 s lets the NPC close to within 1 m.
		for (int i = 0; i < 20; i++) {
			mover.transform.position += new Vector3(0.2f, 0, 0);
			FrameLoop.Run(0.1f);
		}
		FrameLoop.Run(3f);
		Assert.InRange(Vector3.Distance(npc.transform.position, mover.transform.position), 0f, 1f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AWalkWithoutProgressTimesOutAnEndOffTheGraphFindsNoPathAndANewWalkInterruptsTheLast() {
		Ground();
		BuildPlayer(new Vector3(50, 0, 50), radius: 0.4f);
		// The wall spans z 3.5 to 4.5 and 20 m across, so the straight walk to z=10 stalls in
		// front of it, which is why the NPC ends between z=2 and z=3.5.
		Box("Wall", new Vector3(0, 1.5f, 4), new Vector3(20, 3, 1));
		Character npc = BuildNpc(Vector3.zero);
		FrameLoop.Step();
		var ends = new List<Character.MoveCompleteStatus>();
		Character.TraversePathEndDelegate note = (s, n, total, t, target) => ends.Add(s);
		npc.MoveTo(new Vector3(0, 0, 10), 1, 0, note);
		// No callback arrives in the first 4 s, and the Timeout arrives within the next 5 s.
		FrameLoop.Run(4f);
		Assert.Empty(ends);
		Assert.True(FrameLoop.RunUntil(() => ends.Count > 0, 5f));
		Assert.Equal(Character.MoveCompleteStatus.Timeout, ends[0]);
		Assert.InRange(npc.transform.position.z, 2f, 3.5f);

		// The bounds cover x and z from -10 to 10, so a goal at z=-30 lies off the graph and the
		// walk fails within two frames without the NPC starting to walk.
		AstarPath.active.walkableArea = new Bounds(Vector3.zero, new Vector3(20, 10, 20));
		npc.MoveTo(new Vector3(0, 0, -30), 1, 0, note);
		FrameLoop.Step(2);
		Assert.Equal(Character.MoveCompleteStatus.FailedToFindPath, ends[1]);
		Assert.False(npc.IsWalking.IsTrue);
		npc.MoveTo(new Vector3(0, 0, -5), 1, 0, note);
		// No frame runs between the two calls, so the Interrupted report for the first walk
		// arrives synchronously, inside the second MoveTo.
		npc.MoveTo(new Vector3(0, 0, -6), 1, 0, note);
		Assert.Equal(Character.MoveCompleteStatus.Interrupted, ends[2]);
		Assert.True(FrameLoop.RunUntil(() => ends.Count > 3, 10f));
		Assert.Equal(Character.MoveCompleteStatus.Finished, ends[3]);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ThePlayerIsChargableInSightAndHuntableOnTheGraphUnlessBusyOrSafeAndSoundsFade() {
		Ground();
		Player player = BuildPlayer(new Vector3(0, 0, 10), radius: 0.4f);
		Character npc = BuildNpc(Vector3.zero);
		// With the player 10 m ahead on open ground, half a second is enough for both flags to
		// turn on.
		FrameLoop.Run(0.5f);
		Assert.True(npc.playerChargable.IsTrue);
		Assert.True(npc.playerIsHuntable.IsTrue);

		// The wall between them blocks sight, so playerChargable turns off, while playerIsHuntable
		// stays on.
		GameObject wall = Box("Wall", new Vector3(0, 1.5f, 5), new Vector3(6, 3, 1));
		FrameLoop.Step();
		Assert.False(npc.playerChargable.IsTrue);
		Assert.True(npc.playerIsHuntable.IsTrue);
		// This box spans x and z from -5 to 5; with it and the wall both in place huntable turns
		// off, and removing the wall alone turns it back on.
		AstarPath.active.walkableArea = new Bounds(Vector3.zero, new Vector3(10, 10, 10));
		FrameLoop.Step();
		Assert.False(npc.playerIsHuntable.IsTrue);
		UnityEngine.Object.Destroy(wall);
		FrameLoop.Step(2);
		Assert.True(npc.playerIsHuntable.IsTrue);
		// At 35 m the player is neither chargable nor huntable; clearing walkableArea then
		// restores huntable at that same distance.
		player.transform.position = new Vector3(0, 0.1f, 35);
		FrameLoop.Step(2);
		Assert.False(npc.playerChargable.IsTrue);
		Assert.False(npc.playerIsHuntable.IsTrue);

		AstarPath.active.walkableArea = null;
		FrameLoop.Step();
		Assert.True(npc.playerIsHuntable.IsTrue);
		GameManager.Instance.PlayerOccupied = true;
		FrameLoop.Step();
		Assert.False(npc.playerIsHuntable.IsTrue);
		// Occupied is cleared before the safe zone is set, so each of the two causes is seen
		// turning huntable off by itself.
		GameManager.Instance.PlayerOccupied = false;
		GlobalVariables.Instance.SetValue("PlayerInSafeZone", 1);
		FrameLoop.Step();
		Assert.False(npc.playerIsHuntable.IsTrue);

		AIHearingSystem.RegisterSound(new AISound(player.gameObject, 10f, 1f));
		// The sound is heard at 8 m, and at 11 m it is missed with 1f but heard with 2f, so a
		// larger second argument widens what is heard; 1.1 s later, just past the 1f given to
		// AISound, nothing is heard even at the source.
		Assert.Single(AIHearingSystem.GetHeardSounds(player.transform.position + new Vector3(0, 0, 8), 1f));
		Assert.Empty(AIHearingSystem.GetHeardSounds(player.transform.position + new Vector3(0, 0, 11), 1f));
		Assert.Single(AIHearingSystem.GetHeardSounds(player.transform.position + new Vector3(0, 0, 11), 2f));
		FrameLoop.Run(1.1f);
		Assert.Empty(AIHearingSystem.GetHeardSounds(player.transform.position, 1f));
		Assert.Equal("", Errors());
	}
}

public class CreatureTrollTests : World {
	// The troll as its prefab holds it: a big body on the Enemy layer, the head bone (its eyes look along up - right).
	static CH_TrollAI BuildTroll(Vector3 at, Action<CH_TrollAI> setup = null) {
		return Build("Troll", at, g => {
			g.layer = LayersAndTags.Enemy_Layer;
			Body(g);
			var c = g.GetComponent<CapsuleCollider>();
			// The capsule runs from the ground up to 4 m.
			c.height = 4f; c.radius = 0.8f; c.center = new Vector3(0, 2f, 0);
			Transform head = Child(g, "Head", new Vector3(0, 3.6f, 0.3f)).transform;
			head.localRotation = Quaternion.LookRotation(Vector3.down, new Vector3(1, 0, 1));
			var troll = g.AddComponent<CH_TrollAI>();
			troll.headTransform = head;
			setup?.Invoke(troll);
		}).GetComponent<CH_TrollAI>();
	}
	/// <summary>
	/// Before the FSM exists this returns an empty string, so RunUntilState can poll from the very
	/// first frame without a null check.
	/// </summary>
	static string State(CH_TrollAI troll) { return troll.myFSM != null ? troll.myFSM.currentState.stateName : ""; }
	static bool RunUntilState(CH_TrollAI troll, string state, float seconds) { return FrameLoop.RunUntil(() => State(troll) == state, seconds); }

	[Fact]
	public void AloneItWandersThenStandsThenSitsDownGroaning() {
		// Seeding Random makes the wander path repeatable, so the timings below hold from run to
		// run.
		UnityEngine.Random.InitState(5);
		Ground();
		MainCamera();
		Sounds(new[] { "TrollGroan" });
		BuildPlayer(new Vector3(90, 0, 0), radius: 0.4f);
		CH_TrollAI troll = BuildTroll(Vector3.zero);
		FrameLoop.Step();
		Assert.Equal("state_LoiterWander", State(troll));
		Assert.True(RunUntilState(troll, "state_LoiterStand", 25f));
		FrameLoop.Run(2f);
		Vector3 stood = troll.transform.position;
		// More than 3 m from the start shows it actually wandered before standing, and sitting
		// then happens on the spot, within 0.1 m.
		Assert.True(stood.magnitude > 3f);
		Assert.True(RunUntilState(troll, "state_LoiterSit", 25f));
		Assert.InRange(Vector3.Distance(troll.transform.position, stood), 0f, 0.1f);
		FrameLoop.Run(2f);
		Assert.True(troll.IsSitting);
		Assert.True(troll.animator.GetFloat("Crouch") > 0.9f);
		Assert.True(UnfabricManager.IsEventActive("TrollGroan", troll.gameObject));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void SeenItInvestigatesThenChasesAndKillsThePlayerInReach() {
		Ground();
		MainCamera();
		Sounds(new[] { "TrollAnger", "DeathFromTroll", "DeathMusic" });
		// The player stands 25 m ahead in the open, so sight alone starts the investigation within
		// 3 s.
		Player player = BuildPlayer(new Vector3(0, 0, 25), radius: 0.4f);
		CH_TrollAI troll = BuildTroll(Vector3.zero);
		Assert.True(RunUntilState(troll, "state_Investigate", 3f));
		Assert.True(RunUntilState(troll, "state_Chase", 10f));
		Assert.True(troll.transform.position.z > 5f);
		Assert.True(UnfabricManager.IsEventActive("TrollAnger", troll.gameObject));
		// The TrollChasing global goes to 1 within 3.5 s of the chase starting.
		Assert.True(FrameLoop.RunUntil(() => GlobalVariables.Instance.GetValue("TrollChasing") == 1, 3.5f));
		Assert.True(RunUntilState(troll, "state_Attack", 10f));
		// A single frame after Attack begins, the player is already dead and occupied, the death
		// sounds are playing and KILL_BY_TROLL is stored.
		FrameLoop.Step();
		Assert.True(player.IsDead);
		Assert.True(GameManager.Instance.PlayerOccupied);
		Assert.True(UnfabricManager.IsEventActive("DeathFromTroll", troll.gameObject));
		Assert.True(UnfabricManager.IsEventActive("DeathMusic", troll.gameObject));
		Assert.Contains("KILL_BY_TROLL", Steamworks.SteamUserStats.StoredAchievements);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void HeardOrLitItInvestigatesAndLosingThePlayerItSearchesThenMakesPeace() {
		Ground();
		MainCamera();
		Sounds();
		Player player = BuildPlayer(new Vector3(0, 0, -20), radius: 0.4f);
		UnityEngine.Random.InitState(1);
		// The player starts 20 m behind, and a 2 m wanderRange keeps the troll near the origin,
		// which the check at the end relies on.
		CH_TrollAI troll = BuildTroll(Vector3.zero, t => t.wanderRange = 2f);
		FrameLoop.Run(3f);
		Assert.Equal("state_LoiterWander", State(troll));
		// Only this sound starts the investigation, since the wander state still held after 3 s
		// with the player in place.
		AIHearingSystem.RegisterSound(new AISound(player.gameObject, 25f, 0.3f));
		Assert.True(RunUntilState(troll, "state_Investigate", 0.5f));
		Assert.True(RunUntilState(troll, "state_Chase", 10f));
		Assert.True(FrameLoop.RunUntil(() => GlobalVariables.Instance.GetValue("TrollChasing") == 1, 3.5f));

		// Moving the player 150 m away loses it; the search starts within 6 s and resets
		// TrollChasing to 0, and the troll goes back to wandering near its origin.
		player.transform.position = new Vector3(0, 0.1f, -150);
		Assert.True(RunUntilState(troll, "state_SearchForPlayer", 6f));
		Assert.Equal(0, GlobalVariables.Instance.GetValue("TrollChasing"));
		Assert.True(RunUntilState(troll, "state_LoiterWander", 25f));
		Assert.True(FrameLoop.RunUntil(() => troll.transform.position.magnitude < 3f, 6f));

		FrameLoop.Run(2f);
		// The player is put 25 m straight behind the troll, and one second later the troll is
		// still wandering.
		Vector3 behind = troll.transform.position - troll.transform.forward * 25f;
		player.transform.position = behind + Vector3.up * 0.1f;
		FrameLoop.Run(1f);
		Assert.Equal("state_LoiterWander", State(troll));
		Transform light = player.Flashlight.lightSource.transform;
		// The flashlight is aimed at the troll's head and then switched on with a mouse tap, which
		// starts the investigation within half a second.
		light.rotation = Quaternion.LookRotation(troll.headTransform.position - light.position);
		Tap(KeyCode.Mouse0);
		Assert.True(player.Flashlight.Activated);
		Assert.True(RunUntilState(troll, "state_Investigate", 0.5f));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TravelToSendsItToItsGoalWhereItSitsDown() {
		Ground();
		MainCamera();
		Sounds();
		BuildPlayer(new Vector3(90, 0, 0), radius: 0.4f);
		GameObject goal = Empty("Goal", new Vector3(0, 0, -20));
		CH_TrollAI troll = BuildTroll(Vector3.zero, t => t.travelGoal = goal);
		FrameLoop.Run(3f);
		// DontRequireReceiver keeps SendMessage from raising an error if nothing handles TravelTo,
		// so a rename would show up as the state check below failing.
		troll.SendMessage("TravelTo", SendMessageOptions.DontRequireReceiver);
		Assert.True(RunUntilState(troll, "state_TravelToGoal", 1f));
		Assert.True(RunUntilState(troll, "state_LoiterSit", 15f));
		Assert.InRange(Vector3.Distance(troll.transform.position, goal.transform.position), 0f, 1f);
		Assert.True(troll.IsSitting);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TouchEnvironmentPutsTheLeftHandOnAWallBesideTheShoulderAndLetsGoWhenItIsBehind() {
		// The wall spans x from -1.55 to -0.45 and z from -5 to 5; its right face is 0.15 m left
		// of the shoulder at x=-0.3, and the hand is expected to end about 0.1 m off that face.
		Box("Wall", new Vector3(-1f, 1.5f, 0), new Vector3(1.1f, 3, 10));
		FullBodyBipedIK ik = null;
		GameObject troll = Build("TrollRig", g => {
			ik = g.AddComponent<FullBodyBipedIK>();
			ik.solver.leftArmChain.nodes[0].transform = Child(g, "LeftShoulder", new Vector3(-0.3f, 1.5f, 0)).transform;
			g.AddComponent<TouchEnvironment>().bodyIK = ik;
		});
		FrameLoop.Run(2f);
		IKEffector hand = ik.solver.leftHandEffector;
		Assert.InRange(hand.position.x, -0.36f, -0.34f);
		Assert.True(hand.position.y < 1.5f && hand.position.z > 0f);
		Assert.InRange(hand.positionWeight, 0.95f, 1f);
		Assert.InRange(ik.solver.leftArmChain.bendConstraint.weight, 0.95f, 1f);
		// At z=6 the rig stands past the wall's far end, so within 2 s the hand weight falls below
		// 0.05.
		troll.transform.position = new Vector3(0, 0, 6f);
		FrameLoop.Run(2f);
		Assert.InRange(hand.positionWeight, 0f, 0.05f);
		Assert.Equal("", Errors());
	}
}

public class CreatureWolfTests : World {
	// The wolf as its prefab holds it: body on the Enemy layer, look-at IK on its head, its renderer and fire particles.
	static Wolf BuildWolf(Vector3 at, Vector3 waitAt, params Vector3[] hideAt) {
		return Build("Wolf", at, g => {
			g.layer = LayersAndTags.Enemy_Layer;
			Body(g);
			var ik = g.AddComponent<LookAtIK>();
			ik.solver.head.transform = Child(g, "Head", new Vector3(0, 0.8f, 0.6f)).transform;
			// The look target is a root object of its own rather than a child of the wolf.
			ik.solver.target = new GameObject("LookTarget").transform;
			var r = g.AddComponent<SkinnedMeshRenderer>();
			r.sharedMaterial = Mat();
			var fire = new GameObject("Fire").AddComponent<ParticleSystem>();
			fire.transform.SetParent(g.transform, false);
			var w = g.AddComponent<Wolf>();
			w.wolfRenderer = r; w.lookIK = ik; w.particles = new List<ParticleSystem> { fire };
			w.waitingSpots = new List<Transform> { Empty("WaitingSpot", waitAt).transform };
			w.hidingSpots = new List<Transform>();
			foreach (Vector3 h in hideAt) w.hidingSpots.Add(Empty("HidingSpot", h).transform);
		}).GetComponent<Wolf>();
	}
	/// <summary>
	/// The wolf's state comes from its FSMMachine component; unlike the troll helper, this assumes
	/// a current state exists.
	/// </summary>
	static string State(Wolf wolf) { return wolf.GetComponent<FSMMachine>().currentState.stateName; }
	static bool RunUntilState(Wolf wolf, string state, float seconds) { return FrameLoop.RunUntil(() => State(wolf) == state, seconds); }
	/// <summary>
	/// The angle is measured on the ground plane from +x towards +z, in degrees; from (0,0,0) to
	/// (0,0,1) it gives 90.
	/// </summary>
	static float Bearing(Vector3 from, Vector3 to) { return Mathf.Atan2(to.z - from.z, to.x - from.x) * Mathf.Rad2Deg; }

	[Fact]
	public void ItWaitsAtItsSpotThenStalksAndCirclesTheHuntablePlayerAndKillsInReach() {
		Ground();
		MainCamera();
		Sounds(new[] { "DeathFromWolf", "DeathMusic" });
		Player player = BuildPlayer(Vector3.zero, radius: 0.4f);
		// The safe zone keeps the player unhuntable, so the wolf goes to its waiting spot and
		// faces the player, a dot above 0.95 meaning within about 18 degrees.
		GlobalVariables.Instance.SetValue("PlayerInSafeZone", 1);
		Vector3 spot = new Vector3(15, 0, 10);
		Wolf wolf = BuildWolf(new Vector3(20, 0, 0), spot);
		FrameLoop.Run(6f);
		Assert.Equal("Wait", State(wolf));
		Assert.InRange(Vector3.Distance(wolf.transform.position, spot), 0f, 2f);
		Assert.True(Vector3.Dot(wolf.transform.forward, (player.transform.position - wolf.transform.position).normalized) > 0.95f);

		GlobalVariables.Instance.SetValue("PlayerInSafeZone", 0);
		Assert.True(RunUntilState(wolf, "Stalk", 2f));
		FrameLoop.Run(2f);
		float bearing = Bearing(player.transform.position, wolf.transform.position);
		FrameLoop.Run(3f);
		// A bearing change of more than 15 degrees over 3 s, at 7 to 13 m from the player, shows
		// the wolf circling instead of closing in.
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(bearing, Bearing(player.transform.position, wolf.transform.position))) > 15f);
		Assert.InRange(Vector3.Distance(player.transform.position, wolf.transform.position), 7f, 13f);
		Assert.Equal("Stalk", State(wolf));

		Vector3 away = player.transform.position - wolf.transform.position;
		away.y = 0;
		// The player is turned to look along the line from the wolf to itself, so its back is to
		// the wolf, and the attack follows within a second.
		player.transform.rotation = Quaternion.LookRotation(away);
		Assert.True(RunUntilState(wolf, "Attack", 1f));
		Assert.True(FrameLoop.RunUntil(() => player.IsDead, 6f));
		Assert.True(UnfabricManager.IsEventActive("DeathFromWolf"));
		Assert.True(UnfabricManager.IsEventActive("DeathMusic"));
		Assert.Contains("KILL_BY_WOLF", Steamworks.SteamUserStats.StoredAchievements);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheWavedTorchSetsItOnFireItFleesToTheFarthestHidingSpotAndStalksAgainWhenTheFireIsOut() {
		Ground();
		MainCamera();
		Sounds(new[] { "WolfBurnIce", "WolfPain" });
		Player player = BuildPlayer(Vector3.zero, g => g.GetComponent<Torch>().startWithTorch = true, radius: 0.4f);
		Vector3 far = new Vector3(30, 0, 30);
		// Seen from the wolf at (0,0,8), the hiding spots lie about 5.8 m, 21.5 m and 37.2 m away,
		// so far is the farthest one.
		Wolf wolf = BuildWolf(new Vector3(0, 0, 8), new Vector3(0, 0, 8), new Vector3(5, 0, 5), new Vector3(-20, 0, 0), far);
		FrameLoop.Step();
		// E waves the torch; the burn shows as Flee with OnFire set, both sounds, emitting
		// particles and an emission red above 0.5.
		Tap(KeyCode.E);
		Assert.True(player.Animator.GetBool("TorchWave"));
		Assert.True(RunUntilState(wolf, "Flee", 3f));
		Assert.True(wolf.OnFire.IsTrue);
		Assert.True(UnfabricManager.IsEventActive("WolfPain", wolf.gameObject));
		Assert.True(UnfabricManager.IsEventActive("WolfBurnIce", wolf.gameObject));
		Assert.True(wolf.particles[0].isEmitting);
		Assert.True(wolf.wolfRenderer.sharedMaterial.GetColor("_EmissionColor").r > 0.5f);
		float before = Vector3.Distance(wolf.transform.position, far);
		FrameLoop.Run(3f);
		// Closing more than 8 m on the far spot in 3 s shows it heads for that spot, and within 12
		// s the fire is out and it is stalking again.
		Assert.True(Vector3.Distance(wolf.transform.position, far) < before - 8f);
		Assert.True(RunUntilState(wolf, "Stalk", 12f));
		Assert.False(wolf.OnFire.IsTrue);
		Assert.False(UnfabricManager.IsEventActive("WolfBurnIce", wolf.gameObject));
		Assert.False(wolf.particles[0].isEmitting);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheFlashlightBurnsItOnlyWhileThePlayerIsHuntable() {
		Ground();
		MainCamera();
		Sounds(new[] { "WolfBurnIce" });
		Player player = BuildPlayer(Vector3.zero, radius: 0.4f);
		GlobalVariables.Instance.SetValue("PlayerInSafeZone", 1);
		Wolf wolf = BuildWolf(new Vector3(0, 0, 10), new Vector3(0, 0, 10), new Vector3(0, 0, 40));
		Wolf other = BuildWolf(new Vector3(-30, 0, -30), new Vector3(-30, 0, -30));
		// Both wolves start with one material object, so the other wolf staying unlit after the
		// burn means the burning wolf's glow must not be written to that shared object.
		other.wolfRenderer.sharedMaterial = wolf.wolfRenderer.sharedMaterial; // the same material, as prefab instances hold it
		FrameLoop.Step();
		Transform light = player.Flashlight.lightSource.transform;
		light.rotation = Quaternion.LookRotation(wolf.transform.position + Vector3.up - light.position);
		Tap(KeyCode.Mouse0);
		FrameLoop.Run(3f);
		// While the player is in the safe zone, three seconds of flashlight on the wolf leave it
		// waiting, unlit and not on fire; clearing the zone makes it flee within 3 s.
		Assert.Equal("Wait", State(wolf));
		Assert.False(wolf.OnFire.IsTrue);
		Assert.Equal(0f, wolf.wolfRenderer.sharedMaterial.GetColor("_EmissionColor").r);
		GlobalVariables.Instance.SetValue("PlayerInSafeZone", 0);
		Assert.True(RunUntilState(wolf, "Flee", 3f));
		Assert.True(UnfabricManager.IsEventActive("WolfBurnIce", wolf.gameObject));
		Assert.True(wolf.wolfRenderer.sharedMaterial.GetColor("_EmissionColor").r > 0.5f);
		Assert.Equal(0f, other.wolfRenderer.sharedMaterial.GetColor("_EmissionColor").r);
		Assert.Equal("", Errors());
	}
}
