// The world: collectibles, on-rails walking, story set pieces, the demo's intro and endings.
using System.Collections.Generic;
using System.Linq;
using CinemaDirector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Builders for the scenes these tests hold.
public abstract class WorldStage : World {
	/// <summary>
	/// Particles start stopped so that every play, emit or stop seen in the tests comes from the
	/// component under test.
	/// </summary>
	protected static ParticleSystem Particles(string name) {
		return Build(name, g => g.AddComponent<ParticleSystem>().playOnAwake = false).GetComponent<ParticleSystem>();
	}
	protected static AudioSource Source(string name, float seconds = 5f) {
		return Build(name, g => {
			AudioSource source = g.AddComponent<AudioSource>();
			source.playOnAwake = false;
			// The clip holds 44100 samples per second on one channel, so 5 s is 220500 samples;
			// tests that need audio to outlast a fade pass a longer length.
			source.clip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
		}).GetComponent<AudioSource>();
	}
	// Scene events with one step: one sets a global variable to 1, one sends a word to an object.
	static EventPlay Event(string name, EventStep step) { return Build(name, g => g.AddComponent<EventPlay>().eventsToPlay.Add(step)).GetComponent<EventPlay>(); }
	protected static EventPlay Event(string variable) {
		return Event(variable, new EventStep { typeOfEvent = EventStep.EventActionType.VARIABLE_SET, variableName = variable, variableValue = 1 });
	}
	protected static EventPlay Sender(GameObject target, string word) {
		return Event(word, new EventStep { typeOfEvent = EventStep.EventActionType.SEND_MESSAGE, objectToManipulate = target, magicWord = word });
	}
	protected static Cutscene Scene(string name) { return Build(name, g => g.AddComponent<Cutscene>().Duration = 5f).GetComponent<Cutscene>(); }
	protected static bool Playing(Cutscene c) { return c.State == Cutscene.CutsceneState.Playing; }
	/// <summary>
	/// A spoken line is detected by the object named "Dialogue " plus the line's key.
	/// </summary>
	protected static bool Speaking(string line) { return GameObject.Find("Dialogue " + line) != null; }
	// Runs until the line is spoken; returns the time it started.
	protected static float Heard(string line, float within) {
		// The line's key is the failure message, so a timeout names the line that never came.
		Assert.True(FrameLoop.RunUntil(() => Speaking(line), within), line);
		return Time.time;
	}
	protected static bool Near(Vector3 a, Vector3 b, float by = 0.001f) { return Vector3.Distance(a, b) < by; }
}

public class WorldRailsTests : WorldStage {
	// A rail through the points (its children); the one at helperAt gets a RailPointHelper.
	static OnRails Rail(Player target, Vector3[] points, System.Action<OnRails> setup, int helperAt = -1) {
		return Build("Rail", g => {
			var r = g.AddComponent<OnRails>();
			r.target = target.gameObject;
			r.active = true;
			for (int i = 0; i < points.Length; i++) {
				Transform point = Child<Transform>(g, "Point " + i);
				point.position = points[i];
				if (i == helperAt) { var h = point.gameObject.AddComponent<RailPointHelper>(); h.ConstantWalk = 0.6f; h.ControllableWalk = 0.9f; }
			}
			// Setup runs after the points exist, so it can refer to them.
			setup(r);
		}).GetComponent<OnRails>();
	}

	[Fact]
	public void ARailSteersThePlayerToItsEndAndGivesControlBack() {
		Ground();
		Player karen = BuildPlayer(new Vector3(0, 0.05f, 0));
		VirtualGamepad pad = karen.GetComponent<VirtualGamepad>();
		Cutscene end = Scene("End");
		EventPlay done = Event("RailDone"), near = Event("NearDone");
		GameObject lantern = Empty("Lantern", default(Vector3), false);
		LookAtTarget look = Build("Look", g => g.AddComponent<LookAtTarget>()).GetComponent<LookAtTarget>();
		OnRails rail = Rail(karen, new[] { new Vector3(0, 0, 2), new Vector3(0, 0, 6), new Vector3(3, 0, 10), new Vector3(3, 0, 16) },
			r => { r.ControllableOnEnd = true; r.onEndEvent = done; r.onEndCutscene = end; }, 2);
		Build("Changer", g => {
			var c = g.AddComponent<OnRailsProximityChanger>();
			// The changer only watches the third point, within 2 units.
			c.rails = rail; c.proximityCheckers = new[] { rail.transform.GetChild(2) }; c.range = 2f;
			c.ConstantWalk = 0.8f; c.ControllableWalk = 0.5f;
			// The cast to Object gives the array a common element type; without it GameObject,
			// EventPlay and LookAtTarget have none and the line does not compile. Every item but
			// the LookAtTarget gets enabled.
			c.items = new[] { lantern, (Object)near, look }.Select(o => new OnRailsProximityChanger.ProxItem { Object = o, enable = o != look }).ToArray();
		});

		// The rail's own walk towards the second point, without input.
		FrameLoop.Run(0.5f);
		// Before any helper the rail walks at its own speed, checked to two decimals.
		Assert.Equal(0.3f, pad.GetMovementInput().magnitude, 2);
		Assert.True(Vector3.Dot(pad.GetMovementInput().normalized, Vector3.forward) > 0.99f);

		// Past it, the third point's helper sets the speeds; forward input walks faster.
		Assert.True(FrameLoop.RunUntil(() => karen.transform.position.z > 4.5f, 5f));
		// The speeds are read one frame after the crossing is seen.
		FrameLoop.Step();
		Assert.Equal(0.6f, pad.GetMovementInput().magnitude, 2);
		// The third point (3,0,10) lies to the right of the second (0,0,6); the direction (3,0,4)
		// normalises to (0.6,0,0.8), so at 0.6 the sideways part is about 0.36.
		Assert.True(pad.GetMovementInput().x > 0.2f);
		Hold(KeyCode.W);
		FrameLoop.Run(0.5f);
		// With W held, the helper's ControllableWalk of 0.9 applies.
		Assert.Equal(0.9f, pad.GetMovementInput().magnitude, 2);

		// Close to the third point the changer takes over the speeds and toggles its items.
		Assert.True(FrameLoop.RunUntil(() => lantern.activeSelf, 5f));
		// The tolerance of 2.1 is the changer's range of 2 plus a margin.
		Assert.True(Near(karen.transform.position, new Vector3(3, 0, 10), 2.1f));
		FrameLoop.Step();
		// The changer's speeds now replace the helper's; 0.8 is its ConstantWalk.
		Assert.Equal(0.8f, pad.GetMovementInput().magnitude, 2);
		Assert.Equal(1, GlobalVariables.Instance.GetValue("NearDone"));
		Assert.False(look.enabled);

		// At the end the player has control again, the event and the cutscene run, and the rail is off.
		Assert.True(FrameLoop.RunUntil(() => !rail.gameObject.activeSelf, 10f));
		// This only shows she got well past the third point at z = 10.
		Assert.True(karen.transform.position.z > 12.5f);
		Assert.Equal(1, GlobalVariables.Instance.GetValue("RailDone"));
		Assert.True(Playing(end));
		// W is still held, so with control back the pad reports full input.
		Assert.Equal(1f, pad.GetMovementInput().magnitude, 2);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void APatrolRailWalksBackAndForth() {
		Ground();
		Player karen = BuildPlayer(new Vector3(0, 0.05f, 0));
		OnRails rail = Rail(karen, new[] { Vector3.zero, new Vector3(0, 0, 4), new Vector3(0, 0, 8) }, r => r.patrol = true);
		// A patrol rail flips reverse at the far end instead of ending.
		Assert.True(FrameLoop.RunUntil(() => rail.reverse, 10f));
		Assert.True(karen.transform.position.z > 5.9f);
		Assert.True(FrameLoop.RunUntil(() => !rail.reverse, 15f));
		Assert.True(karen.transform.position.z < 2.1f);
		Assert.True(FrameLoop.RunUntil(() => rail.reverse, 15f));
		// Unlike a rail with an end, a patrolling rail stays active after two turns.
		Assert.True(rail.gameObject.activeSelf);
		Assert.Equal("", Errors());
	}
}

public class WorldSetPieceTests : WorldStage {
	[Fact]
	public void TheBoatSmokesDissolvesAndBurnsOnActivate() {
		ParticleSystem smoke = Particles("Smoke"), fire = Particles("Fire");
		GameObject boat = Build("OdinBoat", g => {
			g.AddComponent<MeshRenderer>().sharedMaterial = new Material();
			var b = g.AddComponent<OdinBoat>();
			b.Dissolve = g.AddComponent<DissolveEffect>(); b.smokeHolder = smoke.gameObject; b.fireHolder = fire.gameObject;
		});
		FrameLoop.Step();
		// Renderer.material gives the renderer's own instance, not the Material assigned above;
		// the dissolve value is read from that instance.
		Material own = boat.GetComponent<MeshRenderer>().material;

		boat.SendMessage("Activate");
		FrameLoop.Run(0.25f);
		Assert.True(smoke.isEmitting && !fire.isPlaying);
		Assert.InRange(own.GetFloat("_DissolveValue"), 0.6f, 0.9f);
		FrameLoop.Run(0.5f);
		Assert.True(fire.isEmitting && !smoke.isEmitting);
		FrameLoop.Run(0.5f);
		Assert.Equal(0f, own.GetFloat("_DissolveValue"));
		FrameLoop.Run(2f);
		Assert.False(fire.isEmitting);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ThePestaWalksAwayAndDisappearsOnceSeenWithinRange() {
		GameObject pesta = Build("Pesta", g => g.AddComponent<PestaGoAway>());
		// The camera looks towards the Pesta at the origin, but from 30 units away.
		GameObject cam = MainCamera(new Vector3(0, 1.8f, 30), g => g.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -30)));
		FrameLoop.Run(1f);
		// At 10 units but 8 to the side and looking along -z, the Pesta is not in view, so it must
		// not move.
		cam.transform.position = new Vector3(8, 1.8f, 10);
		FrameLoop.Run(1f);
		Assert.Equal(Vector3.zero, pesta.transform.position);

		cam.transform.position = new Vector3(0, 1.8f, 10);
		// Seen within range, it walks away along -z and sinks below the ground.
		FrameLoop.Run(8f);
		Assert.True(pesta.transform.position.z < -0.5f && pesta.transform.position.y < 0f);
		Assert.True(pesta.activeSelf);
		FrameLoop.Run(4.5f);
		// It disappears some 12.5 s after it was first seen.
		Assert.False(pesta.activeSelf);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheRunestoneRestartsItsParticlesWhenThePlayerFirstEnters() {
		ParticleSystem[] p = { Particles("One"), Particles("Two"), Particles("Three"), Particles("Four") };
		Build("Runestone", g => {
			g.AddComponent<BoxCollider>().isTrigger = true;
			var r = g.AddComponent<RunestoneActivate>();
			r.one = p[0]; r.two = p[1]; r.three = p[2]; r.four = p[3];
		});
		Vector3 away = new Vector3(0, 0, 10);
		GameObject player = Dummy(away);
		// Two frames after each move let the trigger enter or exit be reported.
		FrameLoop.Step(2);
		Assert.All(p, s => Assert.False(s.isPlaying));
		player.transform.position = Vector3.zero;
		FrameLoop.Step(2);
		Assert.All(p, s => Assert.True(s.isEmitting));

		// Stopped by hand to show that a second entry does not restart them.
		foreach (ParticleSystem s in p) s.Stop();
		player.transform.position = away;
		FrameLoop.Step(2);
		player.transform.position = Vector3.zero;
		FrameLoop.Step(2);
		Assert.All(p, s => Assert.False(s.isEmitting));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheSwimIntroMovesTheBoatAndSetsForwardFromTheInput() {
		Animator swimmer = Build("Espen", g => g.AddComponent<Animator>()).GetComponent<Animator>();
		GameObject boat = Empty("Boat", new Vector3(2, 0, 10));
		// A yaw of 90 degrees points the boat's forward along +x.
		boat.transform.rotation = Quaternion.Euler(0, 90, 0);
		Build("SwimIntro", g => {
			var s = g.AddComponent<SwimIntroHandler>();
			s.SwimAnimator = swimmer; s.boat = boat.transform; s.constantSwimSpeed = 0.2f; s.boatspeed = 0.5f;
		});
		FrameLoop.Run(2f);
		// boatspeed 0.5 for 2 s moves it 1 unit, from (2,0,10) to (3,0,10).
		Assert.True(Near(new Vector3(3, 0, 10), boat.transform.position, 0.05f));
		// Without input, Forward holds the constant swim speed.
		Assert.Equal(0.2f, swimmer.GetFloat("Forward"), 3);
		Hold(KeyCode.W);
		FrameLoop.Run(2f);
		Assert.True(swimmer.GetFloat("Forward") > 0.9f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheCutsceneTriggerSetsItsTriggerOnEnableOrOnCollisionWithItsObject() {
		// A trigger of the default type sets its bool as soon as it is enabled.
		GameObject startup = Build("Startup", g => { g.AddComponent<Animator>(); g.AddComponent<CutsceneAnimatorTrigger>().TriggerName = "Go"; });
		FrameLoop.Step();
		Assert.True(startup.GetComponent<Animator>().GetBool("Go"));

		GameObject karen = Build("Karen", new Vector3(0, 0, 6), g => g.AddComponent<BoxCollider>());
		GameObject rock = Build("Rock", new Vector3(0, 0, -2), g => g.AddComponent<BoxCollider>());
		Animator wall = Build("Wall", g => {
			g.AddComponent<BoxCollider>();
			g.AddComponent<Animator>();
			var t = g.AddComponent<CutsceneAnimatorTrigger>();
			t.TriggerName = "Fall"; t.Type = CutsceneAnimatorTrigger.Trigger.OnEnter; t.TriggeredBy = karen;
		}).GetComponent<Animator>();
		foreach (GameObject g in new[] { karen, rock }) {
			Rigidbody body = g.AddComponent<Rigidbody>();
			body.useGravity = false;
			// Both bodies fly towards the wall at the origin at 5 units per second.
			body.velocity = -g.transform.position.normalized * 5f;
		}
		FrameLoop.Run(0.6f);
		// The rock hits first: with default unit boxes it stops at z = -1, the wall's face at -0.5
		// plus its own half size.
		Assert.Equal(-1f, rock.transform.position.z, 1);
		// Only the TriggeredBy object counts, so the rock's hit sets nothing.
		Assert.False(wall.GetBool("Fall"));
		// Karen is at z = 3 after 0.6 s and touches at z = 1, within the next second.
		FrameLoop.Run(1f);
		Assert.True(wall.GetBool("Fall"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheFloatCurveActionSetsTheFloatFromFromToToOverItsDuration() {
		Animator mother = Build("Mother", g => g.AddComponent<Animator>()).GetComponent<Animator>();
		Cutscene scene = Scene("Cutscene");
		ActorTrackGroup track = Child<ActorTrackGroup>(scene.gameObject, "Karen track");
		track.Actor = mother.transform;
		var c = Child<CinemaFloatCurve>(track.gameObject, "Blend");
		// The curve runs from 1 to 3 between 1 s and 3 s of the cutscene.
		c.FloatName = "Blend"; c.From = 1f; c.To = 3f; c.Firetime = 1f; c.Duration = 2f;
		scene.Play();
		FrameLoop.Run(0.5f);
		// Before its fire time the float is untouched.
		Assert.Equal(0f, mother.GetFloat("Blend"));
		FrameLoop.Run(1.5f);
		// At 2 s, halfway through, 1 + (3 - 1) * 0.5 = 2.
		Assert.Equal(2f, mother.GetFloat("Blend"), 1);
		FrameLoop.Run(1.5f);
		// Past the end it holds To.
		Assert.Equal(3f, mother.GetFloat("Blend"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheRailCameraRestartsItsAnimationOnReturn() {
		Vector3 start = new Vector3(0, 5, 0);
		GameObject cam = Build("RailCamera", start, g => {
			g.AddComponent<Animation>().clip = new AnimationClip { name = "Rail", length = 10f };
			g.AddComponent<RailCameraAnimation>();
		});
		Animation anim = cam.GetComponent<Animation>();
		FrameLoop.Run(3f);
		// The 10 s clip has played 3 s.
		Assert.Equal(3f, anim["Rail"].time, 1);
		cam.transform.position = new Vector3(20, 5, 0);
		Tap(KeyCode.Return);
		// Return puts the camera back where it started and rewinds the clip.
		Assert.Equal(start, cam.transform.position);
		Assert.True(anim.isPlaying && anim["Rail"].time < 0.1f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheResurrectionCountsPressesPlaysTheLinesAndEndsOnQuit() {
		MainCamera(new Vector3(0, 1.6f, -3), g => g.transform.rotation = Quaternion.LookRotation(new Vector3(0, -1.6f, 3)));
		Animator karen = Build("Karen", g => g.AddComponent<Animator>()).GetComponent<Animator>();
		karen.AddStateBehaviour(new AnimStateHelper { identifier = "Pump" }, "Pump");
		karen.AddStateBehaviour(new AnimStateHelper { identifier = "Variation" }, "Variation");
		Cutscene end = Scene("End");
		AudioSource music = Source("Revival", 120f);
		music.Play();
		var r = Build("Ressurection", g => {
			var a = g.AddComponent<RessurectionAttempt>();
			a.actors = new[] { karen }; a.RessurectionEndCutscene = end; a.revivalMusic = music;
			a.RessurectButtonLocation = a.QuitButtonLocation = karen.transform;
			a.buttonRessurectTexKeyboard = a.buttonLeaveTexKeyboard = new Texture2D(1, 1);
		}).GetComponent<RessurectionAttempt>();
		FrameLoop.Step();
		string save = InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.SAVE_ESPEN);
		Assert.Contains(GUI.drawn, d => d.text == save);

		// Each press pumps (a second press counts only once the controller's pump state has started and ended).
		for (int press = 1; press <= 29; press++) {
			Tap(KeyCode.E);
			// The second tap comes before the pump state has ended, so the count still rises by
			// only one.
			Tap(KeyCode.E);
			Assert.Equal(press, r.buttonPress);
			Assert.True(karen.GetBool("Pump"));
			// At the thirteenth press the controller sets Index to 3.
			if (press == 13) Assert.Equal(3, karen.GetInteger("Index"));
			Assert.Equal(press == 15, Speaking("stage501_mother_in_game_014"));
			Assert.Equal(press == 29, Speaking("stage501_mother_in_game_015"));
			// Restarting the pump state lets its helper report a start, and after 1.1 s an end, so
			// the next press counts.
			karen.Play("Pump", 0, 0f);
			FrameLoop.Run(1.1f);
		}

		// Left alone, the family varies its idle, and the quit prompt shows; quitting ends the scene.
		Assert.True(FrameLoop.RunUntil(() => karen.GetBool("Variation"), 30f));
		// Left alone, the variation sets Index to 1.
		Assert.Equal(1, karen.GetInteger("Index"));
		string accept = InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.ACCEPT);
		Assert.Contains(GUI.drawn, d => d.text == accept);
		Tap(KeyCode.Q);
		// Quitting waits for the variation state to finish before the end cutscene plays.
		Assert.False(Playing(end));
		karen.Play("Variation");
		FrameLoop.Run(1.1f);
		Assert.True(Playing(end));
		Assert.DoesNotContain(GUI.drawn, d => d.text == accept);
		FrameLoop.Run(9f);
		// The music fades after the end; the 120 s clip shows the stop comes from the fade, not
		// from the clip running out.
		Assert.InRange(music.volume, 0.4f, 0.6f);
		FrameLoop.Run(9.5f);
		Assert.False(music.isPlaying);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheOuthouseSequenceWaitsForThePlayerAndScaresHerWithTheChild() {
		Ground();
		Sounds(new[] { "DoorCreakOpen", "EspenToiletMusic" });
		GameObject outhouse = Empty("Outhouse"), karen = Empty("Karen", new Vector3(0, 0, 3)), espen = Empty("Espen", new Vector3(0, 0, 2));
		GameObject child = Empty("EspenScare", Vector3.zero, false);
		GameObject cam = MainCamera(new Vector3(0, 1.6f, 5), g => g.transform.rotation = Quaternion.LookRotation(new Vector3(0, -1.6f, -5)));
		Cutscene escape = Scene("Escape"), scare = Scene("Scare");
		GameObject helper = Build("Outhouse event", g => {
			var o = g.AddComponent<OuthouseHelper>();
			o.Mother = karen; o.FirstChild = espen; o.Child = child; o.Outhouse = outhouse;
			o.toiletEscapeScene = escape; o.ScareScene = scare;
		});
		helper.SendMessage("HelpOuthouse");
		float start = Time.time;
		// Timings are checked to the whole second from HelpOuthouse.
		Assert.Equal(20f, Heard("stage001_mother_in_game_012", 25f) - start, 0);
		Heard("stage001_espen_in_game_012", 2f);
		Assert.Equal(37f, Heard("stage001_mother_in_game_013", 20f) - start, 0);

		helper.SendMessage("ToiletOpened");
		start = Time.time;
		FrameLoop.Step(2);
		// Opening the toilet cuts off the line that was playing.
		Assert.False(Speaking("stage001_mother_in_game_013"));
		Assert.Equal(15f, Heard("stage001_mother_in_game_018", 16f) - start, 0);
		Heard("stage001_espen_in_game_017", 3f);
		Heard("stage001_mother_in_game_019", 9f);

		// Far from the toilet and looking away: the escape cutscene.
		karen.transform.position = new Vector3(0, 0, 25);
		cam.transform.position = new Vector3(0, 1.6f, 23);
		cam.transform.rotation = Quaternion.identity;
		Assert.True(FrameLoop.RunUntil(() => Playing(escape), 14f));
		Assert.True(UnfabricManager.IsEventActive("DoorCreakOpen"));
		Heard("stage001_mother_in_game_021", 2f);

		// Back near the toilet; then the child stands behind her, where the camera looks away from.
		karen.transform.position = new Vector3(0, 0, 10);
		// She faces -z with the camera 2.5 units behind her.
		karen.transform.rotation = cam.transform.rotation = Quaternion.LookRotation(Vector3.back);
		cam.transform.position = new Vector3(0, 1.6f, 12.5f);
		Heard("stage001_mother_in_game_022", 4f);
		Assert.True(UnfabricManager.IsEventActive("EspenToiletMusic"));
		Assert.True(FrameLoop.RunUntil(() => child.activeSelf, 20f));
		// Four units behind her, at z = 14, which is also behind the camera.
		Assert.True(Near(new Vector3(0, 0, 14), child.transform.position));
		// The child faces her, along -z.
		Assert.True(Vector3.Dot(child.transform.forward, Vector3.back) > 0.99f);
		Assert.True(Playing(scare));
		Assert.Equal("", Errors());
	}
}

public class WorldDemoTests : WorldStage {
	[Fact]
	public void TheSplashParksTheCameraAndOnSelectFliesItBackToThePlayer() {
		SceneHandler.CurrentProgress = 10;
		Ground();
		CameraControl cam = BuildCamera(BuildPlayer(new Vector3(0, 0.05f, 0)), new Vector3(0, 2, -2));
		GameObject start = Build("SplashStart", new Vector3(10, 20, -30), g => g.transform.rotation = Quaternion.Euler(20, 0, 0));
		Renderer logo = Build("Logo", g => g.AddComponent<MeshRenderer>().sharedMaterial = new Material()).GetComponent<MeshRenderer>();
		AudioSource music = Source("Music", 60f), voice = Source("Voice"), tape = Source("Tape");
		SplashScreenGDC2016 splash = Build("Splash", g => {
			var s = g.AddComponent<SplashScreenGDC2016>();
			s.startPosition = start; s.cameraObject = cam.gameObject; s.logoRenderer = logo;
			s.musicSource = music; s.voiceSource = voice; s.tapeSource = tape;
		}).GetComponent<SplashScreenGDC2016>();
		// Taken before the first frame, since the splash moves the camera to its start then.
		Vector3 goal = cam.transform.position;
		Quaternion aim = cam.transform.rotation;
		FrameLoop.Step();
		Assert.False(cam.enabled);
		Assert.Equal(start.transform.position, cam.transform.position);
		Assert.True(music.isPlaying);
		Assert.Equal(0f, music.volume);
		FrameLoop.Run(2.5f);
		// The music fades up from 0 to 0.3 within 2.5 s.
		Assert.Equal(0.3f, music.volume, 3);
		Assert.Equal(start.transform.position, cam.transform.position);

		Tap(KeyCode.E);
		FrameLoop.Run(1.5f);
		Assert.True(voice.isPlaying && tape.isPlaying);
		Assert.Equal(0f, logo.material.GetColor("_Color").a, 2);
		FrameLoop.Run(10f);
		float left = Vector3.Distance(cam.transform.position, goal), total = Vector3.Distance(start.transform.position, goal);
		// About 11.5 s after select the camera is between 20% and 80% of the way back.
		Assert.InRange(left, total * 0.2f, total * 0.8f);
		Assert.True(FrameLoop.RunUntil(() => cam.enabled, 7f));
		Assert.True(Near(cam.transform.position, goal, 0.5f));
		Assert.True(Quaternion.Angle(aim, cam.transform.rotation) < 1f);
		Assert.False(logo.gameObject.activeSelf);
		FrameLoop.Run(0.5f);
		// The music is faded out within 0.5 s of control returning.
		Assert.Equal(0f, music.volume, 3);
		FrameLoop.Run(14f);
		// Unity's == reports a destroyed component as null.
		Assert.True(splash == null);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheGdcEndingTakesTheCameraToItsGoalAndLoadsCheckpointTwenty() {
		Ground();
		Sounds(new[] { "FlashlightOn", "FlashlightOff" });
		Player karen = BuildPlayer(new Vector3(0, 0.05f, 0));
		CameraControl cam = BuildCamera(karen, new Vector3(0, 2, -2));
		Transform goal = Build("Goal", new Vector3(5, 3, 20), g => g.transform.rotation = Quaternion.Euler(10, 90, 0)).transform;
		Transform jacket = Empty("Jacket", new Vector3(2, 0.2f, 12)).transform;
		GameObject lookAt = Empty("LookAt", new Vector3(0, 1, 5));
		AudioSource voiceover = Source("Voiceover", 20f);
		Build("Ending", new Vector3(0, 1, 8), g => {
			g.AddComponent<BoxCollider>().isTrigger = true;
			var e = g.AddComponent<GDC2016Ending>();
			e.cameraObject = cam; e.goalTransform = goal; e.voiceover = voiceover; e.lookAtTarget = lookAt; e.jacket = jacket;
		});
		FrameLoop.Run(1f);
		Assert.True(cam.enabled);

		karen.transform.position = new Vector3(0, 0.05f, 8);
		FrameLoop.Step(2);
		Assert.False(cam.enabled);
		Assert.True(voiceover.isPlaying);
		Assert.True(karen.Flashlight.Activated && karen.Flashlight.lightSource.gameObject.activeSelf);
		Assert.True(UnfabricManager.IsEventActive("FlashlightOn"));
		FrameLoop.Run(1.5f);
		Assert.True(Near(jacket.position, lookAt.transform.position));
		Assert.True(FrameLoop.RunUntil(() => Near(cam.transform.position, goal.position), 18f));
		Assert.True(Quaternion.Angle(cam.transform.rotation, goal.rotation) < 1f);
		// The camera reaches the goal before any scene load.
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		FrameLoop.Run(5.5f);
		Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
		Assert.Equal(SceneHandler.SceneIndex(20), LoadingScreen.SceneBuildIndex);
		Assert.Equal(20, SceneHandler.CurrentProgress);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheEndGameFadesItsOverlaysIn() {
		GDCEndGame end = Build("EndGame", g => {
			var e = g.AddComponent<GDCEndGame>();
			e.TTWTex = new Texture2D(1, 1);
			e.TBCTex = new Texture2D(1, 1);
		}).GetComponent<GDCEndGame>();
		List<OverlayImages.Overlay> overlays = OverlayImages.Instance.allOverlays;
		Assert.Equal(3, overlays.Count);
		end.SendMessage("EndGame");
		FrameLoop.Run(1.1f);
		// Right after EndGame only the first overlay is shown.
		Assert.Equal(new[] { 1f, 0f, 0f }, overlays.Select(o => o.opacity));
		FrameLoop.Run(13.5f);
		// The second overlay is halfway in about 14.6 s after EndGame and full by about 22.1 s.
		Assert.InRange(overlays[1].opacity, 0.4f, 0.7f);
		FrameLoop.Run(7.5f);
		Assert.Equal(1f, overlays[1].opacity);
		Assert.InRange(overlays[2].opacity, 0.4f, 0.7f);
		FrameLoop.Run(2f);
		Assert.Equal(1f, overlays[2].opacity);
		// The to-be-continued texture ends up drawn.
		Assert.Contains(GUI.drawn, d => d.texture == end.TBCTex);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ThePreviewEndWaitsForTheDialogueAndAKeyThenGoesToTheSplash() {
		Save(0, 31);
		GameObject karen = Empty("Karen");
		OctoberPreviewEnd end = Build("PreviewEnd", g => {
			var e = g.AddComponent<OctoberPreviewEnd>();
			e.objectsToDisable = new[] { karen };
			e.tbcTexture = new Texture2D(1, 1);
		}).GetComponent<OctoberPreviewEnd>();
		FrameLoop.Step();
		OverlayImages.Overlay tbc = OverlayImages.Instance.allOverlays[1];
		DialogueSystem.PlayDialogue("stage601_mother_in_game_001", false, false, karen);
		// The ending waits for these queued lines.
		DialogueSystem.PlayDialogue("stage601_mother_in_game_002", true, false, karen);

		end.SendMessage("TriggerEvent");
		FrameLoop.Run(1.5f);
		Assert.False(karen.activeSelf);
		// Objects are off after 1.5 s, but the overlay has not started.
		Assert.Equal(0f, tbc.opacity);
		FrameLoop.Run(1f);
		Assert.InRange(tbc.opacity, 0.2f, 0.8f);
		Tap(KeyCode.Space);
		FrameLoop.Run(1f);
		// A key during the fade finishes it.
		Assert.Equal(1f, tbc.opacity);
		// The scene only changes on the second key.
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Tap(KeyCode.Space);
		FrameLoop.Step(2);
		Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
		Assert.Equal(SceneHandler.SplashSceneIndex(31), LoadingScreen.SceneBuildIndex);
		Assert.Equal(31, SceneHandler.CurrentProgress);
		Assert.Equal("", Errors());
	}
}

public class WorldCollectiblesTests : WorldStage {
	[Fact]
	public void PickingUpAPageShowsItThenUnlocksItOnBack() {
		Ground();
		Sounds(new[] { "PagePickup", "PagePickupStinger" });
		Events();
		Player karen = BuildPlayer(new Vector3(0, 0.05f, 0));
		CameraControl cam = BuildCamera(karen, new Vector3(0, 2, -2));
		Behaviour[] control = { cam, karen.Movement, karen.GetComponent<VirtualGamepad>(), cam.GetComponent<LookAtTarget>() };
		EventPlay read = Event("PageRead");
		PickUp page = Build("Page", new Vector3(1, 1, 3), g => {
			var p = g.AddComponent<PickUp>();
			p.ID = 39;
			p.CollectObject = Child<MeshRenderer>(g, "Paper").gameObject;
			p.LookTransform = Child<Transform>(g, "Look");
			p.LookTransform.localPosition = new Vector3(0, 0.4f, -0.5f);
			p.TriggerEventsAfterPickup.Add(read);
		}).GetComponent<PickUp>();
		Text title = null, subtitle = null, text = null;
		ScrollRect scroll = null;
		GameObject overlay = null;
		Build("PickUpManager", g => {
			var m = g.AddComponent<PickUpManager>();
			m.PlayerGhost = cam.gameObject;
			m.DisableBehaviours = new List<MonoBehaviour> { cam.GetComponent<LookAtTarget>(), null }; // and an empty slot
			m.OverlayGameObject = overlay = Child<RectTransform>(g, "Overlay", false).gameObject;
			m.Title = title = Child<Text>(overlay, "Title");
			m.Subtitle = subtitle = Child<Text>(overlay, "Subtitle");
			m.ClearTextBackground = Child<Image>(overlay, "Background").gameObject;
			m.TextHolder = Child<RectTransform>(overlay, "TextHolder").gameObject;
			m.ScrollRect = scroll = Child<ScrollRect>(m.TextHolder, "Scroll");
			m.OverlayText = text = Child<Text>(scroll.gameObject, "Text");
			scroll.verticalScrollbar = Child<Scrollbar>(scroll.gameObject, "Scrollbar");
		});
		FrameLoop.Run(1f);
		Vector3 view = cam.transform.position;

		// The page gets "PickUpThis" as if the player interacted.
		Sender(page.gameObject, "PickUpThis").TriggerEvent();
		FrameLoop.Step();
		Assert.DoesNotContain(control, b => b.enabled);
		Assert.True(GameManager.Instance.PlayerOccupied);
		// The texts shown are those for ID 39.
		Assert.Equal(new[] { "Journal page 2", "Eriks Journal", "The last page of Erik's journal." }, new[] { title.text, subtitle.text, text.text });
		FrameLoop.Run(1.1f);
		// After 1.1 s the camera sits at the page's LookTransform.
		Assert.True(Near(page.LookTransform.position, cam.transform.position));
		Assert.True(title.gameObject.activeInHierarchy && subtitle.gameObject.activeInHierarchy);
		Assert.False(text.gameObject.activeInHierarchy || karen.Flashlight.enabled);

		// Interact: the plain text, with the scrollbar selected for the stick; again: back to the page.
		Tap(KeyCode.E);
		Assert.True(text.gameObject.activeInHierarchy);
		Assert.Same(scroll.verticalScrollbar.gameObject, EventSystem.current.currentSelectedGameObject);
		Tap(KeyCode.E);
		Assert.False(text.gameObject.activeInHierarchy);

		Tap(KeyCode.Q);
		FrameLoop.Run(1.1f);
		Assert.True(Near(view, cam.transform.position, 0.5f));
		Assert.All(control, b => Assert.True(b.enabled));
		Assert.False(GameManager.Instance.PlayerOccupied || overlay.activeSelf || page.CollectObject.activeSelf);
		Assert.True(UnfabricManager.IsEventActive("PagePickup", page.gameObject));
		Assert.Equal(1, GlobalVariables.Instance.GetValue("PageRead"));
		// The save cached in memory is cleared, so the unlock is read back from the saved file.
		Set(typeof(SaveManager), "_saveFileInMemory", null);
		Assert.True(SaveManager.ReadSaveFile().IsItemUnlocked(39));
		FrameLoop.Run(0.8f);
		Assert.True(UnfabricManager.IsEventActive("PagePickupStinger"));
		// One of five collectibles is found.
		Assert.Contains("Log: Collectibles found: 1 / 5", FrameLoop.log);
		Assert.True(karen.Flashlight.enabled);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void APageShowsTheMaterialOfTheSpokenLanguage() {
		Material eng = new Material(), nor = new Material();
		GameObject page = Build("Page", g => {
			g.AddComponent<MeshRenderer>();
			var c = g.AddComponent<CollectibleReplaceMaterial>();
			c.ENGMaterial = eng; c.NORMaterial = nor;
		});
		Renderer renderer = page.GetComponent<MeshRenderer>();
		Assert.Same(eng, renderer.sharedMaterial);
		GameSettings.Instance.AudioLanguage = GameSettings.audioType.NOR;
		// The material swaps as soon as the language changes, with no frame in between.
		Assert.Same(nor, renderer.sharedMaterial);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AnItemGlowPulsesItsEmissionWhileOn() {
		Material paper = new Material();
		GameObject item = Build("Item", g => { g.AddComponent<MeshRenderer>().sharedMaterial = paper; g.AddComponent<ItemGlow>(); });
		var seen = new List<float>();
		for (int i = 0; i < 500; i++) { FrameLoop.Step(); seen.Add(paper.GetColor("_EmissionColor").r); }
		Assert.True(paper.IsKeywordEnabled("_EMISSION"));
		// The emission peaks at 0.25 and sits near 0 for more than half of the 500 frames.
		Assert.Equal(0.25f, seen.Max(), 2);
		Assert.True(seen.Count(v => v > 0.2f) > 20 && seen.Count(v => v < 0.01f) > 250);

		item.SendMessage("GlowOff");
		FrameLoop.Run(5f);
		Assert.True(paper.GetColor("_EmissionColor").r < 0.01f);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ThePanViewTakesTheCameraToTheOverviewPansZoomsAndGivesControlBack() {
		Ground();
		Player karen = BuildPlayer(new Vector3(0, 0.05f, 0));
		CameraControl cam = BuildCamera(karen, new Vector3(0, 2, -2));
		GameObject gui = Empty("MapGui", Vector3.zero, false), map = Empty("Map");
		EventPlay trigger = Sender(map, "Activate");
		// The map is inactive while ItemPanView is added and set up, so Unity runs its startup
		// only once its fields are set.
		map.SetActive(false);
		var pan = map.AddComponent<ItemPanView>();
		pan.trigger = trigger; pan.cam = cam; pan.movement = karen.Movement; pan.pad = karen.GetComponent<VirtualGamepad>(); pan.gui = gui.transform;
		Transform[] t = "OvNSWE".Select(c => Child<Transform>(map, c.ToString())).ToArray();
		t[0].position = new Vector3(0, 20, 0);
		t[0].rotation = Quaternion.Euler(90, 0, 0);
		t[2].position = new Vector3(0, 5, 10); t[3].position = new Vector3(0, 5, -10); t[4].position = new Vector3(-10, 5, 0); t[5].position = new Vector3(10, 5, 0);
		pan.Overview = t[0]; pan.N = t[2]; pan.S = t[3]; pan.W = t[4]; pan.E = t[5];
		map.SetActive(true);
		FrameLoop.Run(1f);

		trigger.TriggerEvent();
		FrameLoop.Step();
		Assert.False(cam.enabled || karen.Movement.enabled || pan.pad.enabled);
		Assert.True(GameManager.Instance.PlayerOccupied);
		FrameLoop.Run(1.1f);
		Assert.Equal(pan.Overview.position, cam.transform.position);
		Assert.True(gui.activeSelf);

		// Sprint zooms in towards the middle of the north and west edges; moving pans; sneak zooms out.
		Hold(KeyCode.LeftShift);
		FrameLoop.Run(1.5f);
		// The middle of N (0,5,10) and W (-10,5,0) is (-5,5,5).
		Assert.True(Near(new Vector3(-5, 5, 5), cam.transform.position, 0.01f));
		foreach (KeyCode k in new[] { KeyCode.D, KeyCode.S }) { Hold(k); FrameLoop.Run(1.5f); Hold(k, false); }
		Hold(KeyCode.LeftShift, false);
		// Panning right and back moves 10 in x and -10 in z, to the middle of S and E.
		Assert.True(Near(new Vector3(5, 5, -5), cam.transform.position, 0.01f));
		Hold(KeyCode.LeftControl);
		FrameLoop.Run(0.5f);
		Hold(KeyCode.LeftControl, false);
		// Half a second of sneak gets halfway from (5,5,-5) to the overview at (0,20,0).
		Assert.True(Near(new Vector3(2.5f, 12.5f, -2.5f), cam.transform.position, 0.3f));

		Tap(KeyCode.Q);
		Assert.True(cam.enabled && karen.Movement.enabled && pan.pad.enabled);
		// The trigger is reset, so the map can be opened again.
		Assert.False(GameManager.Instance.PlayerOccupied || gui.activeSelf || trigger.triggered);
		Assert.Equal("", Errors());
	}
}
