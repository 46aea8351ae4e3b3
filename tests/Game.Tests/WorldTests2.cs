// The world's crows, sky, light and effect props, and the debug tools.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;

public class WorldCrowTests : World {
	// A zone as the scene holds it: a trigger the player walks into, its fly centre as first child.
	static GameObject Zone(Vector3 at) {
		return Build("CrowZone", at, g => {
			// A 40 by 20 by 40 box reaches 20 units each way in x, so zones at x 0 and x 100 cover
			// -20 to 20 and 80 to 120 and never overlap.
			g.AddComponent<BoxCollider>().size = new Vector3(40, 20, 40);
			g.GetComponent<BoxCollider>().isTrigger = true;
			// The fly centre sits 8 above the zone's origin, so a zone at the origin gives (0, 8,
			// 0), the point the fallback test expects.
			Child(g, "FlyCenter", new Vector3(0, 8, 0));
			g.AddComponent<CrowZone>().flyRadius = 6;
		});
	}
	static GameObject Perch(Vector3 at) {
		return Build("Perch", at, g => {
			g.AddComponent<SphereCollider>().isTrigger = true;
			// Perches are triggers that can be disturbed, which lets a player standing under one
			// send the sitting crow off.
			g.AddComponent<CrowSitLocation>().canBeDisturbed = true;
		});
	}
	static CrowLogic Crow(Vector3 at) {
		return Build("Crow", at, g => {
			g.transform.localScale = Vector3.one * 0.01f;
			g.AddComponent<CrowLogic>();
			// The Animator is on a child, so the tests fetch it with GetComponentInChildren to
			// read Flying and Climbing.
			Child(g, "Model").AddComponent<Animator>();
		}).GetComponent<CrowLogic>();
	}

	[Fact]
	public void ACrowLeavesThePerchThePlayerStepsOnAndLandsInThePlayersNextZone() {
		// Zone A at the origin and zone B 100 along x each hold one perch, A at (3, 4, 0) and B at
		// (102, 4, 0).
		Zone(Vector3.zero);
		Zone(new Vector3(100, 0, 0));
		GameObject perchA = Perch(new Vector3(3, 4, 0)), perchB = Perch(new Vector3(102, 4, 0));
		// The player starts inside zone A's box; within one second the crow, placed three units
		// from perch A, must sit exactly on it and not be flying.
		GameObject player = Dummy(new Vector3(0, 0, -10));
		CrowLogic crow = Crow(new Vector3(0, 4, 0));
		Animator animator = crow.GetComponentInChildren<Animator>();

		FrameLoop.Run(1f);
		Assert.Equal(perchA.transform.position, crow.transform.position);
		Assert.False(animator.GetBool("Flying"));

		// One unit below perch A puts the player inside its trigger, which within half a second
		// must give TAKING_OFF, Flying set and a positive Climbing value.
		player.transform.position = perchA.transform.position + Vector3.down;
		FrameLoop.Run(0.5f);
		Assert.Equal(CrowLogic.CrowStates.TAKING_OFF, crow.currentCrowState);
		Assert.True(animator.GetBool("Flying"));
		Assert.True(animator.GetFloat("Climbing") > 0f);

		// Moving the player into zone B makes the crow leave for perch B; the flight may take up
		// to 150 simulated seconds before SITTING is seen.
		player.transform.position = new Vector3(100, 0, -10);
		Assert.True(FrameLoop.RunUntil(() => crow.currentCrowState == CrowLogic.CrowStates.SITTING, 150f));
		// The exact position check waits two more frames after SITTING is first reached.
		FrameLoop.Step(2);
		Assert.Equal(perchB.transform.position, crow.transform.position);
		Assert.False(animator.GetBool("Flying"));
		Assert.Equal("", Errors());
	}

	// The crow looks for a fly goal it can reach without passing through the scene's graphics colliders.
	[Fact]
	public void AFlyGoalBehindAGraphicsColliderFallsBackToTheZonesCentre() {
		Zone(Vector3.zero);
		// The slab at height 3 is 100 by 100 and half a unit thick on the graphics-collider layer,
		// so it lies across every path from the crow at the origin to a point above it.
		Build("Roof", new Vector3(0, 3, 0), g => {
			g.layer = LayersAndTags.GraphicsCollider_Layer;
			g.AddComponent<BoxCollider>().size = new Vector3(100, 0.5f, 100);
		});
		CrowLogic crow = Build("Crow", g => {
			g.transform.localScale = Vector3.one * 0.01f;
			// Starting in FLYING_FREE makes the crow pick a fly goal on its first frame.
			g.AddComponent<CrowLogic>().currentCrowState = CrowLogic.CrowStates.FLYING_FREE;
		}).GetComponent<CrowLogic>();
		FrameLoop.Step();
		// flyGoal is read by name through Get and must equal the FlyCenter child's world position.
		Assert.Equal(new Vector3(0, 8, 0), (Vector3)Get(crow, "flyGoal"));
	}
}

public class WorldSkyTests : World {
	static Gradient Fade(Color from, Color to) {
		var g = new Gradient();
		// Two keys at times 0 and 1 make a straight blend between the colours, alpha included:
		// Fade(black, white) at 0.5 gives (0.5, 0.5, 0.5, 1).
		g.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, new[] { new GradientAlphaKey(from.a, 0f), new GradientAlphaKey(to.a, 1f) });
		return g;
	}

	[Fact]
	public void TheSkyProgressSetsTheDomeSunLightAndFogAndFadesForwardOverTime() {
		MainCamera();
		// With Trilight ambient mode the sky ambience gradient is checked through
		// RenderSettings.ambientSkyColor, mid grey at progress 0.5.
		RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
		Light sunLight = null, moonLight = null;
		GameObject sun = null;
		FogVolume fog = null;
		Material domeMaterial = Mat("Clouds");
		Skydome sky = Build("Skydome", g => {
			GameObject dome = Child(g, "Clouds");
			dome.AddComponent<MeshRenderer>().sharedMaterial = domeMaterial;
			sun = new GameObject("Sun");
			sunLight = new GameObject("SunLight").AddComponent<Light>();
			sunLight.type = LightType.Directional;
			moonLight = new GameObject("MoonLight").AddComponent<Light>();
			moonLight.type = LightType.Directional;
			fog = new GameObject("Fog").AddComponent<FogVolume>();
			Skydome s = g.AddComponent<Skydome>();
			s.domeObjects = new List<Dome> { new Dome { GameObject = dome, Renderer = dome.GetComponent<Renderer>(), RotationSpeed = 10, ColorCycle = Fade(Color.black, Color.white) } };
			// The assertions put the sun at ten times the middle point, (0, 10, 0), at progress
			// 0.5 and ten times the last, (0, 0, -10), at progress 1.
			s.celestialBodies = new List<CelestialBody> { new CelestialBody { gameObject = sun, positions = { Vector3.forward, Vector3.up, Vector3.back } } };
			// The moon stays white at 0.5 while the sun goes red to blue and 0 to 2, so at 0.5 the
			// sun is (0.5, 0, 0.5) at intensity 1, and it outshines the moon once progress passes
			// 0.25.
			s.lights = new List<SkydomeLight> { new SkydomeLight { lightSource = moonLight, lightColor = Fade(Color.white, Color.white), lightIntensity = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.5f)) },
				new SkydomeLight { lightSource = sunLight, lightColor = Fade(Color.red, Color.blue), lightIntensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 2)) } };
			s.ambientFog = fog;
			// Fog runs from clear white to opaque black, giving (0.5, 0.5, 0.5, 0.5) at progress
			// 0.5.
			s.fogCycle = Fade(new Color(1, 1, 1, 0), new Color(0, 0, 0, 1));
			s.skyAmbience = Fade(Color.black, Color.white);
			s.ambientIntensity = 1;
		}).GetComponent<Skydome>();

		// SetSkyProgress is called on the type, not on sky.
		Skydome.SetSkyProgress(0.5f);
		FrameLoop.Run(1f);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), domeMaterial.GetColor("_TintColor"));
		// The dome turns at 10 per second, so one second of frames leaves its Rotation at 10.
		Assert.Equal(10f, sky.domeObjects[0].Rotation, 1);
		Assert.Equal(new Vector3(0, 10, 0), sun.transform.position);
		Assert.Equal(new Color(0.5f, 0, 0.5f, 1), sunLight.color);
		Assert.Equal(1f, sunLight.intensity, 3);
		Assert.Equal(LightShadows.Soft, sunLight.shadows);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), fog.FogColor);
		Assert.Equal(525f, fog.Visibility, 1);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), RenderSettings.ambientSkyColor);
		// The Skydome creates a SkyCam camera whose target texture is what its sky render material
		// samples as _MainTex.
		Assert.Same(GameObject.Find("SkyCam").GetComponent<Camera>().targetTexture, sky.skyRTMaterial.GetTexture("_MainTex"));

		// Fading from 0.5 to 1 over 2 seconds moves 0.25 per second: about 0.75 after one second,
		// and exactly 1 after 2.1 seconds because the fade stops at its target.
		Skydome.FadeSkyProgress(1f, 2f);
		FrameLoop.Run(1f);
		Assert.InRange(sky.skyProgress, 0.7f, 0.8f);
		FrameLoop.Run(1.1f);
		Assert.Equal(1f, sky.skyProgress);
		Assert.Equal(new Vector3(0, 0, -10), sun.transform.position);
		Assert.Equal(2f, sunLight.intensity, 3);

		// Only the brightest directional light casts shadows: the moon early on, the sun late.
		Skydome.SetSkyProgress(0.1f);
		FrameLoop.Step();
		// At 0.1 the sun's 0.2 is below the moon's 0.5, so the moon casts soft shadows; at 0.9 the
		// sun's 1.8 wins.
		Assert.Equal(new[] { LightShadows.Soft, LightShadows.None }, new[] { moonLight.shadows, sunLight.shadows });
		Skydome.SetSkyProgress(0.9f);
		FrameLoop.Step();
		Assert.Equal(new[] { LightShadows.None, LightShadows.Soft }, new[] { moonLight.shadows, sunLight.shadows });
		// No directional light left: the first entry has no light and the other is a point light, so none casts shadows.
		sky.lights[0].lightSource = null;
		sunLight.type = LightType.Point;
		FrameLoop.Step();
		Assert.Equal(LightShadows.None, sunLight.shadows);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheProbeRendersEveryTwoSecondsAndItsTextureGoesToTheSkyboxMaterials() {
		Material skybox = Mat("Skybox"), clouds = Mat("Clouds");
		var probe = Build("SkyProbe", g => {
			g.AddComponent<ReflectionProbe>().mode = UnityEngine.Rendering.ReflectionProbeMode.Realtime;
			ProbeToSkybox p = g.AddComponent<ProbeToSkybox>();
			p.skyboxMaterial = skybox;
			p.skyCubeDependers = new[] { clouds };
			p.refreshGI = true;
		}).GetComponent<ReflectionProbe>();
		// Over five seconds, rendering every two seconds happens at 0, 2 and 4; with refreshGI
		// each render makes one GI environment update, 3 in all.
		FrameLoop.Run(5f);
		Assert.Equal(3, DynamicGI.environmentUpdates);
		Assert.NotNull(probe.texture);
		// The probe texture goes to the skybox as _Tex and to each skyCubeDependers material as
		// _SkyCube.
		Assert.Same(probe.texture, skybox.GetTexture("_Tex"));
		Assert.Same(probe.texture, clouds.GetTexture("_SkyCube"));
		Assert.Equal("", Errors());
	}
}

public class WorldPropsTests : World {
	[Fact]
	public void EventStepsTurnAChandeliersLightAndCandlesOffAndOneCandleBackOn() {
		Material on = Mat("Lit"), off = Mat("Unlit");
		GameObject chandelier = Build("Chandelier", g => {
			Child(g, "MainLight").AddComponent<Light>();
			for (int i = 0; i < 2; i++) {
				// Each candle's Flame is its child 0, and the chandelier's own child 0 is
				// MainLight, which the GetChild(0) checks rely on.
				GameObject candle = Child(g, "Candle" + i);
				Child(candle, "Flame");
				candle.AddComponent<MeshRenderer>().sharedMaterial = on;
				Candle c = candle.AddComponent<Candle>();
				c.OnMaterial = on;
				c.OffMaterial = off;
			}
			g.AddComponent<Chandelier>();
		});
		Candle[] candles = chandelier.GetComponentsInChildren<Candle>();

		// SendMessage reaches every component on the chandelier object; DontRequireReceiver keeps
		// a missing method from logging an error.
		chandelier.SendMessage("LightOff", SendMessageOptions.DontRequireReceiver);
		Assert.False(chandelier.transform.GetChild(0).gameObject.activeSelf);
		Assert.All(candles, c => Assert.False(c.transform.GetChild(0).gameObject.activeSelf));
		Assert.All(candles, c => Assert.Same(off, c.GetComponent<Renderer>().sharedMaterial));

		// TurnOn sent to Candle1 relights only it, flame and lit material, while Candle0 stays
		// off.
		candles[1].SendMessage("TurnOn", SendMessageOptions.DontRequireReceiver);
		Assert.True(candles[1].transform.GetChild(0).gameObject.activeSelf);
		Assert.Same(on, candles[1].GetComponent<Renderer>().sharedMaterial);
		Assert.Same(off, candles[0].GetComponent<Renderer>().sharedMaterial);

		// LightOn restores the main light and also brings back Candle0's flame.
		chandelier.SendMessage("LightOn", SendMessageOptions.DontRequireReceiver);
		Assert.True(chandelier.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(candles[0].transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheEmissionFlickersUpAndDownFromItsOwnStrength() {
		Material glow = Mat("Glow");
		glow.SetColor("_EmissionColor", new Color(0.2f, 0.2f, 0.2f));
		Renderer renderer = Build("Lamp", g => {
			Child(g, "Bulb").AddComponent<MeshRenderer>().sharedMaterial = glow;
			g.AddComponent<EmissiveChanger>();
		}).GetComponentInChildren<Renderer>();
		// The emission rises from the material's 0.2 by one unit per second to 1.2 at 1.0 s, then
		// falls at the same rate to 0.4 at 1.8 s; DynamicGI gets the same strength.
		FrameLoop.Run(0.5f);
		Assert.Equal(0.7f, renderer.material.GetColor("_EmissionColor").r, 2);
		Assert.Equal(0.7f, DynamicGI.GetEmissive(renderer).g, 2);
		FrameLoop.Run(0.5f);
		Assert.Equal(1.2f, renderer.material.GetColor("_EmissionColor").r, 2);
		FrameLoop.Run(0.8f);
		Assert.Equal(0.4f, renderer.material.GetColor("_EmissionColor").b, 2);
		// Renderer.material gives the renderer its own instance, so the shared glow material keeps
		// 0.2.
		Assert.Equal(0.2f, glow.GetColor("_EmissionColor").r, 3);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AClickedObjectDissolvesFromTheHitPointOverASecond() {
		MainCamera();
		Build("Clicker", g => g.AddComponent<TriggerDissolveOnClick>());
		GameObject statue = Build("Statue", new Vector3(0, 0, 5), g => {
			g.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
			g.AddComponent<MeshRenderer>().sharedMaterial = Mat("Stone");
			Child(g, "Moss").AddComponent<MeshRenderer>().sharedMaterial = Mat("Moss");
			g.AddComponent<DissolveEffect>();
		});
		Material stone = statue.GetComponent<Renderer>().material, moss = statue.transform.GetChild(0).GetComponent<Renderer>().material;
		Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
		Tap(KeyCode.Mouse0);
		// The hit lands at (0, 0, 4), the near face of the 2-unit box centred at z 5, stored with
		// w 1.
		Assert.Equal(new Vector4(0, 0, 4, 1), stone.GetVector("_HitPos"));
		FrameLoop.Run(0.5f);
		// The Moss child is checked too, so the dissolve reaches child renderers; near 0.5 at half
		// a second and back to 0 on both after 1.1 s.
		Assert.InRange(moss.GetFloat("_DissolveValue"), 0.4f, 0.6f);
		FrameLoop.Run(0.6f);
		Assert.Equal(0f, stone.GetFloat("_DissolveValue"));
		Assert.Equal(0f, moss.GetFloat("_DissolveValue"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void ALoopingSpriteAnimationFlipsItsFramesAndStartsOver() {
		// Four frames at AnimationSpeed 1 last 0.25 s each: 0.4 s shows frame 1, 0.8 s frame 3,
		// and 1.15 s wraps to frame 0 because Loop is set.
		Sprite[] frames = { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		Image image = Build("Spinner", g => {
			SpriteAnimation a = g.AddComponent<SpriteAnimation>();
			a.source = g.AddComponent<Image>();
			a.sprites = frames;
			a.AnimationSpeed = 1;
			a.PlayOnAwake = true;
			a.Loop = true;
		}).GetComponent<Image>();
		Assert.Same(frames[0], image.sprite);
		FrameLoop.Run(0.4f);
		Assert.Same(frames[1], image.sprite);
		FrameLoop.Run(0.4f);
		Assert.Same(frames[3], image.sprite);
		FrameLoop.Run(0.35f);
		Assert.Same(frames[0], image.sprite);
		SpriteAnimation empty = image.GetComponent<SpriteAnimation>();
		// With no sprites, Play and a frame must leave the image's sprite unchanged.
		empty.sprites = new Sprite[0];
		empty.Play();
		FrameLoop.Step();
		Assert.Same(frames[0], image.sprite);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheShadowPeopleFollowTheTrackedPlayersPosition() {
		GameObject player = Empty("Player", new Vector3(1, 2, 3));
		Build("ShadowPeople", g => g.AddComponent<ShadowPeopleController>().Tracker = player.transform);
		FrameLoop.Step();
		// The tracked position is written each frame as a global shader colour, x, y, z in r, g, b
		// and alpha 1.
		Assert.Equal(new Color(1, 2, 3, 1), Shader.GetGlobalColor("_PlayerPos"));
		player.transform.position = new Vector3(-4, 0, 7);
		FrameLoop.Step();
		Assert.Equal(new Color(-4, 0, 7, 1), Shader.GetGlobalColor("_PlayerPos"));
	}

	[Fact]
	public void TheFocusDistanceIsWhatTheCameraLooksAtOrElseTheFarPlane() {
		GameObject wall = Box("Wall", new Vector3(0, 0, 8), new Vector3(10, 10, 1));
		DepthOfFieldController dof = MainCamera(Vector3.zero, g => {
			g.AddComponent<DepthOfField>();
			DepthOfFieldController c = g.AddComponent<DepthOfFieldController>();
			c.Simulate = true;
			c.LayersToHit = LayersAndTags.Default_Mask;
		}).GetComponent<DepthOfFieldController>();
		FrameLoop.Step();
		// With the wall centred 8 ahead, the measured distance is 6.5 after one frame, and the
		// DepthOfField focus plane holds that value after three seconds.
		Assert.Equal(6.5f, (float)Get(dof, "distanceOfObject"), 1);
		FrameLoop.Run(3f);
		Assert.Equal(6.5f, dof.GetComponent<DepthOfField>().focus.focusPlane, 1);
		wall.SetActive(false);
		FrameLoop.Step();
		// With the wall inactive the ray hits nothing and the distance falls back to 1000.
		Assert.Equal(1000f, (float)Get(dof, "distanceOfObject"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AnAnimationEventPlaysItsParticleGroup() {
		GameObject troll = Build("Troll", g => {
			var t = g.AddComponent<ParticleTriggerFromAnimation>();
			for (int i = 0; i < 2; i++) {
				var group = new ParticleSystemCollection();
				foreach (string name in new[] { "Dust", "Stones" }) {
					ParticleSystem p = Child(g, name + i).AddComponent<ParticleSystem>();
					// playOnAwake is off, so only the animation event starts these systems.
					p.playOnAwake = false;
					group.particles.Add(p);
				}
				t.triggers.Add(group);
			}
		});
		ParticleTriggerFromAnimation trigger = troll.GetComponent<ParticleTriggerFromAnimation>();
		// The event's integer picks a group by zero-based index: 1 plays Dust1 and Stones1 and
		// leaves group 0 still.
		troll.SendMessage("ParticlesAnimationEvent", 1);
		Assert.All(trigger.triggers[1].particles, p => Assert.True(p.isPlaying));
		Assert.All(trigger.triggers[0].particles, p => Assert.False(p.isPlaying));
		// Index 2 is past the two groups and must log no error.
		troll.SendMessage("ParticlesAnimationEvent", 2);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void EnteringTheStateSetsARandomIndexAndTellsTheListeners() {
		Animator animator = Build("Wolf", g => g.AddComponent<Animator>()).GetComponent<Animator>();
		// animationCount 3 makes each entry into Howl write an Index from 0 to 2.
		animator.AddStateBehaviour(new RandomAnimStateHelper { animationCount = 3, identifier = "Howl" }, "Howl");
		var heard = new List<string>();
		// OnAnimStarted is static, so this listener hears every entry the helper reports, tagged
		// with its identifier.
		AnimStateHelper.OnAnimStarted += (a, info, layer, id) => heard.Add(id);
		var seen = new HashSet<int>();
		// Thirty replays from time 0, one frame each, are expected to draw every index and raise
		// the event 30 times.
		for (int i = 0; i < 30; i++) {
			animator.Play("Howl", 0, 0f);
			FrameLoop.Step();
			seen.Add(animator.GetInteger("Index"));
		}
		Assert.Equal(new[] { 0, 1, 2 }, seen.OrderBy(x => x));
		Assert.Equal(30, heard.Count(id => id == "Howl"));
	}

	[Fact]
	public void ASmoothRandomInZeroOneModeSwingsFullyEachIntervalInSmallSteps() {
		var random = new SmoothRandom(SmoothRandom.Mode.ZERO_ONE, new Vector2(0.5f, 0.5f));
		float last = 0, top = -1, bottom = -1;
		while (Time.time < 1.6f) {
			FrameLoop.Step();
			float v = random.GetRandom();
			// No frame may move the value by more than 0.1, with a small float tolerance.
			Assert.InRange(v - last, -0.1001f, 0.1001f);
			last = v;
			// top and bottom start at -1 as unset markers and take the first value seen at or
			// after 0.9 s and 1.4 s, where the value must be near 1 and near 0.
			if (top < 0 && Time.time >= 0.9f) top = v;
			if (bottom < 0 && Time.time >= 1.4f) bottom = v;
		}
		Assert.InRange(top, 0.9f, 1f);
		Assert.InRange(bottom, 0f, 0.1f);
	}
}

public class WorldDebugTests : World {
	// A game scene (chapter 1) as it holds the debug tools: a checkpoint, the player, the camera rig with its free
	// camera, and the SceneHandler.
	static SceneHandler GameScene() {
		SceneManager.LoadScene("Stage1");
		FrameLoop.Step();
		// Progress 10 matches the checkpoint with ID 10 built next; from it Ctrl+3 leads to 12 and
		// Ctrl+0 to 20.
		SceneHandler.CurrentProgress = 10;
		Build("Checkpoint", g => {
			g.AddComponent<Checkpoint>().ID = 10;
			g.GetComponent<Checkpoint>().spawnLocation = Child(g, "Spawn");
		});
		Player player = Build("Player", g => {
			g.tag = "Player";
			g.layer = LayersAndTags.Player_Layer;
			g.AddComponent<CapsuleCollider>();
			g.AddComponent<Player>().CameraHook = Child(g, "CameraHook", new Vector3(0, 1.6f, 0));
		}).GetComponent<Player>();
		return BuildSceneHandler(player, BuildCamera(player, Vector3.zero, nested: false, more: g => g.AddComponent<ScreenshotMode>()));
	}

	/// <summary>
	/// Each uppercase letter maps to a key by its distance from 'A', so 'S' becomes KeyCode.A + 18,
	/// KeyCode.S; only A to Z work.
	/// </summary>
	static void Type(string keys) { foreach (char k in keys) Tap(KeyCode.A + (k - 'A')); }
	static void Ctrl(KeyCode key) { Hold(KeyCode.LeftControl); Tap(key); Hold(KeyCode.LeftControl, false); }

	[Fact]
	public void TheCheatCodeTurnsOnDebugModeWhereOSpeedsTimeAndCtrlDigitJumpsToACheckpoint() {
		SceneHandler handler = GameScene();
		FrameLoop.Run(1f);
		// Before the code is typed, Ctrl+3 changes nothing and progress stays 10.
		Ctrl(KeyCode.Alpha3);
		Assert.Equal(10, SceneHandler.CurrentProgress);

		Type("SUPERMOM");
		Assert.True(handler.debugModeActive);
		// In debug mode O toggles the time scale between 4 and 1.
		Tap(KeyCode.O);
		Assert.Equal(4f, Time.timeScale);
		Tap(KeyCode.O);
		Assert.Equal(1f, Time.timeScale);

		// Ctrl+3 in debug mode leaves debug mode, sets progress 12 and within a second opens
		// LoadingScreen with build index 3 as its target.
		Ctrl(KeyCode.Alpha3);
		Assert.False(handler.debugModeActive);
		Assert.Equal(12, SceneHandler.CurrentProgress);
		Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "LoadingScreen", 1f));
		Assert.Equal(3, LoadingScreen.SceneBuildIndex);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void AWrongLetterStartsTheCodeOverAndCtrlZeroGoesToTheNextChapter() {
		SceneHandler handler = GameScene();
		FrameLoop.Run(1f);
		// The stray X starts the sequence over, so the text enables nothing even though it holds
		// SUP and ERMOM.
		Type("SUPXERMOM");
		Assert.False(handler.debugModeActive);
		Type("SUPERMOM");
		// Ctrl+0 moves progress from 10 to 20 and loads through LoadingScreen to build index 4.
		Ctrl(KeyCode.Alpha0);
		Assert.Equal(20, SceneHandler.CurrentProgress);
		Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "LoadingScreen", 1f));
		Assert.Equal(4, LoadingScreen.SceneBuildIndex);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void F5SavesAScreenshotUnlessTheGameIsPaused() {
		GameScene();
		FrameLoop.Run(1f);
		GameManager.Instance.GamePaused = true;
		Tap(KeyCode.F5);
		Assert.Empty(Directory.GetFiles(dataPath, "TTW_Screenshot_*.png"));
		GameManager.Instance.GamePaused = false;
		Tap(KeyCode.F5);
		// Unpaused, one F5 writes exactly one matching file, whose first four bytes are compared
		// with a fixed header.
		string shot = Assert.Single(Directory.GetFiles(dataPath, "TTW_Screenshot_*.png"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(shot).Take(4));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void InDebugModeF4FreesTheCameraToFlyWithItsKeysAndGivesItBack() {
		SceneHandler handler = GameScene();
		handler.debugModeActive = true;
		FrameLoop.Run(1f);
		Camera camera = Camera.main;
		// F4 disables CameraControl and LookAtTarget and slows time to 0.001.
		Tap(KeyCode.F4);
		Assert.False(camera.GetComponent<CameraControl>().enabled);
		Assert.False(camera.GetComponent<LookAtTarget>().enabled);
		Assert.Equal(0.001f, Time.timeScale);

		Vector3 start = camera.transform.position, forward = camera.transform.forward;
		Hold(KeyCode.W);
		// Holding W for 25 frames moves the camera 1.5 along its starting forward, despite the
		// 0.001 time scale.
		FrameLoop.Step(25);
		Hold(KeyCode.W, false);
		FrameLoop.Step();
		Assert.Equal(1.5f, Vector3.Dot(camera.transform.position - start, forward), 1);
		// One frame of 30 units of horizontal mouse motion turns the camera 30 degrees about the
		// vertical axis.
		Input.SetMouseMovement(30f, 0f);
		FrameLoop.Step();
		Input.SetMouseMovement(0f, 0f);
		Assert.Equal(30f, Vector3.Angle(Vector3.ProjectOnPlane(forward, Vector3.up), Vector3.ProjectOnPlane(camera.transform.forward, Vector3.up)), 0);
		// Y narrows the field of view from 60 to 55, and Alpha0 sets it back to 60.
		Tap(KeyCode.Y);
		Assert.Equal(55f, camera.fieldOfView);
		Tap(KeyCode.Alpha0);
		Assert.Equal(60f, camera.fieldOfView);

		Tap(KeyCode.F4);
		Assert.True(camera.GetComponent<CameraControl>().enabled);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheAnimatorsParametersAreListedOnScreen() {
		Animator animator = Build("Karen", g => { g.AddComponent<Animator>(); g.AddComponent<DrawAnimatorParameters>(); }).GetComponent<Animator>();
		animator.SetFloat("Forward", 0.5f);
		animator.SetBool("Grounded", true);
		animator.SetInteger("Index", 2);
		animator.SetTrigger("Jump");
		FrameLoop.Step();
		// Parameters are drawn in the Animator's order, floats with two decimals, so 0.5 shows as
		// 0.50, and a trigger with nothing after its colon.
		Assert.Equal(new[] { "Forward: 0.50", "Grounded: True", "Index: 2", "Jump: " }, GUI.drawn.Select(d => d.text));
	}

	[Fact]
	public void TheOrganizerGathersTheRootObjectsWhoseNamesHoldItsString() {
		GameObject forest = Empty("Forest"), rock = Empty("Rock"), pine = Empty("Tree_Pine"), birch = Empty("Tree_Birch");
		// Tree_Stump holds the string but is a child of Rock, not a root, so it stays put.
		GameObject stump = Build("Tree_Stump", g => g.transform.SetParent(rock.transform));
		SceneOrganizer organizer = Build("Organizer", g => {
			SceneOrganizer o = g.AddComponent<SceneOrganizer>();
			o.Name = "Tree";
			o.Parent = forest;
		}).GetComponent<SceneOrganizer>();
		// Every root whose name contains Tree moves under forest, while Forest and Rock stay at
		// the root.
		organizer.SortByString(organizer.Name, organizer.Parent);
		Assert.Same(forest.transform, pine.transform.parent);
		Assert.Same(forest.transform, birch.transform.parent);
		Assert.Same(rock.transform, stump.transform.parent);
		Assert.Null(rock.transform.parent);

		organizer.SortByString("Rock", null); // a new parent, whose own name holds the string
		// With no parent given, a root named "Parent for: " plus the string is created, and Rock
		// moves under it though the new parent's name also holds "Rock".
		Assert.Equal("Parent for: Rock", rock.transform.parent.name);
		Assert.Null(rock.transform.parent.parent);
	}
}
