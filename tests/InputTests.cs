/*
 * Drives the input system through a MonoDroid activity the way Android would, and checks the
 * states the game reads on each tick. Most tests start the engine with StartGame, whose game code
 * records each changed snapshot string in seen. Send dispatches events and waits until a given
 * snapshot appears, and QuitGame stops the engine and returns the snapshots after the first one.
 * The last three tests start and quit the engine once, then alternate Dispatch and input.Run
 * themselves, so each list of events lands in exactly one tick. Dispose resets merging and removes
 * the devices the tests add, so each test starts alike.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Hardware;
using Android.OS;
using Android.Views;
using BralaVan;
using BralaVan.Dynamic;
using Delta.InputSystem;
using Delta.InputSystem.Buttons;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using Xunit;

namespace Delta.Tests
{
	/// <summary>
	/// Events go to the activity as Android gives them. The display is 800x480, so a pixel (x, y)
	/// is (x / 800, 0.2 + y / 800) in quadratic space.
	/// </summary>
	public class InputTests : IDisposable
	{
		/// <summary>
		/// Ids for devices the tests register themselves. Dispose removes each of them, and
		/// MorePadIds too, whether or not a test added it.
		/// </summary>
		private const int PadId = 5, OtherPadId = 6, MouseId = 7, RemoteId = 8;
		/// <summary>
		/// Three more pads, used only to push the pad count past the four pad slots.
		/// </summary>
		private static readonly int[] MorePadIds = { 9, 10, 11 };
		/// <summary>
		/// Snapshot strings from the game's ticks, one per change. A tick that looks like the one
		/// before adds nothing, so the asserted lists show only transitions.
		/// </summary>
		private readonly List<string> seen = new List<string>();
		private MonoDroidActivity activity;

		/// <summary>
		/// Ends an engine a failed test left running and takes the test's devices away.
		/// </summary>
		public void Dispose()
		{
			// A failed assertion can leave the engine running; quitting it here keeps the next
			// test from starting a second one.
			if (Application.IsRunning)
				QuitGame();
			Input.MergeGamePadInput = false;
			foreach (int id in new[] { PadId, OtherPadId, MouseId, RemoteId }.Concat(MorePadIds))
				InputDevice.RemoveDevice(id);
			// The check skips the reload when GamePad is null; otherwise the reload lets it take
			// in the pads just removed.
			if (Input.GamePad != null)
				Input.GamePad.Reload();
		}

		#region Helpers
		/// <summary>
		/// Starts the engine through the activity; the game's code, which runs each tick after
		/// Input, adds what look shows to seen when it changed.
		/// </summary>
		private void StartGame(Func<string> look)
		{
			// Run is set before Start so the first tick already records a snapshot; Init is
			// cleared so nothing set by another test runs at start.
			TestGame.Init = null;
			TestGame.Run = () =>
			{
				string now = look();
				// The lock guards seen between the game's tick code and the test's RunUntil
				// checks.
				lock (seen)
					if (seen.Count == 0 || seen[seen.Count - 1] != now)
						seen.Add(now);
			};
			activity = AndroidHost.Start();
			MonoDroidActivity.OurGameView.CreateSurface();
			// Waits for the first snapshot, the starting state that QuitGame later skips.
			Assert.True(AndroidHost.RunUntil(() => { lock (seen) return seen.Count > 0; }));
		}

		/// <summary>
		/// Does what the host does (gives events, sensor values, ...) and waits until the game saw
		/// expected.
		/// </summary>
		private void Send(string expected, Action host)
		{
			int from;
			// The count is taken before host() runs, so a matching snapshot from an earlier step
			// cannot end the wait. On failure the message lists every snapshot.
			lock (seen)
				from = seen.Count;
			host();
			Assert.True(AndroidHost.RunUntil(() => { lock (seen) return seen.IndexOf(expected, from) >= 0; }),
				string.Join(" / ", seen));
		}

		private void Send(string expected, params InputEvent[] events)
		{
			Send(expected, () => Dispatch(events));
		}

		/// <summary>
		/// As Android: keys go to DispatchKeyEvent, pointer events (touch screen, mouse buttons) to
		/// DispatchTouchEvent, hovering, scrolling and joysticks to DispatchGenericMotionEvent.
		/// </summary>
		private void Dispatch(params InputEvent[] events)
		{
			// Action values below HoverMove are Down, Up, Move, Cancel, Outside, PointerDown and
			// PointerUp, which are pointer contacts. A mouse HoverMove or Scroll therefore goes to
			// DispatchGenericMotionEvent, even though the mouse is a pointer source.
			foreach (InputEvent e in events)
				if (e is KeyEvent)
					activity.DispatchKeyEvent((KeyEvent)e);
				else if ((e.Source & InputSourceType.ClassPointer) != 0 &&
					((MotionEvent)e).ActionMasked < MotionEventActions.HoverMove)
					activity.DispatchTouchEvent((MotionEvent)e);
				else
					activity.DispatchGenericMotionEvent((MotionEvent)e);
		}

		/// <summary>
		/// What the game saw after the state it started with.
		/// </summary>
		private string[] QuitGame()
		{
			Application.Quit();
			// IsFinishing turning true shows that the engine's quit reached the activity.
			Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));
			// Skip(1) drops the snapshot that StartGame waited for.
			lock (seen)
				return seen.Skip(1).ToArray();
		}

		/// <summary>
		/// For the tests that tick Input themselves: the engine starts once (so Input and the
		/// window are there) and quits.
		/// </summary>
		private Input StartAndQuit()
		{
			StartGame(() => "");
			QuitGame();
			// The callers tick this Input with Run themselves, after Dispatch, so each event array
			// belongs to exactly one tick.
			return Factory.Create<Input>();
		}

		private static MotionEvent Motion(int deviceId, MotionEventActions action,
			MotionEventButtonState buttons, int[] ids, params MotionEvent.PointerCoords[] coords)
		{
			// Uses the Obtain overload that takes pointer ids. Down time is 0, x and y precision
			// are 1, and edge flags and flags are 0. The source comes from the registered device,
			// so the activity sees which kind of device sent the event.
			MotionEvent e = MotionEvent.Obtain(0, SystemClock.UptimeMillis(), action, ids.Length, ids, coords,
				MetaKeyStates.None, 1, 1, deviceId, 0, InputDevice.GetDevice(deviceId).Sources, 0);
			// That overload takes no button state, so mouse buttons are set afterwards.
			e.ButtonState = buttons;
			return e;
		}

		/// <summary>
		/// A touch screen event with the pointers (id, x, y, id, x, y, ...); for a pointer going
		/// down or up, index is its place among them.
		/// </summary>
		private static MotionEvent Touch(MotionEventActions action, int index, params float[] pointers)
		{
			int count = pointers.Length / 3;
			var ids = new int[count];
			var coords = new MotionEvent.PointerCoords[count];
			for (int i = 0; i < count; i++)
			{
				ids[i] = (int)pointers[i * 3];
				coords[i] = new MotionEvent.PointerCoords { X = pointers[i * 3 + 1], Y = pointers[i * 3 + 2] };
			}
			// Android keeps the pointer index in the action's bits from 8 up. PointerDown with
			// index 1 becomes PointerDown | 0x100, and ActionMasked strips the index again.
			return Motion(InputDevice.TouchscreenId, (MotionEventActions)((int)action | index << 8), 0, ids, coords);
		}

		private static MotionEvent Mouse(MotionEventActions action, MotionEventButtonState buttons,
			float x, float y, float scroll = 0)
		{
			var coords = new MotionEvent.PointerCoords { X = x, Y = y };
			// Vscroll is set even when it is 0, so every mouse event carries a wheel value.
			coords.SetAxisValue(Axis.Vscroll, scroll);
			return Motion(MouseId, action, buttons, new[] { 0 }, coords);
		}

		/// <summary>
		/// A joystick move of the pad with these axis values.
		/// </summary>
		private static MotionEvent Sticks(int deviceId, params (Axis axis, float value)[] axes)
		{
			var coords = new MotionEvent.PointerCoords();
			foreach (var (axis, value) in axes)
				coords.SetAxisValue(axis, value);
			// Axes that are not given stay 0, so Sticks(deviceId) alone recenters the sticks and
			// releases the triggers.
			return Motion(deviceId, MotionEventActions.Move, 0, new[] { 0 }, coords);
		}

		private static KeyEvent Key(int deviceId, KeyEventActions action, Keycode code, int repeat = 0)
		{
			// Scan code and flags are 0. A repeat above 0 marks an auto-repeat of a held key.
			return new KeyEvent(0, SystemClock.UptimeMillis(), action, code, repeat, MetaKeyStates.None,
				deviceId, 0, 0, InputDevice.GetDevice(deviceId).Sources);
		}

		private static KeyEvent Down(int deviceId, Keycode code)
		{
			return Key(deviceId, KeyEventActions.Down, code);
		}

		private static KeyEvent Up(int deviceId, Keycode code)
		{
			return Key(deviceId, KeyEventActions.Up, code);
		}

		private static void AddPads(params int[] ids)
		{
			foreach (int id in ids)
				InputDevice.AddDevice(new InputDevice(id, "pad" + id, InputSourceType.Gamepad | InputSourceType.Joystick,
					InputKeyboardType.NonAlphabetic));
			Input.GamePad.Reload();
		}

		private static void RemovePads(params int[] ids)
		{
			foreach (int id in ids)
				InputDevice.RemoveDevice(id);
			Input.GamePad.Reload();
		}

		/// <summary>
		/// The alias members make the enum's own names ambiguous.
		/// </summary>
		private static string S(InputState state)
		{
			return state == InputState.Pressed ? "pressed" : state == InputState.Down ? "down" :
				state == InputState.Released ? "released" : "none";
		}

		private static string P(Point point)
		{
			return F(point.X) + "," + F(point.Y);
		}

		private static string F(float value)
		{
			// At most three decimals and no trailing zeros: 0.35f shows as 0.35 and 1f as 1. The
			// invariant culture keeps a decimal comma from clashing with the comma that P puts
			// between X and Y.
			return value.ToString("0.###", CultureInfo.InvariantCulture);
		}

		private static string Touches()
		{
			// One entry per active touch, such as 0 down 0.25,0.35 from 0.5,0.5 for a finger that
			// moved this tick. With no touches the result is empty.
			return string.Join(" | ", Input.Touch.ActiveButtons.Select(touch => touch.Id + " " + S(touch.InputState) +
				" " + P(touch.Position) + (touch.LastFramePosition != touch.Position ? " from " + P(touch.LastFramePosition) : "")));
		}
		#endregion

		[Fact]
		public void TouchEventsOfOneAndTwoPointersGiveTouchesInQuadraticSpace()
		{
			StartGame(Touches);

			// Pixel (400, 240) maps to (400 / 800, 0.2 + 240 / 800) = (0.5, 0.5). (200, 120) gives
			// (0.25, 0.35), and the corners (0, 0) and (800, 480) give (0, 0.2) and (1, 0.8).
			Send("0 down 0.5,0.5", Touch(MotionEventActions.Down, 0, 0, 400, 240));
			Send("0 down 0.25,0.35", Touch(MotionEventActions.Move, 0, 0, 200, 120));
			Send("0 down 0.25,0.35 | 1 down 0.75,0.65", Touch(MotionEventActions.PointerDown, 1, 0, 200, 120, 1, 600, 360));
			Send("0 down 0,0.2 | 1 down 1,0.8", Touch(MotionEventActions.Move, 0, 0, 0, 0, 1, 800, 480));
			Send("1 down 1,0.8", Touch(MotionEventActions.PointerUp, 0, 0, 0, 0, 1, 800, 480));
			Send("", Touch(MotionEventActions.Up, 0, 1, 800, 480));

			// Each change shows as a pressed or moved tick followed by a settled down tick. A
			// lifted pointer stays for one tick as released before it leaves ActiveButtons.
			Assert.Equal(new[]
			{
				"0 pressed 0.5,0.5", "0 down 0.5,0.5",
				"0 down 0.25,0.35 from 0.5,0.5", "0 down 0.25,0.35",
				"0 down 0.25,0.35 | 1 pressed 0.75,0.65", "0 down 0.25,0.35 | 1 down 0.75,0.65",
				"0 down 0,0.2 from 0.25,0.35 | 1 down 1,0.8 from 0.75,0.65", "0 down 0,0.2 | 1 down 1,0.8",
				"0 released 0,0.2 | 1 down 1,0.8", "1 down 1,0.8",
				"1 released 1,0.8", "",
			}, QuitGame());
		}

		[Fact]
		public void MouseEventsGiveButtonsPositionAndScrollWheel()
		{
			InputDevice.AddDevice(new InputDevice(MouseId, "mouse", InputSourceType.Mouse, InputKeyboardType.None));
			StartGame(() => S(Input.Mouse.GetState(MouseButton.Left)) + " " + S(Input.Mouse.GetState(MouseButton.Right)) +
				" " + P(Input.Mouse.Position) + (Input.Mouse.LastFramePosition != Input.Mouse.Position ?
				" from " + P(Input.Mouse.LastFramePosition) : "") + " " + F(Input.Mouse.ScrollWheelDelta));

			// (80, 40) maps to (0.1, 0.25). The hover only moves the position; no button changes.
			Send("none none 0.1,0.25 0", Mouse(MotionEventActions.HoverMove, 0, 80, 40));
			Send("down none 0.1,0.25 0", Mouse(MotionEventActions.Down, MotionEventButtonState.Primary, 80, 40));
			Send("down none 0.5,0.5 0", Mouse(MotionEventActions.Move, MotionEventButtonState.Primary, 400, 240));
			Send("none none 0.5,0.5 0", Mouse(MotionEventActions.Up, 0, 400, 240));
			Send("none down 0.5,0.5 0", Mouse(MotionEventActions.Down, MotionEventButtonState.Secondary, 400, 240));
			Send("none none 0.5,0.5 0", Mouse(MotionEventActions.Up, 0, 400, 240));
			Send("none none 0.5,0.5 0", Mouse(MotionEventActions.Scroll, 0, 400, 240, -1));

			string[] ticks = QuitGame();
			// Ticks before the first press are skipped, since the hover's ticks come first. The
			// scroll of -1 shows as a delta for one tick and is back to 0 on the next.
			Assert.Equal(new[]
			{
				"pressed none 0.1,0.25 0", "down none 0.1,0.25 0",
				"down none 0.5,0.5 from 0.1,0.25 0", "down none 0.5,0.5 0",
				"released none 0.5,0.5 0", "none none 0.5,0.5 0",
				"none pressed 0.5,0.5 0", "none down 0.5,0.5 0", "none released 0.5,0.5 0", "none none 0.5,0.5 0",
				"none none 0.5,0.5 -1", "none none 0.5,0.5 0",
			}, ticks.SkipWhile(tick => !tick.StartsWith("pressed")));
		}

		[Fact]
		public void KeyboardAndRemoteKeysGiveKeyboardButtonStates()
		{
			InputDevice.AddDevice(new InputDevice(RemoteId, "remote", InputSourceType.Keyboard | InputSourceType.Dpad,
				InputKeyboardType.NonAlphabetic));
			var keys = new[] { ("A", KeyboardButton.A), ("Space", KeyboardButton.Space), ("Up", KeyboardButton.Up) };
			// Keys in state NONE are left out, so with nothing held the snapshot is empty or just
			// remote.
			StartGame(() => string.Join(" ", keys.Where(key => Input.Keyboard.GetState(key.Item2) != InputState.NONE).
				Select(key => key.Item1 + " " + S(Input.Keyboard.GetState(key.Item2))).
				Concat(Input.Keyboard.LastInputFromRemote ? new[] { "remote" } : new string[0])));
			int keyboard = InputDevice.VirtualKeyboardId;

			Send("A down", Down(keyboard, Keycode.A));
			Send("A down Space down", Down(keyboard, Keycode.Space));
			Send("Space down", Up(keyboard, Keycode.A));
			Send("", Up(keyboard, Keycode.Space));
			// Once a key came from the remote, remote stays in the snapshot after the key's
			// release too, as the last asserted entries show.
			Send("Up down remote", Down(RemoteId, Keycode.DpadUp));
			Send("remote", Up(RemoteId, Keycode.DpadUp));

			string[] ticks = QuitGame();
			Assert.Equal(new[]
			{
				"A pressed", "A down", "A down Space pressed", "A down Space down", "A released Space down", "Space down",
				"Space released", "", "Up pressed remote", "Up down remote", "Up released remote", "remote",
			}, ticks);
		}

		[Fact]
		public void GamePadEventsGiveButtonsSticksAndTriggersPastTheDeadZone()
		{
			const string rest = " L 0,0 R 0,0 T 0,0";
			StartGame(() => "A " + S(Input.GamePad.GetState(GamePadButton.A)) + " Select " +
				S(Input.GamePad.GetState(GamePadButton.Select)) + " L " + P(Input.GamePad.GetStickPosition(GamePadStick.Left)) +
				" R " + P(Input.GamePad.GetStickPosition(GamePadStick.Right)) + " T " +
				F(Input.GamePad.GetTriggerValue(GamePadTrigger.Left)) + "," + F(Input.GamePad.GetTriggerValue(GamePadTrigger.Right)));
			AddPads(PadId);
			Assert.Equal(1, Input.GamePad.NumberOfConnectedGamepads);

			Send("A down Select none" + rest, Down(PadId, Keycode.ButtonA));
			Send("A none Select none" + rest, Up(PadId, Keycode.ButtonA));
			Send("A none Select down" + rest, Down(PadId, Keycode.ButtonSelect));
			Send("A none Select none" + rest, Up(PadId, Keycode.ButtonSelect));
			// Y -1 shows as 1 and Rz 0.3 as -0.3, so the vertical axes are inverted. Z 0.1 and the
			// left trigger's 0.1 fall inside the dead zone and read 0.
			Send("A none Select none L 0.5,1 R 0,-0.3 T 0,0.8", Sticks(PadId, (Axis.X, 0.5f), (Axis.Y, -1f),
				(Axis.Z, 0.1f), (Axis.Rz, 0.3f), (Axis.Ltrigger, 0.1f), (Axis.Rtrigger, 0.8f)));
			// With no axes every value is 0 again, which gives rest.
			Send("A none Select none" + rest, Sticks(PadId));

			string[] ticks = QuitGame();
			RemovePads(PadId);
			Assert.Equal(0, Input.GamePad.NumberOfConnectedGamepads);
			Assert.Equal(new[]
			{
				"A pressed Select none" + rest, "A down Select none" + rest,
				"A released Select none" + rest, "A none Select none" + rest,
				"A none Select pressed" + rest, "A none Select down" + rest,
				"A none Select released" + rest, "A none Select none" + rest,
				"A none Select none L 0.5,1 R 0,-0.3 T 0,0.8", "A none Select none" + rest,
			}, ticks);
		}

		[Fact]
		public void AccelerometerTakesTheSensorValues()
		{
			StartGame(() => Input.Accelerometer.IsConnected + " " + F(Input.Accelerometer.Acceleration.X) + "," +
				F(Input.Accelerometer.Acceleration.Y) + "," + F(Input.Accelerometer.Acceleration.Z));
			var sensors = (SensorManager)activity.GetSystemService(Context.SensorService);

			// The values arrive as given, in the sensor's X, Y, Z order.
			Send("True 0.5,-9.81,1.25", () => sensors.DispatchSensorChanged(SensorType.Accelerometer, 0.5f, -9.81f, 1.25f));
			Send("True -3,0,9.5", () => sensors.DispatchSensorChanged(SensorType.Accelerometer, -3f, 0f, 9.5f));

			// TakeLast(2) ignores any snapshots from before the first sensor value.
			Assert.Equal(new[] { "True 0.5,-9.81,1.25", "True -3,0,9.5" }, QuitGame().TakeLast(2));
		}

		[Fact]
		public void ActiveDeviceFollowsTheDeviceUsedLastAndEachDeviceUpdatesOncePerTick()
		{
			InputDevice.AddDevice(new InputDevice(MouseId, "mouse", InputSourceType.Mouse, InputKeyboardType.None));
			var pressedTicks = new int[4];
			StartGame(() =>
			{
				// Index order is touch 0, left mouse button, key A, pad button A. pressedTicks
				// counts the ticks each one spent in Pressed.
				InputState[] states = { Input.Touch.GetState(0), Input.Mouse.GetState(MouseButton.Left),
					Input.Keyboard.GetState(KeyboardButton.A), Input.GamePad.GetState(GamePadButton.A) };
				for (int i = 0; i < states.Length; i++)
					if (states[i] == InputState.Pressed)
						pressedTicks[i]++;
				return Input.ActiveDevice + " " + string.Join(" ", states.Select(S));
			});
			AddPads(PadId);
			int keyboard = InputDevice.VirtualKeyboardId;

			Send("Mouse none down none none", Mouse(MotionEventActions.Down, MotionEventButtonState.Primary, 100, 100));
			Send("Mouse none none none none", Mouse(MotionEventActions.Up, 0, 100, 100));
			Send("Touch down none none none", Touch(MotionEventActions.Down, 0, 0, 400, 240));
			Send("Touch down none down none", Down(keyboard, Keycode.A));
			Send("GamePad down none down down", Down(PadId, Keycode.ButtonA));
			// Moving a held finger makes Touch active again while key A and pad A stay down, so
			// new activity, not holding, sets ActiveDevice.
			Send("Touch down none down down", Touch(MotionEventActions.Move, 0, 0, 410, 240));
			Send("GamePad down none down none", Up(PadId, Keycode.ButtonA));
			Send("Touch none none down none", Touch(MotionEventActions.Up, 0, 0, 410, 240));
			Send("Touch none none none none", Up(keyboard, Keycode.A));

			// Repeats of the same device in a row are dropped before comparing, so only the
			// switches are checked.
			string[] devices = QuitGame().Select(tick => tick.Split(' ')[0]).ToArray();
			Assert.Equal(new[] { "Mouse", "Touch", "GamePad", "Touch", "GamePad", "Touch" },
				devices.Where((device, i) => i == 0 || devices[i - 1] != device));
			// Each of the four presses lasts exactly one tick.
			Assert.Equal(new[] { 1, 1, 1, 1 }, pressedTicks);
			DynamicModule[] modules = DynamicModule.Modules;
			// Input is registered once and is ordered after Time among the modules.
			Assert.Single(modules, module => module is Input);
			Assert.True(Array.FindIndex(modules, module => module is Input) > Array.FindIndex(modules, module => module is Time));
		}

		[Fact]
		public void KeyIsPressedOneTickThenDownUntilReleasedAndRepeatsDoNotPressAgain()
		{
			Input input = StartAndQuit();
			int keyboard = InputDevice.VirtualKeyboardId;
			Func<string> states = () => S(Input.Keyboard.GetState(KeyboardButton.NUMPAD5)) + " " +
				S(Input.Keyboard.GetState(KeyboardButton.Z)) + " " + S(Input.Keyboard.GetState(KeyboardButton.LeftShift));
			var ticks = new List<string>();
			// Each array is dispatched right before one input.Run, so all its events belong to
			// that tick.
			InputEvent[][] tickEvents =
			{
				new InputEvent[] { Down(keyboard, Keycode.Num5) },
				new InputEvent[] { Key(keyboard, KeyEventActions.Down, Keycode.Num5, 1) },
				// A release with no press (the activity keeps some presses), and a press and
				// release of right shift within one tick.
				new InputEvent[] { Up(keyboard, Keycode.Num5), Up(keyboard, Keycode.Z), Down(keyboard, Keycode.ShiftRight),
					Up(keyboard, Keycode.ShiftRight) },
				new InputEvent[0],
			};
			foreach (InputEvent[] events in tickEvents)
			{
				Dispatch(events);
				input.Run();
				ticks.Add(states());
			}

			// Num5 reads as NUMPAD5. The repeat with count 1 leaves it down instead of pressing it
			// again. A press and release of right shift within one tick shows LeftShift as
			// released, and Z's release without a press also shows as released.
			Assert.Equal(new[] { "pressed none none", "down none none", "released released released", "none none none" }, ticks);
		}

		[Fact]
		public void GamePadDeadZoneAndOtherPadsInputOnlyWhenMerged()
		{
			Input input = StartAndQuit();
			AddPads(PadId, OtherPadId);
			Assert.Equal(2, Input.GamePad.NumberOfConnectedGamepads);

			// X 0.19 and Rz 0.19 read 0, while Y -0.2 reads 0.2 and Z -0.25 reads -0.25, so 0.2
			// already passes the dead zone. Ltrigger 0.15 and Brake 0.1 give the left trigger
			// 0.25, their sum, and Rtrigger 0.19 reads 0.
			Dispatch(Sticks(PadId, (Axis.X, 0.19f), (Axis.Y, -0.2f), (Axis.Z, -0.25f), (Axis.Rz, 0.19f),
				(Axis.Ltrigger, 0.15f), (Axis.Brake, 0.1f), (Axis.Rtrigger, 0.19f)), Down(OtherPadId, Keycode.ButtonX),
				Sticks(OtherPadId, (Axis.X, 1f)));
			input.Run();
			// Button X is read before merging is on, so the second pad's press is asserted as none
			// here.
			string unmerged = S(Input.GamePad.GetState(GamePadButton.X));
			Input.MergeGamePadInput = true;
			Dispatch(Down(OtherPadId, Keycode.ButtonX));
			input.Run();

			Assert.Equal("0,0.2", P(Input.GamePad.GetStickPosition(GamePadStick.Left)));
			Assert.Equal("-0.25,0", P(Input.GamePad.GetStickPosition(GamePadStick.Right)));
			Assert.Equal("0.25 0", F(Input.GamePad.GetTriggerValue(GamePadTrigger.Left)) + " " +
				F(Input.GamePad.GetTriggerValue(GamePadTrigger.Right)));
			Assert.Equal("none pressed", unmerged + " " + S(Input.GamePad.GetState(GamePadButton.X)));
			// Pads past the four slots are left out.
			AddPads(MorePadIds);
			// Five pads are registered now, two from before and three just added, yet the count
			// stops at four.
			Assert.Equal(4, Input.GamePad.NumberOfConnectedGamepads);
		}

		[Fact]
		public void TouchesKeepTheOrderFingersWentDownAndATapWithinATickIsReleased()
		{
			Input input = StartAndQuit();
			var ticks = new List<string>();
			InputEvent[][] tickEvents =
			{
				new InputEvent[] { Touch(MotionEventActions.Down, 0, 3, 100, 100),
					Touch(MotionEventActions.PointerDown, 1, 3, 100, 100, 1, 700, 400) },
				new InputEvent[] { Touch(MotionEventActions.PointerUp, 0, 3, 100, 100, 1, 700, 400),
					Touch(MotionEventActions.PointerDown, 0, 0, 400, 240, 1, 700, 400),
					Touch(MotionEventActions.PointerUp, 0, 0, 480, 240, 1, 700, 400) },
				new InputEvent[0],
				new InputEvent[] { Touch(MotionEventActions.Up, 0, 1, 700, 400) },
				new InputEvent[0],
			};
			foreach (InputEvent[] events in tickEvents)
			{
				Dispatch(events);
				input.Run();
				ticks.Add(Touches());
			}

			// In tick 1, pointer 3 at (100, 100) is (0.125, 0.325) and pointer 1 at (700, 400) is
			// (0.875, 0.7), listed in the order they went down. In tick 2, pointer 0 touches at
			// (400, 240) and lifts at (480, 240) within the same tick. It therefore shows once as
			// released at 0.6,0.5 from 0.5,0.5, after pointer 1.
			Assert.Equal(new[]
			{
				"3 pressed 0.125,0.325 | 1 pressed 0.875,0.7",
				"3 released 0.125,0.325 | 1 down 0.875,0.7 | 0 released 0.6,0.5 from 0.5,0.5",
				"1 down 0.875,0.7", "1 released 0.875,0.7", "",
			}, ticks);
		}
	}
}
