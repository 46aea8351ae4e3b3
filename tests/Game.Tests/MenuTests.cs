// The menus and on-screen text: pause and main menu, chapter select, collection, settings panels, labels, credits,
// tutorial hints. The UI is driven as an input module would: keys on Input, or events sent through ExecuteEvents.
using System.IO;
using CinemaDirector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public abstract class MenuWorld : World {
	/// <summary>
	/// The object the EventSystem holds as selected, compared against controls in the asserts.
	/// </summary>
	protected static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }
	/// <summary>
	/// Build index of the active scene; the loading and splash checks expect 1 after a load.
	/// </summary>
	protected static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

	// A child of a component's object; when the component has an Inspector field of that name, the child is set in it,
	// as the scene would.
	protected static T Child<T>(Component parent, string name, bool active = true) where T : Component {
		T c = Child<T>(parent.gameObject, name, active);
		var f = parent.GetType().GetField(name);
		if (f != null && f.FieldType.IsInstanceOfType(c)) f.SetValue(parent, c);
		return c;
	}
	/// <summary>
	/// Creates a named child button and hooks the given method to its click.
	/// </summary>
	protected static Button Btn(Component p, string name, UnityAction call) { Button b = Child<Button>(p, name); b.onClick.AddListener(call); return b; }
	protected static void On(Toggle t, UnityAction<bool> call) { t.onValueChanged.AddListener(call); }
	protected static void On(Slider s, UnityAction<float> call) { s.onValueChanged.AddListener(call); }
	// Every UI field of a panel gets its own child object, as the scene's panel has them.
	protected static void Controls(Component panel) {
		foreach (System.Reflection.FieldInfo f in panel.GetType().GetFields())
			if (typeof(UIBehaviour).IsAssignableFrom(f.FieldType) && f.GetValue(panel) == null)
				f.SetValue(panel, Child(panel.gameObject, f.Name).AddComponent(f.FieldType));
	}
	// A prefab: an asset object, which never runs itself; Instantiate gives running copies.
	protected static T Prefab<T>(string name, System.Action<T> setup) where T : Component {
		// Adds T to the loaded asset itself, not to a copy, so every Instantiate made later
		// carries T with the state setup gave it.
		T c = Resources.Load<GameObject>(name).AddComponent<T>();
		setup(c);
		return c;
	}
	/// <summary>
	/// These three helpers send pointer-click, submit and move events straight to the object
	/// through ExecuteEvents, bypassing any input module.
	/// </summary>
	protected static void Click(Component c) { ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler); }
	protected static void Submit(Component c) { ExecuteEvents.Execute(c.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler); }
	protected static void Move(Component c, MoveDirection dir) { ExecuteEvents.Execute(c.gameObject, new AxisEventData(EventSystem.current) { moveDir = dir }, ExecuteEvents.moveHandler); }
}

public class MenuPauseTests : MenuWorld {
	Menu menu;
	PausePanel PausePanel;
	MainMenuPanel MainMenuPanel;

	/// <summary>
	/// Both panels start inactive and are stored in the menu's fields of the same name. more runs
	/// after they exist, so it can hook buttons to their methods, and one frame is stepped at the
	/// end.
	/// </summary>
	void BuildMenu(System.Action more) {
		Events();
		Save(34, 31);
		Build("Menu", g => {
			menu = g.AddComponent<Menu>();
			menu.SwapSource = g.AddComponent<AudioSource>();
			PausePanel = Child<PausePanel>(menu, "PausePanel", false);
			MainMenuPanel = Child<MainMenuPanel>(menu, "MainMenuPanel", false);
			more();
		});
		FrameLoop.Step();
	}

	[Fact]
	public void ThePauseKeyPausesAndResumeOrBackUnpausesAndSavesTheSettings() {
		Button resume = null, exit = null;
		BuildMenu(() => {
			resume = Btn(PausePanel, "Resume", PausePanel.ResumeButton);
			exit = Btn(PausePanel, "Exit", PausePanel.ExitButton);
			PausePanel.FirstSelectedObject = resume.gameObject;
		});
		// Escape must pause the game, stop time and audio, show the pause panel with Resume
		// selected, and free the cursor confined to the window.
		Tap(KeyCode.Escape);
		Assert.Equal(new object[] { true, 0f, true, true, resume.gameObject, true, CursorLockMode.Confined }, new object[] { GameManager.Instance.GamePaused,
			Time.timeScale, PausePanel.gameObject.activeSelf, AudioListener.pause, Selected, Cursor.visible, Cursor.lockState });

		// Settings changed while paused must be written to both JSON files when Resume unpauses.
		GameSettings.Instance.MasterVolume = 0.25f;
		GraphicSettings.Instance.ShadowDistance = 33f;
		Click(resume);
		FrameLoop.Step();
		Assert.Equal(new object[] { false, false, false, false, CursorLockMode.Locked }, new object[] { GameManager.Instance.GamePaused,
			PausePanel.gameObject.activeSelf, AudioListener.pause, Cursor.visible, Cursor.lockState });
		Assert.Contains("0.25", File.ReadAllText(Path.Combine(dataPath, "GameSettings.json")));
		Assert.Contains("33", File.ReadAllText(Path.Combine(dataPath, "GraphicSettings.json")));

		Tap(KeyCode.Escape);
		Assert.True(GameManager.Instance.GamePaused);
		// Q must also leave the pause, as back does.
		Tap(KeyCode.Q);
		Assert.False(GameManager.Instance.GamePaused);

		// Exit from pause must switch to the main menu and load scene 1, with the loading target
		// set to the splash index for the 31 given to Save.
		Tap(KeyCode.Escape);
		Click(exit);
		FrameLoop.Step();
		Assert.False(GameManager.Instance.GamePaused);
		Assert.Equal(Menu.MenuTypes.Main, Menu.MenuType);
		Assert.Equal(1, Scene);
		Assert.Equal(SceneHandler.SplashSceneIndex(31), LoadingScreen.SceneBuildIndex);
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheMainMenuOpensAPanelGoesBackAndContinuesOrQuits() {
		// The menu type is set before building, so the menu opens the main panel instead of
		// waiting for pause.
		Menu.MenuType = Menu.MenuTypes.Main;
		Button play = null, quit = null, open = null;
		BasePanel settings = null;
		Toggle subtitles = null;
		ToggleSpriteSwap swap = null;
		BuildMenu(() => {
			play = Btn(MainMenuPanel, "Continue", MainMenuPanel.ContinueButton);
			quit = Btn(MainMenuPanel, "Quit", MainMenuPanel.QuitButton);
			MainMenuPanel.FirstSelectedObject = play.gameObject;
			settings = Child<BasePanel>(menu, "Settings", false);
			// The parent link is where back returns from the settings panel.
			settings.Parent = MainMenuPanel;
			subtitles = Child<Toggle>(settings, "Subtitles");
			settings.FirstSelectedObject = subtitles.gameObject;
			// The sprite swap follows the subtitles toggle and uses the On and Off images created
			// as its children.
			swap = Child<ToggleSpriteSwap>(settings, "Swap");
			swap.target = subtitles;
			Child<Image>(swap, "On");
			Child<Image>(swap, "Off");
			open = Btn(MainMenuPanel, "OpenSettings", () => MainMenuPanel.OpenPanel(settings));
		});
		Assert.True(MainMenuPanel.gameObject.activeSelf);
		Assert.True(Cursor.visible);

		Click(open);
		FrameLoop.Step(2);
		// Two frames after the click, settings must be shown and main hidden, subtitles selected,
		// and the Off image showing.
		Assert.Equal(new object[] { true, false, subtitles.gameObject, false, true }, new object[] { settings.gameObject.activeSelf,
			MainMenuPanel.gameObject.activeSelf, Selected, swap.On.enabled, swap.Off.enabled });
		Submit(subtitles);
		Assert.Equal(new[] { true, false }, new[] { swap.On.enabled, swap.Off.enabled });

		// Escape on a sub-panel must go back to the main panel and reselect Continue, without
		// pausing the game.
		Tap(KeyCode.Escape);
		Assert.Equal(new object[] { true, false, play.gameObject, false }, new object[] { MainMenuPanel.gameObject.activeSelf,
			settings.gameObject.activeSelf, Selected, GameManager.Instance.GamePaused });

		Click(quit);
		Assert.True(FrameLoop.quitRequested);
		// Continue must switch the type to Pause and load scene 1, with SceneIndex(31) as target,
		// not the splash index used by exit.
		Click(play);
		Assert.Equal(Menu.MenuTypes.Pause, Menu.MenuType);
		Assert.True(FrameLoop.RunUntil(() => Scene == 1, 2f));
		Assert.Equal(SceneHandler.SceneIndex(31), LoadingScreen.SceneBuildIndex);
		Assert.Equal("", Errors());
	}
}

public class MenuChapterTests : MenuWorld {
	[Fact]
	public void ChaptersShowInTheSubtitleLanguageAndOnlyUnlockedCheckpointsLoad() {
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.NOR;
		Save(11, 11);
		Menu.MenuType = Menu.MenuTypes.Main;
		Events();
		ChapterPanel panel = null;
		ScrollRect list = null;
		Build("Chapters", g => {
			ScrollRectHelper helper = g.AddComponent<ScrollRectHelper>(); // before the panel: awake when the panel opens
			panel = g.AddComponent<ChapterPanel>();
			panel.ContentHelper = helper;
			panel.SwapSource = g.AddComponent<AudioSource>();
			Child<Text>(panel, "textfield");
			panel.BlankSprite = new Sprite { name = "Blank" };
			// One icon per chapter button; the panel must build 31 buttons.
			panel.ChapterIcons = new Sprite[31];
			for (int i = 0; i < 31; i++) panel.ChapterIcons[i] = new Sprite { name = "Icon" + i };
			list = g.GetComponent<ScrollRect>();
			list.content = Child<RectTransform>(list, "Content");
			list.content.sizeDelta = new Vector2(100f, 600f);
			panel.Content = list.content.gameObject;
			panel.CheckpointPrefab = Prefab<CheckpointButton>("CheckpointButton", b => {
				b.Button = b.gameObject.AddComponent<Button>();
				b.EventTrigger = b.gameObject.AddComponent<EventTrigger>();
				Child<Text>(b, "Name");
				Child<Text>(b, "StageName");
				Child<Image>(b, "Icon");
			});
		});
		FrameLoop.Step();
		CheckpointButton[] buttons = panel.Content.GetComponentsInChildren<CheckpointButton>(true);
		Assert.Equal(31, buttons.Length);
		// Opened on chapter 0 with Norwegian text, the first button must be selected and button 2
		// hidden.
		Assert.Equal(new object[] { "Kapittel: 0", "Hytta", buttons[0].gameObject, false }, new object[] { panel.textfield.text,
			buttons[0].Name.text, Selected, buttons[2].gameObject.activeSelf });

		Tap(KeyCode.D);
		// One D press moves to chapter 1 and selects button 2. Button 3 must show its name and
		// icon, while button 4 must show "???" and the blank sprite.
		Assert.Equal(new object[] { "Kapittel: 1", buttons[2].gameObject, true, "Myrkstad", panel.ChapterIcons[3], "???", panel.BlankSprite },
			new object[] { panel.textfield.text, Selected, buttons[4].gameObject.activeSelf, buttons[3].Name.text, buttons[3].Icon.sprite,
			buttons[4].Name.text, buttons[4].Icon.sprite });
		Tap(KeyCode.A);
		Assert.Equal("Kapittel: 0", panel.textfield.text);
		// Holding the stick right for a single frame must also reach chapter 1. The list scrolls
		// to its top, and selecting button 4 scrolls it to the bottom.
		Input.SetJoystickAxis(0, 1f);
		FrameLoop.Step();
		Input.SetJoystickAxis(0, 0f);
		FrameLoop.Run(2f);
		Assert.Equal("Kapittel: 1", panel.textfield.text);
		Assert.Equal(1f, list.verticalNormalizedPosition, 0.05f);
		EventSystem.current.SetSelectedGameObject(buttons[4].gameObject);
		FrameLoop.Run(2f);
		Assert.Equal(0f, list.verticalNormalizedPosition, 0.05f);

		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.DEU;
		// Turning the panel off and on again picks up the new language, and reopening starts back
		// on chapter 0: one D press gives chapter 1 again.
		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
		Tap(KeyCode.D);
		Assert.Equal(new object[] { "Kapitel: 1", buttons[2].gameObject }, new object[] { panel.textfield.text, Selected });
		// The hidden-text button 4 must not load anything, while submitting button 3 must load
		// scene 1 with SceneIndex(11) as target.
		Click(buttons[4]);
		FrameLoop.Step(3);
		Assert.Equal(Menu.MenuTypes.Main, Menu.MenuType);
		Assert.Equal(0, Scene);
		Submit(buttons[3]);
		Assert.Equal(Menu.MenuTypes.Pause, Menu.MenuType);
		Assert.True(FrameLoop.RunUntil(() => Scene == 1, 2f));
		Assert.Equal(SceneHandler.SceneIndex(11), LoadingScreen.SceneBuildIndex);
		Assert.Equal("", Errors());
	}
}

public class MenuCollectionTests : MenuWorld {
	/// <summary>
	/// A scroll view with a 500-high content rect, so scroll positions have room to change.
	/// </summary>
	static ScrollRect Scroll(Component parent, string name) {
		ScrollRect scroll = Child<ScrollRect>(parent, name);
		scroll.content = Child<RectTransform>(scroll, "Content");
		scroll.content.sizeDelta = new Vector2(100f, 500f);
		return scroll;
	}

	/// <summary>
	/// Builds a group under the list's content, wired to the panel and the item prefab, with its id
	/// and hierarchy index.
	/// </summary>
	static CollectibleMenuGroup Group(CollectionPanel panel, int sid, int index, CollectibleMenuItem prefab) {
		CollectibleMenuGroup group = Child<CollectibleMenuGroup>(panel.buttonContainerHelper.GetComponent<ScrollRect>().content, "Group" + sid);
		group.EventTrigger = group.gameObject.AddComponent<EventTrigger>();
		group.selector = group.gameObject.AddComponent<Button>();
		Child<Text>(group, "titleText");
		group.SID = new StoryID { id = sid };
		group.hierarchyIndex = index;
		group.CollectionPanel = panel;
		group.MenuItemPrefab = prefab;
		return group;
	}

	[Fact]
	public void GroupsOpenAndUnlockedItemsShowTheirText() {
		SaveManager.ReadSaveFile().UnlockItem(39);
		GameManager.Instance.GamePaused = true;
		Events();
		CollectionPanel panel = null;
		SliderForScrollbar scroller = null;
		Build("Collection", g => {
			panel = g.AddComponent<CollectionPanel>();
			panel.collectionScrollRect = Scroll(panel, "TextScroll");
			// collectionScrollRect is set first, so Controls leaves it alone and only creates the
			// fields still null.
			Controls(panel);
			panel.NormalColor = Color.white;
			panel.HightlightedColor = Color.yellow;
			scroller = panel.scrollSlider.gameObject.AddComponent<SliderForScrollbar>();
			scroller.slider = panel.scrollSlider;
			scroller.slider.direction = Slider.Direction.TopToBottom;
			// Any slider change moves the text scroll through ChangeScrollPos.
			On(scroller.slider, v => scroller.ChangeScrollPos());
			scroller.scrollRect = panel.collectionScrollRect;
			panel.buttonContainerHelper = Scroll(panel, "List").gameObject.AddComponent<ScrollRectHelper>();
			CollectibleMenuItem prefab = Prefab<CollectibleMenuItem>("CollectibleItem", i => {
				i.EventTrigger = i.gameObject.AddComponent<EventTrigger>();
				i.Selectable = i.gameObject.AddComponent<Button>();
				Child<Text>(i, "Text");
			});
			// Two groups: id 1 at hierarchy index 0 and id 2 at index 3.
			panel.groups = new System.Collections.Generic.List<CollectibleMenuGroup> { Group(panel, 1, 0, prefab), Group(panel, 2, 3, prefab) };
		});
		FrameLoop.Step();
		CollectibleMenuGroup journal = panel.groups[0], villagers = panel.groups[1];
		Assert.Equal(panel.headerRestButton.gameObject, Selected);
		// Only group 1 has its title, and only its second item has text. Its items stay hidden
		// while the group is closed, and down from it leads straight to group 2.
		Assert.Equal(new[] { "Eriks Journal", "???" }, new[] { journal.titleText.text, villagers.titleText.text });
		Assert.Equal(new[] { "???", "Journal page 2" }, journal.items.ConvertAll(i => i.Text.text));
		Assert.False(journal.items[0].gameObject.activeSelf);
		Assert.Equal(villagers.selector, journal.selector.navigation.selectOnDown);

		// Opening the group must route navigation through its items: down from the group reaches
		// the first item, and up from group 2 reaches the last item.
		Submit(journal.selector);
		Assert.True(journal.items[0].gameObject.activeSelf);
		Assert.Equal(journal.items[0].Selectable, journal.selector.navigation.selectOnDown);
		Assert.Equal(journal.items[1].Selectable, villagers.selector.navigation.selectOnUp);
		Move(journal, MoveDirection.Down);
		Assert.Equal(journal.items[0].gameObject, Selected);
		FrameLoop.Run(2f);
		// With the first item selected, the list must settle at about 0.667 after two seconds.
		Assert.Equal(0.667f, panel.buttonContainerHelper.GetComponent<ScrollRect>().verticalNormalizedPosition, 0.01f);
		Submit(journal.items[0]);
		// The item with no text must leave the header empty.
		Assert.Equal("", panel.ContentHeader.text);
		Move(scroller, MoveDirection.Down);
		Move(scroller, MoveDirection.Down);
		// Two down moves on the scroll slider must bring the text to 0.8.
		Assert.Equal(0.8f, panel.collectionScrollRect.verticalNormalizedPosition, 0.001f);
		Submit(journal.items[1]);
		Assert.Equal(new[] { "Journal page 2", "The last page of Erik's journal." }, new[] { panel.ContentHeader.text, panel.Contentfield.text });
		// Choosing the page with text must fill header and body, and put the text back at the top
		// (1).
		Assert.Equal(1f, panel.collectionScrollRect.verticalNormalizedPosition, 0.001f);

		// Submitting the group again must close it and restore the direct link down to group 2.
		Submit(journal.selector);
		Assert.False(journal.items[0].gameObject.activeSelf);
		Assert.Equal(villagers.selector, journal.selector.navigation.selectOnDown);
		FrameLoop.Step();
		Assert.Equal("", Errors());
	}
}

public class MenuSettingsTests : MenuWorld {
	[Fact]
	public void TheGeneralPanelShowsTheSettingsChangesThemAndSavesOnClose() {
		GameSettings.Instance.CameraSensitivity = 1.05f;
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.DEU;
		CameraControl cam = BuildCamera(BuildPlayer(Vector3.zero), new Vector3(0, 2, -2));
		Events();
		GeneralPanel p = Build("General", g => {
			GeneralPanel q = g.AddComponent<GeneralPanel>();
			Controls(q);
			// All three sliders run from 0 to 10, the scale the asserts use.
			foreach (Slider s in new[] { q.Volume, q.CameraSense, q.Brightness }) s.maxValue = 10f;
			On(q.Volume, q.VolumeSlider); On(q.CameraSense, q.CameraSensitivitySlider); On(q.Brightness, q.BrightnessSlider);
			On(q.InvertVertAxis, q.ToggleInvertYAxis); On(q.Subtitles, q.ToggleSubtitles); On(q.audioNor, q.SetAudioLanguageNOR); On(q.subNor, q.SetSubtitleLanguageNOR);
		}).GetComponent<GeneralPanel>();
		// A sensitivity of 1.05 must show as 5 on the slider, next to a full volume slider and the
		// German subtitle toggle on.
		Assert.Equal(new object[] { 10f, 5f, 5f, true, false, true, true, false }, new object[] { p.Volume.value, (float)System.Math.Round(p.CameraSense.value, 3),
			p.Brightness.value, p.Subtitles.isOn, p.InvertVertAxis.isOn, p.audioEng.isOn, p.subGer.isOn, p.subEng.isOn });

		p.CameraSense.value = 10f;
		// The slider points 0, 5 and 10 give 0.1, 1.05 and 2.0, that is 0.1 + 0.19 per step.
		Assert.Equal(2f, GameSettings.Instance.CameraSensitivity, 0.001f);
		p.CameraSense.value = 0f;
		p.Volume.value = 4f;
		p.Brightness.value = 2f;
		// The four clicks flip subtitles and invert-Y and pick Norwegian audio and subtitles.
		// Volume 4 must give 0.4 on the listener, and the camera must take 0.1 and the inverted Y
		// at once.
		foreach (Toggle t in new[] { p.InvertVertAxis, p.Subtitles, p.audioNor, p.subNor }) Click(t);
		Assert.Equal(GameSettings.subtitleType.NOR, GameSettings.Instance.SubtitleLanguage);
		Assert.Equal(new object[] { 0.4f, 0.1f, true }, new object[] { AudioListener.volume, cam.inputSensitivity, cam.invertYMovement });

		// Closing the panel must save: after the cached instance is cleared by reflection,
		// reloading reads back the values set above.
		p.gameObject.SetActive(false);
		Set(typeof(GameSettings), "_instance", null);
		GameSettings s = GameSettings.Instance;
		Assert.Equal(new object[] { 0.4f, 0.1f, 0.2f, true, false, false, GameSettings.audioType.NOR, GameSettings.subtitleType.NOR }, new object[] {
			s.MasterVolume, s.CameraSensitivity, s.GameBrightness, s.InvertCameraY, s.InvertCameraX, s.DisplaySubtitles, s.AudioLanguage, s.SubtitleLanguage });
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheGraphicsPanelShowsChangesAndAppliesTheSettings() {
		GraphicSettings.Instance.ShadowDistance = 80f;
		Events();
		Button apply = null;
		GraphicsPanel p = Build("Graphics", g => {
			GraphicsPanel q = g.AddComponent<GraphicsPanel>();
			Controls(q);
			q.Resolution.wholeNumbers = true;
			q.ShadowDistance.maxValue = 150f;
			q.LODMultiplier.maxValue = 2f;
			On(q.Resolution, q.ResolutionSlider); On(q.ShadowDistance, q.ShadowDistanceSlider); On(q.LODMultiplier, q.LODMultiplierSlider);
			On(q.ShadowResLow, q.SetShadowResolutionLow); On(q.ShadowCascade2, q.SetShadowCascade2); On(q.TextureSamplingHalf, q.SetTextureSamplingHalf);
			On(q.Windowed, q.ToggleFullScreen); On(q.SSAO, q.ToggleSSAO); On(q.AA, q.ToggleAA);
			apply = Btn(q, "Apply", q.ApplySettings);
		}).GetComponent<GraphicsPanel>();
		string prefix = TextLanguageSupport.GetDescription(TextLanguageSupport.TextLabel.Resolution) + " : ";
		// Slider value 2 must read as 1920 x 1080 @ 60Hz and value 0 as 1280 x 720 @ 60Hz, after
		// the localized prefix.
		Assert.Equal(2f, p.Resolution.value);
		Assert.Equal(prefix + "1920 x 1080 @ 60Hz", p.resolutionDynamicField.text);
		Assert.Equal("shadow distance : 80", p.shadowDistanceDynamicField.text);
		Assert.True(p.ShadowResHigh.isOn && p.ShadowCascade4.isOn && p.TextureSamplingFull.isOn && p.VSync.isOn && p.SSAO.isOn);
		Assert.False(p.Windowed.isOn || p.ShadowResLow.isOn || p.AA.isOn);

		p.Resolution.value = 0f;
		Assert.Equal(prefix + "1280 x 720 @ 60Hz", p.resolutionDynamicField.text);
		p.ShadowDistance.value = 40f;
		Assert.Equal("shadow distance : 40", p.shadowDistanceDynamicField.text);
		p.LODMultiplier.value = 1.5f;
		foreach (Toggle t in new[] { p.ShadowResLow, p.ShadowCascade2, p.TextureSamplingHalf, p.Windowed, p.SSAO, p.AA }) Click(t);
		// The clicked toggles must flip the SSAO flag at once. Screen and quality settings are
		// only expected to change on Apply.
		Assert.False(GraphicSettings.Instance.UseSSAO);
		Click(apply);
		Assert.Equal(new object[] { 1280, false, 40f, ShadowResolution.Low, 2, 1, 1.5f, 4 }, new object[] { Screen.width, Screen.fullScreen,
			QualitySettings.shadowDistance, QualitySettings.shadowResolution, QualitySettings.shadowCascades, QualitySettings.masterTextureLimit,
			QualitySettings.lodBias, QualitySettings.antiAliasing });

		// Closing the panel must apply a new shadow distance of 120 and save it. LoadGraphicsFile
		// must read back 120, resolution index 0 and LOD 1.5.
		p.ShadowDistance.value = 120f;
		p.gameObject.SetActive(false);
		Assert.Equal(120f, QualitySettings.shadowDistance);
		GraphicSettings.LoadGraphicsFile();
		Assert.Equal(new object[] { 120f, 0, 1.5f }, new object[] { GraphicSettings.Instance.ShadowDistance, GraphicSettings.Instance.ResolutionIndex, GraphicSettings.Instance.LodMultiplier });
		Assert.Equal("", Errors());
	}
}

public class MenuHandlerTests : MenuWorld {
	[Fact]
	public void OlderHandlersOpenMenusWithTheirFirstControlGoBackResumeAndExit() {
		Input.joystickNames = new[] { "Gamepad" };
		Save(34, 31);
		Events();
		MainMenuHandler main = null;
		SettingsMenuHandler settings = null;
		GraphicSettingsHandler graphics = null;
		PauseMenuHandler pause = null;
		Button open = null, exitGame = null, toGraphics = null, low = null, apply = null, back = null, resume = null, exitPause = null;
		Build("Menus", g => {
			// The parent is a Transform, which has no field of these names, so these children are
			// just created and not assigned.
			main = Child<MainMenuHandler>(g.transform, "Main");
			settings = Child<SettingsMenuHandler>(g.transform, "Settings", false);
			graphics = Child<GraphicSettingsHandler>(g.transform, "Graphics", false);
			pause = Child<PauseMenuHandler>(g.transform, "Pause", false);
			open = Btn(main, "OpenSettings", () => main.OpenMenu(settings));
			exitGame = Btn(main, "Exit", main.ExitGameButton);
			// This button cannot be used, and opening settings must select the Graphics button
			// after it.
			Child<Button>(settings, "Disabled").interactable = false;
			toGraphics = Btn(settings, "Graphics", () => settings.OpenMenu(graphics));
			back = Btn(settings, "Back", () => settings.CloseThisMenu(true));
			Child<RectTransform>(graphics, "contentPanel");
			graphics.resolutionButtonPrefab = Prefab<ResolutionButtonInfo>("ResolutionButton", r => {
				r.button = r.gameObject.AddComponent<Button>();
				Child<Text>(r, "textField");
			}).gameObject;
			low = Btn(graphics, "Low", graphics.SetGraphicsQualityLow);
			apply = Btn(graphics, "Apply", graphics.ApplySettings);
			resume = Btn(pause, "Resume", pause.ResumeButton);
			exitPause = Btn(pause, "Exit", pause.ExitButton);
		});

		Click(open);
		// Opening settings must hide main, select Graphics and record main as its parent.
		Assert.Equal(new object[] { true, false, toGraphics.gameObject, main }, new object[] { settings.gameObject.activeSelf, main.gameObject.activeSelf,
			Selected, settings.parent });
		Click(toGraphics);
		// One button must exist per screen resolution. The second reads 1600 x 900, the first is
		// selected, and settings is hidden.
		ResolutionButtonInfo[] buttons = graphics.contentPanel.GetComponentsInChildren<ResolutionButtonInfo>();
		Assert.Equal(Screen.resolutions.Length, buttons.Length);
		Assert.Equal(new object[] { "1600 x 900", buttons[0].gameObject, false }, new object[] { buttons[1].textField.text, Selected, settings.gameObject.activeSelf });
		EventSystem.current.SetSelectedGameObject(buttons[1].gameObject);
		Click(buttons[1]);
		Click(low);
		Click(apply);
		// The chosen resolution and low quality must apply only on Apply: index 1, width 1600 and
		// quality level 0.
		Assert.Equal(new[] { 1, 1600, 0 }, new[] { GraphicSettings.Instance.ResolutionIndex, Screen.width, QualitySettings.GetQualityLevel() });
		graphics.CloseThisMenu(true);
		Click(toGraphics);
		// Reopening graphics must not add a second set of resolution buttons.
		Assert.Equal(buttons.Length, graphics.contentPanel.GetComponentsInChildren<ResolutionButtonInfo>().Length);
		graphics.CloseThisMenu(true);
		// Closing graphics must return the selection to the button that opened it.
		Assert.Equal(toGraphics.gameObject, Selected);
		Click(back);
		Assert.Equal(new object[] { true, false, false, open.gameObject }, new object[] { main.gameObject.activeSelf, settings.gameObject.activeSelf,
			graphics.gameObject.activeSelf, Selected });
		Click(exitGame);
		Assert.True(FrameLoop.quitRequested);

		GameManager.Instance.GamePaused = true;
		pause.OpenThisMenu();
		Click(resume);
		// Resume from the pause handler must unpause the game, hide the cursor and close the menu.
		Assert.Equal(new[] { false, false, false }, new[] { GameManager.Instance.GamePaused, Cursor.visible, pause.gameObject.activeSelf });
		pause.OpenThisMenu();
		Click(exitPause);
		FrameLoop.Step();
		Assert.Equal(1, Scene);
		Assert.Equal(SceneHandler.SplashSceneIndex(31), LoadingScreen.SceneBuildIndex);
		Assert.Equal("", Errors());
	}
}

public class MenuLabelTests : MenuWorld {
	static Text Label(Component parent, TextLanguageSupport.TextLabel label, TextLanguageSupport.StringType type) {
		// The child is named after the label. Type picks the casing: INSTILLINGER comes out upper,
		// avslutt lower.
		TextLanguageSupport l = Child<TextLanguageSupport>(parent, label.ToString());
		l.Label = label;
		l.Type = type;
		return l.GetComponent<Text>();
	}

	[Fact]
	public void LabelsFollowTheLanguageAndTheLastInputDevice() {
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.NOR;
		Sprite pad = new Sprite { name = "Pad" }, keys = new Sprite { name = "Keys" };
		Text settings = null, quit = null, device = null, torch = null, lamp = null;
		Image image = null;
		Animator animator = null;
		// A menu with an inactive pause panel is built first, alongside the labels.
		Build("Menu", g => {
			Menu menu = g.AddComponent<Menu>();
			Child<PausePanel>(menu, "PausePanel", false);
		});
		Build("Hud", g => {
			settings = Label(g.transform, TextLanguageSupport.TextLabel.Settings, TextLanguageSupport.StringType.upper);
			quit = Label(g.transform, TextLanguageSupport.TextLabel.Quit, TextLanguageSupport.StringType.lower);
			torch = Label(g.transform, TextLanguageSupport.TextLabel.TorchTutorialKeyboard, TextLanguageSupport.StringType.None);
			lamp = Label(g.transform, TextLanguageSupport.TextLabel.FlashlightTutorialGamepad, TextLanguageSupport.StringType.None);
			device = Child<TextDeviceDependant>(g.transform, "Device").GetComponent<Text>();
			image = Child<Image>(g.transform, "Icon");
			image.gameObject.AddComponent<ImageDeviceDependant>().Default = new ImageDeviceDependant.SpritePair { gamepad = pad, keyboard = keys };
			animator = Child<Animator>(g.transform, "Prompt");
			animator.gameObject.AddComponent<KS_AnimatorSetInputDevice>();
		});
		FrameLoop.Step();
		Assert.Equal(new object[] { "INSTILLINGER", "avslutt", "redd Espen", "键盘", keys }, new object[] { settings.text, quit.text,
			InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.SAVE_ESPEN), device.text, image.sprite });

		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.DEU;
		// After the language change the labels must show German right away, without a frame being
		// stepped.
		Assert.Equal(new[] { "EINSTELLUNGEN", "beenden", "Espen retten" }, new[] { settings.text, quit.text,
			InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.SAVE_ESPEN) });
		Assert.Equal(new[] { "drücken sie E zum schwenken die fackel", "drücken sie RECHTER STICK für taschenlampe" }, new[] { torch.text, lamp.text });

		// The stick held down for one frame must switch text, sprite and the InputDevice animator
		// value to the gamepad (1). A W tap must switch them all back (0).
		Input.SetJoystickAxis(1, -1f);
		FrameLoop.Step();
		Assert.Equal(new object[] { "手柄", pad, 1 }, new object[] { device.text, image.sprite, animator.GetInteger("InputDevice") });
		Input.SetJoystickAxis(1, 0f);
		Tap(KeyCode.W);
		Assert.Equal(new object[] { "键盘", keys, 0 }, new object[] { device.text, image.sprite, animator.GetInteger("InputDevice") });
		Assert.Equal("", Errors());
	}
}

public class MenuCreditsTests : MenuWorld {
	[Fact]
	public void TheCreditsUnlockTheLastItemsScrollWithTheMusicThenGoToTheSplash() {
		Save(90, 90);
		SteamManagerInScene();
		FrameLoop.Step();
		AudioSource music = null;
		ScrollRect scroll = null;
		Build("Credits", g => {
			MusicAutoScroll credits = g.AddComponent<MusicAutoScroll>();
			scroll = g.GetComponent<ScrollRect>();
			scroll.content = Child<RectTransform>(scroll, "Names");
			scroll.content.sizeDelta = new Vector2(100f, 2000f);
			credits.backgroundMusic = music = g.AddComponent<AudioSource>();
			// The clip holds 44100 × 8 samples at 44100 Hz, 8 seconds of stereo.
			music.clip = AudioClip.Create("Credits", 44100 * 8, 2, 44100, false);
			music.playOnAwake = false;
			credits.mainCreditsDuration = 4f;
			credits.endDelay = 2f;
		});
		// Clearing the cache by reflection and reading the file again must show both items
		// unlocked by the credits.
		Set(typeof(SaveManager), "_saveFileInMemory", null);
		SaveManager.SaveFile save = SaveManager.ReadSaveFile();
		Assert.True(save.IsItemUnlocked(39) && save.IsItemUnlocked(42));
		Assert.Contains("Log: Collectibles found: 2 / 5", FrameLoop.log);
		FrameLoop.Step();
		Assert.True(music.isPlaying);
		// Once the music starts, the names must sit at the top.
		Assert.Equal(1f, scroll.verticalNormalizedPosition, 0.01f);
		FrameLoop.Run(4f);
		// The scroll must reach 0.75 after 4 seconds and 0 after 10, while the scene stays 0.
		Assert.Equal(0.75f, scroll.verticalNormalizedPosition, 0.01f);
		Assert.True(music.isPlaying);
		FrameLoop.Run(6f);
		Assert.Equal(0f, scroll.verticalNormalizedPosition, 0.01f);
		Assert.Equal(0, Scene);
		// 2.5 more seconds, past the 2-second end delay, must load scene 1 with the splash index
		// for 90 as target.
		FrameLoop.Run(2.5f);
		Assert.Equal(1, Scene);
		Assert.Equal(SceneHandler.SplashSceneIndex(90), LoadingScreen.SceneBuildIndex);
		Assert.Contains("COMPLETE_STAGE5", Steamworks.SteamUserStats.StoredAchievements);
		Assert.Equal(6, Steamworks.SteamUserStats.StoredStats["chapter_complete"]);
		Assert.Equal("", Errors());
	}
}

public class MenuTutorialTests : MenuWorld {
	static TutorialGUI Hint(Component canvas, string name, PlayerInput.Buttons button, float time) {
		// Each hint is 200 wide, slides for 0.5 seconds, and times out after the given seconds.
		TutorialGUI hint = Child<TutorialGUI>(canvas, name);
		(hint.transform as RectTransform).sizeDelta = new Vector2(200f, 50f);
		hint.buttons = new[] { button };
		hint.SlideDuration = 0.5f;
		hint.MaxOnScreenDuration = time;
		return hint;
	}

	[Fact]
	public void HintsSlideInOneAtATimeAndOutOnTheirButtonOrTimeOut() {
		TutorialGUI sneak = null, run = null;
		Build("Canvas", g => {
			RectTransform canvas = g.AddComponent<RectTransform>();
			canvas.sizeDelta = new Vector2(800f, 600f);
			sneak = Hint(canvas, "SneakHint", PlayerInput.Buttons.GAME_SNEAK, 10f);
			run = Hint(canvas, "RunHint", PlayerInput.Buttons.GAME_SPRINT, 1f);
		});
		RectTransform a = sneak.transform as RectTransform, b = run.transform as RectTransform;
		FrameLoop.Step();
		sneak.gameObject.SendMessage("Activate");
		run.gameObject.SendMessage("Activate");
		FrameLoop.Run(0.7f);
		// Both hints are activated, but only the first may slide in: sneak at 200 and run still at
		// 0.
		Assert.Equal(new[] { 200f, 0f }, new[] { a.anchoredPosition.x, b.anchoredPosition.x });
		FrameLoop.Run(2f);
		Assert.Equal(200f, a.anchoredPosition.x);

		// The sneak button must slide its hint out. The run hint then comes in, and its 1-second
		// limit must slide it out again, leaving the static queue empty.
		Tap(KeyCode.LeftControl);
		FrameLoop.Run(0.7f);
		Assert.Equal(0f, a.anchoredPosition.x);
		FrameLoop.Run(0.7f);
		Assert.Equal(200f, b.anchoredPosition.x);
		FrameLoop.Run(1.7f);
		Assert.Equal(0f, b.anchoredPosition.x);
		Assert.Empty((System.Collections.IList)Get(typeof(TutorialGUI), "tutorialQueue"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void TheSneakTutorialPlaysItsFailureOnceWhenThePlayerIsSeenLongEnough() {
		// The player starts 20 behind on the player layer, and the failure cutscene must stay
		// inactive there.
		Player player = Build("Player", new Vector3(0f, 0f, -20f), g => { g.layer = LayersAndTags.Player_Layer; g.AddComponent<Player>(); }).GetComponent<Player>();
		Cutscene failure = null;
		Build("Troll", g => {
			SneakTutorial sneak = g.AddComponent<SneakTutorial>();
			sneak.Player = player;
			// Naming the child failure fills the tutorial's failure field through Child; its
			// duration is half a second.
			Child<Cutscene>(sneak, "failure").Duration = 0.5f;
			failure = sneak.failure;
		});
		FrameLoop.Run(3f);
		Assert.Equal(Cutscene.CutsceneState.Inactive, failure.State);
		player.transform.position = new Vector3(0f, 0f, 3f);
		// Moved to z=3, the player must start the failure within a second, and three seconds later
		// it must be inactive again.
		Assert.True(FrameLoop.RunUntil(() => failure.State == Cutscene.CutsceneState.Playing, 1f));
		FrameLoop.Run(3f);
		Assert.Equal(Cutscene.CutsceneState.Inactive, failure.State);
		Assert.Equal("", Errors());
	}
}
