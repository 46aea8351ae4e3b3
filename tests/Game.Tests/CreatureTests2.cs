// The creatures of issue 7 that this file covers: the boar with the generic states, the huldra, the draug (and its
// controller and patrol), the nokken, the goblin, the fairy, the treant and Health. The player faces +z from the origin.
using System.Collections.Generic;
using RootMotion.FinalIK;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Base for the creature tests below: it builds the shared scene and offers helpers for reading
/// creature state. Scene must run before MovePlayer, Flat on the player, or anything else that uses
/// the player field.
/// </summary>
public abstract class Creatures2World : World {
	/// <summary>
	/// Set by Scene and left null until Scene runs; MovePlayer and the distance checks in every
	/// derived test read it.
	/// </summary>
	protected Player player;

	// The ground, the camera, the sound events the creatures play (short clips: some replay once one ends) and the player,
	// as round as the creatures.
	protected void Scene(params string[] sounds) {
		Ground();
		MainCamera(new Vector3(0, 2, -2));
		Sounds(sounds, 3f);
		player = BuildPlayer(Vector3.zero, radius: 0.4f);
	}

	/// <summary>
	/// Builds an object at the given point and sets the enemy layer and the body first. It then
	/// adds T and hands it to setup inside the build callback, so creature fields are filled in
	/// right after AddComponent. The component is then fetched back from the built object.
	/// </summary>
	protected static T Creature<T>(string name, Vector3 at, System.Action<T> setup) where T : Component {
		return Build(name, at, g => {
			g.layer = LayersAndTags.Enemy_Layer;
			Body(g);
			setup(g.AddComponent<T>());
		}).GetComponent<T>();
	}

	// A head look-at as the creatures' rigs hold it (target and head bone set).
	protected static LookAtIK Head(GameObject g) {
		var ik = g.AddComponent<LookAtIK>();
		// The look-at target is an empty at the creature's own position, named after the creature,
		// so two creatures get distinct targets.
		ik.solver.target = Empty(g.name + "LookAt", g.transform.position).transform;
		ik.solver.head.transform = Child(g, "Head", Vector3.up * 1.5f).transform;
		return ik;
	}

	/// <summary>
	/// Teleports the player and steps one frame, so the creatures have seen the new position before
	/// the next assertion runs.
	/// </summary>
	protected void MovePlayer(Vector3 to) { player.transform.position = to; FrameLoop.Step(); }
	/// <summary>
	/// Reads the current state name from the creature's FSMMachine; every state assertion compares
	/// against these names.
	/// </summary>
	protected static string State(Component c) { return c.GetComponent<FSMMachine>().StateName_DEBUG; }
	/// <summary>
	/// Animator triggers are checked through GetBool, so a trigger that was set and not yet
	/// consumed reads true.
	/// </summary>
	protected static bool Trigger(Component c, string name) { return c.GetComponent<Animator>().GetBool(name); }
	/// <summary>
	/// Both y values are zeroed on the by-value copies, so only x and z count; (3,5,4) against
	/// (0,0,0) gives 5.
	/// </summary>
	protected static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0; return Vector3.Distance(a, b); }
	/// <summary>
	/// Copies the stored achievement names into a list and checks for one name.
	/// </summary>
	protected static bool Stored(string achievement) { return new List<string>(SteamUserStats.StoredAchievements).Contains(achievement); }
}

public class Creatures2Boar : Creatures2World {
	Boar boar;

	/// <summary>
	/// The boar starts at the origin and its home point is given per test. Its two guard points are
	/// 6 units away, one on -z and one on +x.
	/// </summary>
	void Setup(Vector3 home) {
		Scene("BoarScream", "BoarScreech", "BoarGrunt", "DeathFromBoar", "DeathMusic");
		boar = Creature<Boar>("Boar", Vector3.zero, b => {
			b.LookAtIk = Head(b.gameObject);
			b.lookAtTarget = Empty("BoarLook", Vector3.zero).transform;
			b.homePoints.Add(Empty("Home", home).transform);
			b.guardPoints.Add(Empty("GuardN", new Vector3(0, 0, -6)).transform);
			b.guardPoints.Add(Empty("GuardE", new Vector3(6, 0, 0)).transform);
		});
	}

	[Fact]
	public void ItEmergesGuardsThePointNearestThePlayerWithStompsThenAttacksAndKills() {
		Setup(new Vector3(-8, 0, 0));
		// At z=30 the player is far from both guard points, so after three seconds the boar must
		// still be idle and must not have emerged.
		MovePlayer(new Vector3(0, 0, 30));
		FrameLoop.Run(3f);
		Assert.Equal("Idle", State(boar));
		Assert.False(Trigger(boar, "Emerge"));

		// At (6,0,11) the player is 11 from GuardE (6,0,0) and about 18 from GuardN (0,0,-6). So
		// the boar should emerge and guard GuardE, which the 1.5 check below confirms.
		MovePlayer(new Vector3(6, 0, 11));
		Assert.True(FrameLoop.RunUntil(() => State(boar) == "BoarDefending", 3f));
		Assert.True(Trigger(boar, "Emerge"));
		Assert.True(FrameLoop.RunUntil(() => Trigger(boar, "Stomp"), 15f));
		Assert.True(Flat(boar.transform.position, new Vector3(6, 0, 0)) < 1.5f);
		Assert.Equal("BoarDefending", State(boar));

		Assert.True(FrameLoop.RunUntil(() => State(boar) == "Attack", 20f));
		// Reads the stompCount field of the second state by reflection. The boar must have stomped
		// exactly three times before switching to Attack.
		Assert.Equal(3, (int)Get(boar.GetComponent<FSMMachine>().allStates[1], "stompCount"));
		Assert.True(FrameLoop.RunUntil(() => player.IsDead, 5f));
		Assert.True(UnfabricManager.IsEventActive("DeathFromBoar"));
		Assert.True(Stored("KILL_BY_BOAR"));
		// An empty Errors() means nothing was logged as an error during the whole run.
		Assert.Equal("", Errors());
	}

	[Fact]
	public void APlayerInItsHouseIsAttackedAtOnceButTheSafeZoneSendsItBackToDefending() {
		// Home sits at z=8 and the player stands 4 beyond it at z=12. This puts the player inside
		// the house, so Attack must come without any stomp.
		Setup(new Vector3(0, 0, 8));
		MovePlayer(new Vector3(0, 0, 12));
		Assert.True(FrameLoop.RunUntil(() => State(boar) == "Attack", 5f));
		Assert.False(Trigger(boar, "Stomp"));
		Assert.True(boar.playerInsideMyHouse.IsTrue);

		// Raising PlayerInSafeZone must pull the boar out of Attack within half a second. It must
		// keep it defending for five more seconds without killing the player.
		GlobalVariables.Instance.SetValue("PlayerInSafeZone", 1);
		Assert.True(FrameLoop.RunUntil(() => State(boar) == "BoarDefending", 0.5f));
		FrameLoop.Run(5f);
		Assert.Equal("BoarDefending", State(boar));
		Assert.False(player.IsDead);
	}
}

public class Creatures2Huldra : Creatures2World {
	Huldra huldra;

	void Setup() {
		Scene("HuldraScream", "HuldraRandomHiss", "HuldraPain", "DeathFromHuldra", "DeathMusic");
		// She starts 25 ahead of the player. Her hiding spots lie 45 ahead, 40 to the right and 40
		// to the left.
		huldra = Creature<Huldra>("Huldra", new Vector3(0, 0, 25), h =>
			h.hidingSpots = new[] { Empty("Hide1", new Vector3(0, 0, 45)).transform, Empty("Hide2", new Vector3(40, 0, 0)).transform, Empty("Hide3", new Vector3(-40, 0, 0)).transform });
	}

	[Fact]
	public void SheCirclesThePlayerAtHerPlayDistanceThenAttacksWhenPlayTimeRunsOutAndKills() {
		Setup();
		// The bounds span x from -50 to 50 and z from -24 to 24. The side spots at ±40 lie on the
		// graph, while her start at z=25 and the far spot at z=45 lie off it.
		AstarPath.active.walkableArea = new Bounds(Vector3.zero, new Vector3(100, 10, 48)); // she starts off the graph
		FrameLoop.Run(2f);
		Assert.Equal("Play", State(huldra));
		Assert.True(UnfabricManager.IsEventActive("HuldraScream", huldra.gameObject));
		FrameLoop.Run(2f);
		Assert.InRange(Flat(huldra.transform.position, player.transform.position), 12f, 18f);
		Vector3 first = huldra.transform.position;
		FrameLoop.Run(4f);
		Assert.Equal("Play", State(huldra));
		Assert.InRange(Flat(huldra.transform.position, player.transform.position), 10f, 20f);
		// The player is at the origin, so the angle between her two positions as vectors is her
		// sweep around the player. More than 30 degrees means she circled rather than only closing
		// in.
		Assert.True(Vector3.Angle(first, huldra.transform.position) > 30f);
		Assert.InRange(GlobalVariables.Instance.GetValue("HuldraDistance"), 10, 20);

		Assert.True(FrameLoop.RunUntil(() => State(huldra) == "Attack", 10f));
		// A 3-unit box halfway between her and the player, raised one unit, cuts her line of
		// sight. It is destroyed afterwards so her path to the player is clear.
		GameObject rock = Box("Rock", Vector3.Lerp(huldra.transform.position, player.transform.position, 0.5f) + Vector3.up, Vector3.one * 3);
		FrameLoop.Run(0.5f);
		Assert.True(huldra.IsWalking.IsTrue); // out of her sight she walks a path to the player
		Object.Destroy(rock);
		Assert.True(FrameLoop.RunUntil(() => player.IsDead, 10f));
		Assert.True(Flat(huldra.transform.position, player.transform.position) < huldra.killRange);
		Assert.True(UnfabricManager.IsEventActive("DeathFromHuldra"));
		Assert.True(Stored("KILL_BY_HULDRA"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void LightHurtsHerSoSheFleesFarHidesAndComesBackWhereTheCameraIsNotLooking() {
		Setup();
		// The camera faces (1,0,1), 45 degrees between +z and +x, when the flashlight is switched
		// on.
		Camera.main.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 1));
		Tap(KeyCode.Mouse0);
		Assert.True(player.Flashlight.Activated);
		Assert.True(FrameLoop.RunUntil(() => State(huldra) == "Flee", 20f));
		Assert.True(huldra.GetComponent<Animator>().GetBool("LightHurt"));
		Assert.True(UnfabricManager.IsEventActive("HuldraPain", huldra.gameObject));
		Tap(KeyCode.Mouse0);

		Vector3 fled = huldra.transform.position;
		// Only positions above -100 are kept, so fled ends as her last place before she is moved
		// far down into Hidden.
		Assert.True(FrameLoop.RunUntil(() => { if (huldra.transform.position.y > -100f) fled = huldra.transform.position; return State(huldra) == "Hidden"; }, 15f));
		// Her flight must end near Hide1 at (0,0,45).
		Assert.True(Flat(fled, new Vector3(0, 0, 45)) < 10f);
		Assert.True(huldra.transform.position.y < -1000f);
		Assert.True(FrameLoop.RunUntil(() => State(huldra) == "Play", 15f));
		// Facing (1,0,1), Hide1 and Hide2 are each 45 degrees from the view and Hide3 is 135
		// degrees from it. So the return at Hide3 is the only spot behind the camera.
		Assert.True(Flat(huldra.transform.position, new Vector3(-40, 0, 0)) < 1f);
		Assert.False(huldra.immuneToLight);
		Assert.Equal("", Errors());
	}
}

public class Creatures2Draug : Creatures2World {
	Draug draug;

	/// <summary>
	/// The draug gets a renderer with a material and a Mist child, kept at its world position, that
	/// carries a particle system.
	/// </summary>
	void Setup(Vector3 at) {
		Scene();
		draug = Creature<Draug>("Draug", at, d => {
			d.Renderer = d.gameObject.AddComponent<MeshRenderer>();
			d.Renderer.sharedMaterial = Mat();
			Empty("Mist", at).transform.SetParent(d.transform, true);
			d.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
		});
	}

	[Fact]
	public void ItIdlesAtItsSpawnFollowsToItsObserveRangeAndInReachBecomesTheKillFigures() {
		Setup(new Vector3(0, 0, 40));
		FrameLoop.Run(3f);
		Assert.Equal("DraugIdle", State(draug));

		// At z=15 the player is 25 from the draug at z=40, which must turn Follow on within two
		// seconds.
		MovePlayer(new Vector3(0, 0, 15));
		Assert.True(FrameLoop.RunUntil(() => State(draug) == "DraugFollow", 2f));
		FrameLoop.Run(15f);
		// After fifteen seconds of following, it must hold itself between ObserveRange-1.5 and
		// ObserveRange×1.1 from the player.
		Assert.InRange(Flat(draug.transform.position, player.transform.position), draug.ObserveRange - 1.5f, draug.ObserveRange * 1.1f);
		MovePlayer(Vector3.zero);
		FrameLoop.Run(3f);
		MovePlayer(draug.transform.position + Vector3.back * 6); // into its way: it stops short of the player
		FrameLoop.Run(2f);
		// Placed 6 units in its path, the player must end up 4 to 6 away, so the draug stops
		// rather than walking into the player.
		Assert.InRange(Flat(draug.transform.position, player.transform.position), 4f, 6f);

		// One unit in front, three frames are enough for DraugAttack. Both the player and the
		// draug must be deactivated and replaced by two spawned clones that are found by name.
		MovePlayer(draug.transform.position + Vector3.back);
		FrameLoop.Step(3);
		Assert.Equal("DraugAttack", State(draug));
		Assert.False(player.gameObject.activeSelf);
		Assert.False(draug.gameObject.activeSelf);
		GameObject karen = GameObject.Find("KarenClean(Clone)"), figure = GameObject.Find("DraugClean(Clone)");
		// One clone stands exactly where the player was, and both clones' animators get index 3.
		Assert.Equal(player.transform.position, karen.transform.position);
		Assert.Equal(3, karen.GetComponent<Animator>().GetInteger("index"));
		Assert.Equal(3, figure.GetComponent<Animator>().GetInteger("index"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheQKeySwapsTheDraugsLookAndAWatchedDraugComesAllTheWay() {
		Setup(new Vector3(0, 0, 20));
		Material sky = RenderSettings.skybox = new Material(Shader.Find("Skybox")), swap = new Material(Shader.Find("Swap")), draugSky = new Material(Shader.Find("Sky2"));
		GameObject swapCamera = Build("SwapCamera", g => g.AddComponent<Camera>());
		// The swap camera starts inactive, so only the main camera renders until Q is pressed.
		swapCamera.SetActive(false);
		// The material is named so the instanced copy on the draug reads as "DraugVision
		// (Instance)", the suffix Unity gives instantiated materials.
		swap.name = "DraugVision";
		Camera main = Camera.main;
		Build("DraugController", g => {
			var c = g.AddComponent<DraugController>();
			c.SwapMaterial = swap; c.SkyboxMaterial = draugSky; c.SwapCamera = swapCamera;
		});
		// Reading .material gives the renderer its own material instance. After the second swap
		// that same instance must be back as sharedMaterial.
		Material own = draug.Renderer.material;
		ParticleSystem mist = draug.ParticleSystems[0];
		FrameLoop.Run(15f);
		Assert.InRange(Flat(draug.transform.position, player.transform.position), draug.ObserveRange - 1.5f, draug.ObserveRange * 1.1f);

		Tap(KeyCode.Q);
		Assert.Equal("DraugVision (Instance)", draug.Renderer.sharedMaterial.name);
		Assert.Same(draugSky, RenderSettings.skybox);
		Assert.False(main.enabled);
		Assert.True(swapCamera.activeSelf);
		Assert.True(mist.isPlaying);
		FrameLoop.Run(1.5f);
		// Opacity must reach 1 within 1.5 seconds, compared to one decimal place.
		Assert.Equal(1f, draug.Renderer.material.GetFloat("Opacity"), 1);

		// The second Q undoes each swap and hides the mist. The draug then counts as watched and
		// must come all the way in to attack within ten seconds.
		Tap(KeyCode.Q);
		Assert.Same(own, draug.Renderer.sharedMaterial);
		Assert.Same(sky, RenderSettings.skybox);
		Assert.True(main.enabled);
		Assert.False(swapCamera.activeSelf);
		Assert.False(mist.gameObject.activeSelf);
		Assert.True(draug.BeingWatched);
		Assert.True(FrameLoop.RunUntil(() => State(draug) == "DraugAttack", 10f));
		Assert.False(player.gameObject.activeSelf);
		Assert.Equal("", Errors());
	}
}

public class Creatures2DraugPatrol : Creatures2World {
	[Fact]
	public void APlayerWhoComesWithinReachInFrontOfItIsKilled() {
		// SceneManager.LoadScene finishes on the next frame, hence the single step before the
		// scene is built on top of it.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Stage0");
		FrameLoop.Step();
		Scene("DraugMumble", "DeathFromDraug", "DeathMusic");
		Transform ghost = Empty("CameraGhost", Camera.main.transform.position).transform;
		Camera.main.transform.SetParent(ghost, true);
		CameraControl control = Build("CameraRig", g => { g.AddComponent<LookAtTarget>(); g.AddComponent<CameraControl>().actors.Add(player); }).GetComponent<CameraControl>();
		Build("Checkpoint0", g => { var c = g.AddComponent<Checkpoint>(); c.spawnLocation = g; });
		SceneHandler handler = BuildSceneHandler(player, control);
		GameObject actor = Build("KarenKillActor", g => g.AddComponent<Animator>());
		// The kill actor starts inactive; the kill must switch it on at the patrol's position.
		actor.SetActive(false);
		// The patrol stands at z=10 turned to face -z, toward the player at the origin.
		DraugPatrol patrol = Build("DraugPatrol", new Vector3(0, 0, 10), g => {
			Body(g);
			g.transform.rotation = Quaternion.LookRotation(Vector3.back);
			var d = g.AddComponent<DraugPatrol>();
			d.Panim = actor.GetComponent<Animator>(); d.cameraControl = control; d.Player = player; d.SceneHandler = handler;
			// The kill camera point sits one unit behind the patrol, at eye height, and moves with
			// it once parented.
			d.attachTarget = Empty("KillCamera", new Vector3(0, 1.6f, 11)).transform;
			d.attachTarget.SetParent(g.transform, true);
		}).GetComponent<DraugPatrol>();
		FrameLoop.Run(1f);
		Assert.True(UnfabricManager.IsEventActive("DraugMumble", patrol.gameObject));

		// At z=10.8 the player is 0.8 behind the patrol, and the player must still be alive a
		// second later.
		MovePlayer(new Vector3(0, 0, 10.8f));
		FrameLoop.Run(1f);
		Assert.True(player.gameObject.activeSelf);

		// At z=9.2 the player is the same 0.8 away but in front. The single frame in MovePlayer
		// must be enough to kill.
		MovePlayer(new Vector3(0, 0, 9.2f));
		Assert.False(player.gameObject.activeSelf);
		Assert.False(control.enabled);
		Assert.True(actor.activeSelf);
		Assert.Equal(patrol.transform.position, actor.transform.position);
		Assert.Same(patrol.attachTarget, ghost.parent);
		Assert.True(Trigger(actor.GetComponent<Animator>(), "Kill"));
		Assert.True(Trigger(patrol, "Kill"));
		Assert.Equal(0, patrol.GetComponent<Animator>().GetInteger("Index"));
		Assert.True(handler.CutSceneActive);
		Assert.Equal(1, SaveManager.ReadSaveFile().Deaths);
		Assert.True(UnfabricManager.IsEventActive("DeathFromDraug"));
		// The death count and death event are already in place, but the achievement is only
		// checked after two more seconds.
		FrameLoop.Run(2f);
		Assert.True(Stored("KILL_BY_DRAUG"));
		Assert.Equal("", Errors());
	}
}

public class Creatures2Nokken : Creatures2World {
	[Fact]
	public void ItRisesAsThePlayerNearsFollowsThePlayerInItsWaterAndAttacksInReach() {
		Scene();
		// The water trigger spans x from -10 to 10 and z from 10 to 30 around its centre at z=20.
		MultiTrigger water = Build("Water", new Vector3(0, 0, 20), g => { g.AddComponent<BoxCollider>().size = new Vector3(20, 4, 20); g.AddComponent<MultiTrigger>(); }).GetComponent<MultiTrigger>();
		Nokken nokken = Creature<Nokken>("Nokken", new Vector3(0, 0, 25), n => {
			Empty("Body", new Vector3(0, 0, 25)).transform.SetParent(n.transform, true);
			n.waterzone = water;
			// The search mask combines the player and default layers.
			n.SearchLayer = LayersAndTags.Player_Mask | LayersAndTags.Default_Mask;
		});
		Transform body = nokken.transform.GetChild(0);
		MovePlayer(new Vector3(0, 0, -20));
		FrameLoop.Run(1f);
		Assert.Equal(0f, body.localPosition.y, 3);

		// At z=5 the player is outside the water, which ends at z=10. The body must rise to
		// 0.8–0.9 while the nokken holds its x and z and does not attack.
		MovePlayer(new Vector3(0, 0, 5));
		FrameLoop.Run(3f);
		Assert.InRange(body.localPosition.y, 0.8f, 0.9f);
		Assert.False(water.Occupied);
		// The with expression copies the position with y set to 0, so only x and z are compared.
		Assert.Equal(new Vector3(0, 0, 25), nokken.transform.position with { y = 0 });
		Assert.False(Trigger(nokken, "Attack"));

		// At z=14 the player is in the water. This must mark the zone occupied, lift the body to
		// at least 1.2, and bring an attack within 4.6 units.
		MovePlayer(new Vector3(0, 0, 14));
		FrameLoop.Run(1f);
		Assert.True(water.Occupied);
		Assert.InRange(body.localPosition.y, 1.2f, nokken.AscendHeight);
		Assert.True(FrameLoop.RunUntil(() => Trigger(nokken, "Attack"), 10f));
		Assert.True(Flat(nokken.transform.position, player.transform.position) < 4.6f);
		Assert.Equal("", Errors());
	}
}

public class Creatures2Goblin : Creatures2World {
	// The goblin, noting the hole its hiding state sends it out through.
	class WatchedGoblin : Goblin, StateHiding.ICanHide {
		public GameObject exit;
		/// <summary>
		/// Records the hole, then returns the base coroutine unchanged so the goblin's behaviour is
		/// the same.
		/// </summary>
		public new System.Collections.IEnumerator GoOutOfHiding(GameObject hole) { exit = hole; return base.GoOutOfHiding(hole); }
	}

	[Fact]
	public void ItHidesTauntingThenJumpsOutWhenAHoleIsOutOfThePlayersSightAndLoiters() {
		Scene();
		// The wall is 10 wide and 2 high at z=35, between the player at the origin and Hole1 at
		// z=40.
		Box("Wall", new Vector3(0, 1, 35), new Vector3(10, 2, 1));
		GameObject behindWall = Build("Hole1", new Vector3(0, 0, 40), g => g.tag = LayersAndTags.GoblinHidingPlace_Tag);
		Build("Hole2", new Vector3(30, 0, 0), g => g.tag = LayersAndTags.GoblinHidingPlace_Tag);
		// The goblin starts on Hole2, which lies open to the player's view.
		WatchedGoblin goblin = Creature<WatchedGoblin>("Goblin", new Vector3(30, 0, 0), g => { });
		FrameLoop.Run(9f);
		Assert.Equal("Hiding", State(goblin));
		Assert.True(Trigger(goblin, Goblin.TauntTrigger));
		Assert.Equal(Color.blue, goblin.GetComponent<Light>().color);
		Assert.False(Trigger(goblin, Goblin.JumpTrigger));

		Assert.True(FrameLoop.RunUntil(() => Trigger(goblin, Goblin.JumpTrigger), 3f));
		Assert.Same(behindWall, goblin.exit); // the one out of the player's sight
		Assert.True(FrameLoop.RunUntil(() => State(goblin) == "Loiter", 3f));
		Assert.Equal(Color.green, goblin.GetComponent<Light>().color);
		FrameLoop.Run(2f);
		// After two seconds of loitering it must be more than 0.5 away from its starting hole.
		Assert.True(Flat(goblin.transform.position, new Vector3(30, 0, 0)) > 0.5f);
		Assert.Equal("", Errors());
	}
}

public class Creatures2FairyTreantHealth : Creatures2World {
	[Fact]
	public void TheFairyFliesToItsGuideAndAfterTwoSecondsInTheFlashlightFliesAway() {
		Scene();
		// The fairy starts 4 units left of its guide at the same height and depth.
		GameObject guide = Empty("Guide", new Vector3(0, 1.5f, 12));
		Fairy fairy = Build("Fairy", new Vector3(-4, 1.5f, 12), g => g.AddComponent<Fairy>().GuidingObjects = new List<GameObject> { guide }).GetComponent<Fairy>();
		FrameLoop.Run(3f);
		Assert.Equal(guide.transform.position, fairy.transform.position);

		Tap(KeyCode.Mouse0);
		// Lit for 1.5 seconds, less than its two, the fairy must stay on the guide.
		FrameLoop.Run(1.5f);
		Assert.Equal(guide.transform.position, fairy.transform.position);
		Tap(KeyCode.Mouse0);
		FrameLoop.Run(1f);
		Tap(KeyCode.Mouse0); // lit anew: its two seconds start again
		FrameLoop.Run(1.5f);
		// From the relight, 1.5 seconds keeps it in place, and the next 1.5 makes 3 lit seconds.
		// That passes its two and must send it past z=13.5.
		Assert.Equal(guide.transform.position, fairy.transform.position);
		FrameLoop.Run(1.5f);
		Assert.True(fairy.transform.position.z > 13.5f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AnActiveTreantWalksToThePlayerUnlessLit() {
		Scene();
		// The treant stands 10 ahead of the player and is only activated after one second.
		Treant treant = Build("Treant", new Vector3(0, 0, 10), g => g.AddComponent<Treant>()).GetComponent<Treant>();
		FrameLoop.Run(1f);
		treant.Active(true);
		FrameLoop.Run(1.5f);
		// For the first 1.5 seconds after activation it must not move at all.
		Assert.Equal(new Vector3(0, 0, 10), treant.transform.position);
		FrameLoop.Run(1.5f);
		// After 3 seconds active it must have come 0.5 to 2.5 units toward the player at the
		// origin.
		Assert.InRange(treant.transform.position.z, 7.5f, 9.5f);

		Tap(KeyCode.Mouse0);
		Vector3 lit = treant.transform.position;
		FrameLoop.Run(2f);
		// After the flashlight tap, its position must stay exactly the same for two seconds.
		Assert.Equal(lit, treant.transform.position);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void HealthRegeneratesTakesDamageAndCallsDieAtZero() {
		Scene();
		// Health is added to a Character built as a creature; the Health component is what the
		// test drives.
		Health health = Creature<Character>("Npc", new Vector3(10, 0, 0), c => c.gameObject.AddComponent<Health>()).GetComponent<Health>();
		FrameLoop.Run(1f);
		Assert.Equal(100f, health.HealthPoints); // born whole
		health.Damage(64f);
		// Damage subtracts directly: 100 − 64 = 36, compared to whole numbers.
		Assert.Equal(36f, health.HealthPoints, 0);
		Assert.True(health.Damaged);
		FrameLoop.Run(12f);
		// Twelve seconds of regeneration must bring 36 back to 46, rounded to whole numbers,
		// without any Die call.
		Assert.Equal(46f, health.HealthPoints, 0);
		Assert.DoesNotContain(FrameLoop.log, l => l.Contains("Die()"));
		health.Damage(50f);
		// 50 damage on 46 must stop at 0 rather than −4. It must trigger Die, which logs the base
		// class's not-implemented error.
		Assert.Equal(0f, health.HealthPoints);
		Assert.Contains("Error: Npc Die() in Character base not implemented", FrameLoop.log);
	}
}
