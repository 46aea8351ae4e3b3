// The jobs the rest stands on: the save file, PlayerInput through the stand-in's input, the FSM runtime, a geometry helper.
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveFileTests : World {
	[Fact]
	public void ProgressComesBackFromTheFileAfterTheCacheIsDropped() {
		// The first read must create the save file in the data path.
		SaveManager.SaveFile save = SaveManager.ReadSaveFile();
		Assert.True(File.Exists(Path.Combine(dataPath, "Savefile.json")));
		save.Progression = 23;
		save.Current = 21;
		save.Deaths = 4;
		save.UnlockItem(13);
		SaveManager.WriteSaveFile(save);

		// Clearing the cached save by reflection makes the next read come from the file, so
		// NotSame proves that a new object was loaded.
		Set(typeof(SaveManager), "_saveFileInMemory", null);
		SaveManager.SaveFile again = SaveManager.ReadSaveFile();
		Assert.NotSame(save, again);
		Assert.Equal(new[] { 23, 21, 4 }, new[] { again.Progression, again.Current, again.Deaths });
		Assert.True(again.IsItemUnlocked(13));
		// Only item 13 was unlocked; item 12 stays locked to show that unlocks do not spill over.
		Assert.False(again.IsItemUnlocked(12));
	}

	[Fact]
	public void AnUnreadableFileGivesAFreshSave() {
		// Truncated JSON must yield a new save with Progression 0 and an error in the log, instead
		// of throwing.
		File.WriteAllText(Path.Combine(dataPath, "Savefile.json"), "{ \"Progression\": ");
		SaveManager.SaveFile save = SaveManager.ReadSaveFile();
		Assert.Equal(0, save.Progression);
		Assert.Contains(FrameLoop.log, l => l.StartsWith("Error"));
	}
}

public class PlayerInputTests : World {
	[Fact]
	public void AHeldKeyIsDownOnItsFirstFrameHeldAfterAndUpOnRelease() {
		// E held and then released shows the three stages on GAME_INTERACT: down only on the first
		// frame, held after that, and up on the release frame.
		Hold(KeyCode.E);
		FrameLoop.Step();
		Assert.True(PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT));
		FrameLoop.Step();
		Assert.False(PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT));
		Assert.True(PlayerInput.GetButton(PlayerInput.Buttons.GAME_INTERACT));
		Hold(KeyCode.E, false);
		FrameLoop.Step();
		Assert.True(PlayerInput.GetButtonUp(PlayerInput.Buttons.GAME_INTERACT));
		Assert.False(PlayerInput.GetButton(PlayerInput.Buttons.GAME_INTERACT));
	}

	[Fact]
	public void AStickMovedPastTheKeyboardSwitchesToTheGamepadAndMovementIsClamped() {
		Input.SetJoystickAxis(0, 1f);
		Input.SetJoystickAxis(1, 1f);
		FrameLoop.Step();
		// The returned value is discarded; the device is checked right after this read of the
		// stick.
		PlayerInput.GetValue(PlayerInput.Buttons.MENU_LEFT_RIGHT);
		Assert.Equal(PlayerInput.Devices.GAMEPAD, PlayerInput.lastInputDevice);
		Vector2 move = PlayerInput.ProcessMovementInput();
		// The stick at (1,1) has length √2. Movement must be scaled to length 1 with x and y
		// equal, about 0.707 each.
		Assert.Equal(1f, move.magnitude, 3);
		Assert.Equal(move.x, move.y, 3);
	}
}

public class StateMachineTests : World {
	/// <summary>
	/// Counts enter, update and exit calls so the tests can see what the machine ran, and how
	/// often.
	/// </summary>
	class CountingState : FSMState {
		public int enters, updates, exits;
		public CountingState(FSMMachine fsm, string name) : base(fsm) { stateName = name; }
		protected override IEnumerator EnterStateCoroutine() { enters++; yield break; }
		protected override void StateUpdate() { updates++; }
		protected override IEnumerator ExitStateCoroutine() { exits++; yield break; }
	}

	[Fact]
	public void TheFirstStateRunsUntilTheCheckTurnsTrueThenTheSecondIsEntered() {
		FSMMachine fsm = Build("Machine", g => g.AddComponent<FSMMachine>()).GetComponent<FSMMachine>();
		var first = new CountingState(fsm, "First");
		var second = new CountingState(fsm, "Second");
		bool check = false;
		// The transition fires when the check delegate returns true; the check captures the local
		// bool.
		new FSMTransition(fsm, first, second, false).SetDelegates(null, () => check);
		fsm.StartMachine();

		FrameLoop.Run(2f);
		Assert.Same(first, fsm.currentState);
		Assert.Equal(1, first.enters);
		// Two seconds give more than ten updates to the first state, with no enter on the second.
		Assert.True(first.updates > 10);
		Assert.Equal(0, second.enters);

		check = true;
		// Three frames after the check turns true, the first state must have exited once and the
		// second must have entered once.
		FrameLoop.Step(3);
		Assert.Same(second, fsm.currentState);
		Assert.Equal(1, first.exits);
		Assert.Equal(1, second.enters);
	}

	[Fact]
	public void AnEmptyGroupFallsBackToTheFirstStateUnderTheDefaultGroup() {
		FSMMachine fsm = Build("Machine", g => g.AddComponent<FSMMachine>()).GetComponent<FSMMachine>();
		// calm contains idle and idle contains rest, while empty holds no state. Leaving rest for
		// empty must land back on rest.
		var calm = new FSMStateGroup(fsm, "Calm");
		var idle = new FSMStateGroup(fsm, "Idle");
		var rest = new CountingState(fsm, "Rest");
		var empty = new FSMStateGroup(fsm, "Empty");
		idle.SetParentGroup(calm);
		rest.SetParentGroup(idle);
		bool leave = false;
		// The delegate returns true once and clears leave, so the transition fires a single time.
		new FSMTransition(fsm, rest, empty, false).SetDelegates(null, () => { bool go = leave; leave = false; return go; });
		fsm.StartMachine();
		FrameLoop.Run(2f);
		Assert.Same(rest, fsm.currentState);

		leave = true;
		FrameLoop.Run(2f);
		Assert.Same(rest, fsm.currentState);
		// Rest is entered twice, at start and on the fallback, and exited once, while exactly one
		// transition stays relevant.
		Assert.Equal(new[] { 2, 1 }, new[] { rest.enters, rest.exits });
		Assert.Single(fsm.relevantTransitions);
	}
}

public class UtilitiesTests {
	[Fact]
	public void TwoSegmentsMeetOnlyWhereBothReachAndParallelOnesNever() {
		// Read as a start and an offset, (5,-5) plus half of (0,10) is (5,0), the asserted meeting
		// point.
		Assert.Equal(new Vector2(5, 0), TUtilities.OverlapPointOfTwoLineSegments(Vector2.zero, new Vector2(10, 0), new Vector2(5, -5), new Vector2(0, 10)));
		// The lines cross at (6, 0), past the second segment's end, though its start lies over the first segment.
		Assert.Equal(Vector2.zero, TUtilities.OverlapPointOfTwoLineSegments(Vector2.zero, new Vector2(10, 0), new Vector2(1, 5), new Vector2(2, -2)));
		// A line at y=1 parallel to the first never meets it, which gives Vector2.zero.
		Assert.Equal(Vector2.zero, TUtilities.OverlapPointOfTwoLineSegments(Vector2.zero, new Vector2(10, 0), new Vector2(0, 1), new Vector2(10, 0)));
		// An overlapping segment on the same line also gives Vector2.zero, so parallel segments
		// never return a point.
		Assert.Equal(Vector2.zero, TUtilities.OverlapPointOfTwoLineSegments(Vector2.zero, new Vector2(10, 0), new Vector2(2, 0), new Vector2(3, 0)));
	}
}
