/*
 * Tests the user interface library from layout arithmetic up to pixels on the surface. Layout,
 * hit-test, control and XML tests build scenes with OpenScene and call Update or InjectCommand by
 * hand. Other tests use StartProgram, which writes the shader and image content, runs the game
 * through AndroidHost and the activity, and advances it with WaitFrames. Touch, key events and
 * PixelAt work on the activity and its surface in screen pixels. Guard carries exceptions from
 * game callbacks back to the test thread. Dispose removes the static state a test leaves in UI,
 * the hook manager, the command manager and the input devices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using Android.OS;
using Android.Views;
using BralaVan;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.Platforms.MonoDroid;
using Delta.Rendering;
using Delta.Rendering.Enums;
using Delta.UserInterface.Base;
using Delta.UserInterface.Commands;
using Delta.UserInterface.Controls;
using Delta.UserInterface.Effects;
using Delta.UserInterface.Hooks;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Manager;
using Delta.UserInterface.Materials;
using Delta.UserInterface.Scenes;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using StbImageWriteSharp;
using Xunit;
using Color = Delta.Utilities.Datatypes.Color;
using InputDevice = Android.Views.InputDevice;
using InputState = Delta.UserInterface.Commands.InputState;

namespace Delta.Tests
{
	/// <summary>
	/// The user interface: layout, input, controls, scenes, UI XML and drawing. Tests of the
	/// running program start it through the activity with the scenes added to the UI; touches go
	/// to the activity, and the 800x480 display shows quadratic space (x, y) at the pixel
	/// (x * 800, (y - 0.2) * 800). The colored shader and the white image the materials draw with
	/// are written into the SD card folder, as the tests' content list says.
	/// </summary>
	public class UserInterfaceTests : IDisposable
	{
		#region Helpers
		/// <summary>
		/// Device id of the gamepad the D-pad test adds; Dispose removes a device with this id if
		/// one is present.
		/// </summary>
		private const int PadId = 9;
		/// <summary>
		/// RGB the tests expect where no coloured material covers the pixel.
		/// </summary>
		private static readonly byte[] White = { 255, 255, 255 };
		private MonoDroidActivity activity;
		/// <summary>
		/// Set by Guard when a game callback throws; WaitFrames rethrows it on the test thread.
		/// </summary>
		private Exception failure;
		/// <summary>
		/// Counts calls of the game's Run callback; WaitFrames waits on it.
		/// </summary>
		private int frames;
		/// <summary>
		/// Scenes and hooks this test put into static registries, kept so Dispose can remove
		/// exactly these.
		/// </summary>
		private readonly List<BaseScene> scenesInUI = new List<BaseScene>();
		private readonly List<HookDelegate> hooks = new List<HookDelegate>();

		/// <summary>
		/// xUnit calls Dispose after each test. Each step undoes static state that would otherwise
		/// carry over into the next test.
		/// </summary>
		public void Dispose()
		{
			// Quits only a program that is still running; tests that quit already or never started
			// one skip this.
			if (activity != null && !activity.IsFinishing)
				QuitProgram();
			foreach (BaseScene scene in scenesInUI)
				UI.Remove(scene);
			foreach (HookDelegate hook in hooks)
				BaseElement.HookManager.Remove(hook);
			CommandManager.Instance.GamePadControlMapping.Clear();
			// After the pad is removed, Reload makes GamePad re-read the devices so the next test
			// does not see it.
			if (InputDevice.GetDevice(PadId) != null)
			{
				InputDevice.RemoveDevice(PadId);
				Delta.InputSystem.Input.GamePad.Reload();
			}
		}

		/// <summary>
		/// Registers the hook with the static HookManager and remembers it for Dispose.
		/// </summary>
		private void AddHook(HookDelegate hook)
		{
			hooks.Add(hook);
			BaseElement.HookManager.Add(hook);
		}

		/// <summary>
		/// The colored shader (the materials' shader) and the white image of Material(Color).
		/// </summary>
		private static void WriteContent()
		{
			// Texture and vertex colour features, matching the DiffuseMap sampler and the colour
			// attribute in the code below.
			var shader = new ShaderData(ShaderFeatureFlags.Texture0 | ShaderFeatureFlags.VertexColor, true);
			// The vertex stage passes colour and UV through, and the fragment stage multiplies the
			// DiffuseMap sample by that colour. With the white image, a material therefore draws
			// in its own colour.
			shader.ShaderCode = "uniform mat4 WorldViewProjection;\nattribute vec4 vPosition;\n" +
				"attribute vec4 vColor;\nattribute vec2 vTexCoord;\nvarying vec4 color;\nvarying vec2 texCoord;\n" +
				"void main()\n{\n\tcolor = vColor;\n\ttexCoord = vTexCoord;\n\tgl_Position = WorldViewProjection * " +
				"vPosition;\n}\n--##dsf##--\nprecision mediump float;\nuniform sampler2D DiffuseMap;\n" +
				"varying vec4 color;\nvarying vec2 texCoord;\nvoid main()\n{\n" +
				"\tgl_FragColor = texture2D(DiffuseMap, texCoord) * color;\n}\n";
			// Position2D, Color and TextureUV, in the same order as the vPosition, vColor and
			// vTexCoord attributes.
			shader.VertexFormat = new VertexFormat(new[] { VertexElementType.Position2D, VertexElementType.Color,
				VertexElementType.TextureUV }.Select(type => new VertexElement(type, false)).ToArray());
			var stream = new MemoryStream();
			shader.Save(new BinaryWriter(stream));
			WriteFile("Shaders/Colored.shader", stream.ToArray());
			stream = new MemoryStream();
			// A 4x4 RGBA image: 4 * 4 pixels * 4 bytes = 64 bytes, all 255, so every pixel is
			// opaque white.
			new ImageWriter().WritePng(Enumerable.Repeat((byte)255, 4 * 4 * 4).ToArray(), 4, 4,
				ColorComponents.RedGreenBlueAlpha, stream);
			WriteFile("Rendering/White.png", stream.ToArray());
		}

		private static void WriteFile(string path, byte[] bytes)
		{
			// The path is resolved under the SD card folder. Its directory is created first
			// because File.WriteAllBytes does not create folders.
			string file = FileHelper.GetSdCardPath(path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
		}

		/// <summary>
		/// Starts the program through the activity; the game's init adds the scenes to the UI and
		/// opens those in open, frame runs in each frame. Returns after two frames.
		/// </summary>
		private void StartProgram(BaseScene[] scenes, BaseScene[] open, Action<int> frame = null)
		{
			WriteContent();
			// Scenes are recorded before the program starts, so Dispose removes them from UI even
			// if the start fails.
			scenesInUI.AddRange(scenes);
			// Both callbacks run inside Guard, so an exception in init or in a frame quits the
			// program and WaitFrames rethrows it. Without Guard, the exception would escape into
			// the UI loop.
			TestGame.Init = () => Guard(() =>
			{
				MaterialManager.RenderPass = RenderPasses.ScreenPass;
				foreach (BaseScene scene in scenes)
					UI.Add(scene);
				foreach (BaseScene scene in open)
					scene.Open();
			});
			TestGame.Run = () => Guard(() =>
			{
				// frames counts from 1, so the first frame passes 1 to frame.
				frames++;
				if (frame != null)
					frame(frames);
			});
			activity = AndroidHost.Start();
			// Creating the surface starts the game. Waiting two frames means init has run and the
			// scenes have had frames before the test continues.
			MonoDroidActivity.OurGameView.CreateSurface();
			WaitFrames(2);
		}

		private void StartProgram(BaseScene scene)
		{
			StartProgram(new[] { scene }, new[] { scene });
		}

		private void Guard(Action code)
		{
			try
			{
				code();
			}
			catch (Exception ex)
			{
				// Quitting after storing the exception ends the program, and the failure check in
				// WaitFrames then stops waiting and rethrows.
				failure = ex;
				Application.Quit();
			}
		}

		private void WaitFrames(int count)
		{
			// The target is relative: with frames at 5, WaitFrames(2) waits until frames reaches
			// 7, or until Guard records a failure.
			int until = frames + count;
			Assert.True(AndroidHost.RunUntil(() => failure != null || frames >= until));
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		private void QuitProgram()
		{
			Application.Quit();
			// The UI is pumped until the activity is finishing, so the program has really ended
			// before the test goes on.
			Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));
		}

		/// <summary>
		/// What the surface shows now, red, green and blue of the pixel at the quadratic point.
		/// </summary>
		private static byte[] PixelAt(Point point)
		{
			// ShownFrame is read as 4 bytes per pixel in rows of 800 pixels; Take(3) keeps red,
			// green and blue and drops the fourth byte.
			byte[] screen = MonoDroidActivity.OurGameView.Holder.Surface.ShownFrame;
			// For (0.5, 0.5): x = 400 and y = (int)(0.3 * 800), near 240, so the read starts at
			// byte (y * 800 + 400) * 4.
			int x = (int)(point.X * 800), y = (int)((point.Y - 0.2f) * 800);
			return screen.Skip((y * 800 + x) * 4).Take(3).ToArray();
		}

		/// <summary>
		/// Gives the activity a touch of finger 0 at the quadratic point and lets two frames run.
		/// </summary>
		private void Touch(MotionEventActions action, Point point)
		{
			// Uses the same mapping as PixelAt, so touching a point and reading a pixel at that
			// point address the same screen pixel.
			var coords = new MotionEvent.PointerCoords { X = point.X * 800, Y = (point.Y - 0.2f) * 800 };
			// The event has one pointer, id 0, and the touchscreen device's sources. The two
			// frames after it give the program time to handle it.
			activity.DispatchTouchEvent(MotionEvent.Obtain(0, SystemClock.UptimeMillis(), action, 1, new[] { 0 },
				new[] { coords }, MetaKeyStates.None, 1, 1, InputDevice.TouchscreenId, 0,
				InputDevice.GetDevice(InputDevice.TouchscreenId).Sources, 0));
			WaitFrames(2);
		}

		private static InputCommand Command(InputState state, Point position)
		{
			// Both position arguments of TouchData get the same point, and its own state is
			// Released whatever state the command carries.
			return new InputCommand(new TouchData(0, position, position, Delta.InputSystem.InputState.Released), state);
		}

		private static Scene OpenScene(params BaseElement[] elements)
		{
			// With Background null, the scene has no background material. The scene is opened but
			// never added to UI, so tests update it themselves.
			var scene = new Scene { Background = null };
			foreach (BaseElement element in elements)
				scene.Add(element);
			scene.Open();
			return scene;
		}

		private static void AssertArea(Rectangle expected, Rectangle actual)
		{
			// Compared to four decimals, since areas are float sums such as 0.05 + 0.02 + 0.1.
			Assert.Equal(expected.Left, actual.Left, 4);
			Assert.Equal(expected.Top, actual.Top, 4);
			Assert.Equal(expected.Width, actual.Width, 4);
			Assert.Equal(expected.Height, actual.Height, 4);
		}

		/// <summary>
		/// Adds the events of the button to seen, each when it differs from the last one.
		/// </summary>
		private static void Listen(BaseControl control, List<string> seen)
		{
			Action<string> note = name =>
			{
				// Repeats are collapsed: Pressed, raised in every update while a finger is down,
				// adds one entry until a different event comes between.
				if (seen.Count == 0 || seen[seen.Count - 1] != name)
					seen.Add(name);
			};
			control.Hovered += sender => note("hovered");
			control.Down += sender => note("down");
			control.Pressed += sender => note("pressed");
			control.Released += sender => note("released");
		}

		/// <summary>
		/// The tree below element: type, identifier, area, visibility and materials, one line each.
		/// </summary>
		private static string Describe(BaseElement element)
		{
			// A missing material prints as "-"; otherwise the line shows the material's name
			// followed by its blend colour.
			Func<Material, string> material = value => value == null ? "-" : value.Name + value.BlendColor;
			Rectangle area = element.DrawArea;
			// Areas are printed with four decimals in the invariant culture, so the text does not
			// depend on the current culture and drops float digits past the fourth.
			string text = element.GetType().Name + " '" + element.Identifier + "' " +
				string.Join(",", new[] { area.Left, area.Top, area.Width, area.Height }.Select(value =>
					value.ToString("0.0000", CultureInfo.InvariantCulture))) + " " + element.Visible + " " +
				element.HandleInput + " " + material(element.DefaultMaterial) + " " + material(element.ActiveMaterial) + "\n";
			element.ForEachElement(child =>
			{
				// Each child's lines are indented two more spaces per level of nesting. TrimEnd
				// removes the indent left after the final line break.
				text += Describe(child).Replace("\n", "\n  ").TrimEnd(' ');
				return true;
			});
			return text;
		}

		/// <summary>
		/// Counts how often its scene updates and draws it.
		/// </summary>
		private class CountingEffect : BaseEffect
		{
			public int Updates;
			public int Draws;

			public override void Update()
			{
				Updates++;
			}

			public override void Draw()
			{
				Draws++;
			}
		}

		/// <summary>
		/// Keeps the positions its releases came with.
		/// </summary>
		private class RecordingButton : Button
		{
			public readonly List<Point> Releases = new List<Point>();

			protected override void OnReleased(Point screenPosition)
			{
				// The base handling runs first, then the position is stored; the D-pad test reads
				// the direction from it.
				base.OnReleased(screenPosition);
				Releases.Add(screenPosition);
			}
		}
		#endregion

		#region Layout
		[Fact]
		public void StackPanelAndGridPanelPlaceTheirChildrenBySizeMarginAndAlignment()
		{
			var stack = new StackPanel
			{
				Size = new Size(0.6f, 0.2f),
				Margin = new Margin(0.05f, 0.1f, 0, 0),
				ChildMargin = 0.01f,
			};
			var first = new Panel { Size = new Size(0.1f, 0.05f), Margin = new Margin(0.02f, 0, 0, 0) };
			var second = new Panel { Size = new Size(0.1f, 0.05f), VerticalAlignment = VerticalAlignmentType.Bottom };
			var stretched = new Panel { Size = new Size(0, 0.05f), HorizontalAlignment = HorizontalAlignmentType.Stretch };
			stack.Add(first);
			stack.Add(second);
			stack.Add(stretched);
			var grid = new GridPanel
			{
				RowCount = 2,
				ColumnCount = 2,
				Size = new Size(0.4f, 0.2f),
				HorizontalAlignment = HorizontalAlignmentType.Right,
				VerticalAlignment = VerticalAlignmentType.Bottom,
				Margin = new Margin(0, 0, 0.05f, 0.1f),
			};
			var button = new Button
			{
				Size = new Size(0.1f, 0.05f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
			};
			grid.AddContent(1, 1, button);
			var right = new StackPanel { ChildAlignment = StackPanelChildAlignment.Right, Size = new Size(0.3f, 0.1f) };
			var last = new Panel { Size = new Size(0.1f, 0.05f), Margin = new Margin(0.02f, 0, 0.03f, 0) };
			right.Add(last);
			Scene scene = OpenScene(stack, grid, right);

			scene.Update();
			scene.Update();

			Rectangle screen = scene.DrawArea;
			Assert.Equal(Screen.Area, screen);
			// The stack's top-left corner is offset from the screen's by its left and top margins,
			// 0.05 and 0.1.
			var s = new Rectangle(screen.Left + 0.05f, screen.Top + 0.1f, 0.6f, 0.2f);
			AssertArea(s, stack.DrawArea);
			// Margin, width, then the child margin 0.01 before the next child.
			AssertArea(new Rectangle(s.Left + 0.02f, s.Top, 0.1f, 0.05f), first.DrawArea);
			// 0.02 + 0.1 + 0.01 = 0.13 from the left. Bottom alignment puts the child 0.05 above
			// the stack's bottom. The stretched child then starts at 0.13 + 0.1 + 0.01 = 0.24.
			AssertArea(new Rectangle(s.Left + 0.13f, s.Bottom - 0.05f, 0.1f, 0.05f), second.DrawArea);
			// The stretched child takes what is left: 0.6 - 0.2 - 0.02 - 2 * 0.01.
			AssertArea(new Rectangle(s.Left + 0.24f, s.Top, 0.36f, 0.05f), stretched.DrawArea);
			// ChildLength counts each child's width, right margin and child margin.
			Assert.Equal(0.59f, stack.ChildLength, 4);
			// Right and bottom alignment with margins 0.05 and 0.1: left = right - 0.4 - 0.05 and
			// top = bottom - 0.2 - 0.1.
			var g = new Rectangle(screen.Right - 0.45f, screen.Bottom - 0.3f, 0.4f, 0.2f);
			AssertArea(g, grid.DrawArea);
			// GridCell2x2 is column 2 of row 2. Each cell is 0.4 / 2 by 0.2 / 2, so this one
			// starts at (0.2, 0.1).
			AssertArea(new Rectangle(g.Left + 0.2f, g.Top + 0.1f, 0.2f, 0.1f), grid.GetChild<Panel>("GridCell2x2").DrawArea);
			// Centred in that cell: 0.2 + (0.2 - 0.1) / 2 = 0.25 and 0.1 + (0.1 - 0.05) / 2 =
			// 0.125.
			AssertArea(new Rectangle(g.Left + 0.25f, g.Top + 0.125f, 0.1f, 0.05f), button.DrawArea);
			// Pushed against the right edge with its right margin kept clear.
			Assert.Equal(right.DrawArea.Right - 0.03f, last.DrawArea.Right, 4);
		}

		[Fact]
		public void VerticalStackCentresItsVisibleChildrenAndAHiddenChildTakesNoRoom()
		{
			var stack = new StackPanel
			{
				Orientation = OrientationType.Vertical,
				ChildAlignment = StackPanelChildAlignment.Center,
				Size = new Size(0.4f, 0.4f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
			};
			var top = new Panel { Size = new Size(0.2f, 0.1f), Margin = new Margin(0, 0.02f, 0, 0) };
			var hidden = new Panel { Size = new Size(0.2f, 0.1f), Visible = false };
			var bottom = new Panel { Size = new Size(0.1f, 0.1f), HorizontalAlignment = HorizontalAlignmentType.Right };
			stack.Add(top);
			stack.Add(hidden);
			stack.Add(bottom);
			Scene scene = OpenScene(stack);

			scene.Update();

			// (0.4 - 0.2) / 2 = 0.1 of space above the children, plus the top child's own top
			// margin of 0.02, gives 0.12.
			Rectangle s = stack.DrawArea;
			// 0.2 of children (their own margins left out) centred in 0.4.
			AssertArea(new Rectangle(s.Left, s.Top + 0.12f, 0.2f, 0.1f), top.DrawArea);
			// The bottom child follows directly at 0.12 + 0.1 = 0.22, right-aligned within the
			// stack's width.
			AssertArea(new Rectangle(s.Right - 0.1f, s.Top + 0.22f, 0.1f, 0.1f), bottom.DrawArea);
			hidden.Visible = true;
			scene.Update();
			// With the hidden child shown there is 0.3 of children: (0.4 - 0.3) / 2 + 0.02 = 0.07,
			// and the bottom child moves to 0.27.
			AssertArea(new Rectangle(s.Left, s.Top + 0.07f, 0.2f, 0.1f), top.DrawArea);
			AssertArea(new Rectangle(s.Right - 0.1f, s.Top + 0.27f, 0.1f, 0.1f), bottom.DrawArea);
		}

		[Fact]
		public void HitTestTakesTheTopmostVisibleElementWhereItShowsAndLooksThroughThoseIgnoringInput()
		{
			var panel = new Panel { Size = new Size(0.4f, 0.4f), Margin = new Margin(0.1f, 0.1f, 0, 0) };
			var under = new Button { Size = new Size(0.2f, 0.1f) };
			var over = new Button { Size = new Size(0.2f, 0.1f), Margin = new Margin(0.1f, 0, 0, 0) };
			var hidden = new Button { Size = new Size(0.1f, 0.1f), Margin = new Margin(0, 0.2f, 0, 0), Visible = false };
			var outside = new Button { Size = new Size(0.1f, 0.1f), Margin = new Margin(0.35f, 0.3f, 0, 0) };
			foreach (Button button in new[] { under, over, hidden, outside })
				panel.Add(button);
			Scene scene = OpenScene(panel);
			Point corner = panel.DrawArea.TopLeft;

			// A hit returns the innermost element, which for a button is its ButtonLabel.
			Assert.Same(under.ButtonLabel, scene.GetIntersectedElement(corner + new Point(0.05f, 0.05f)));
			// Both buttons cover x 0.1 to 0.2 from the corner; over, added later, wins there.
			Assert.Same(over.ButtonLabel, scene.GetIntersectedElement(corner + new Point(0.15f, 0.05f)));
			// The hidden button lies under this point, but an invisible element is passed over, so
			// the panel is hit.
			Assert.Same(panel, scene.GetIntersectedElement(corner + new Point(0.05f, 0.25f)));
			// outside spans 0.35 to 0.45 from the corner, across the panel's 0.4 edge; at 0.38 it
			// is still inside the panel.
			Assert.Same(outside.ButtonLabel, scene.GetIntersectedElement(corner + new Point(0.38f, 0.35f)));
			// The part of the button outside its panel does not show, so it is not hit.
			Assert.Same(scene, scene.GetIntersectedElement(corner + new Point(0.42f, 0.35f)));
			// With IgnoreInput on the panel, a point on the panel falls through to the scene,
			// while the panel's children still take hits.
			panel.IgnoreInput = true;
			Assert.Same(scene, scene.GetIntersectedElement(corner + new Point(0.05f, 0.25f)));
			Assert.Same(under.ButtonLabel, scene.GetIntersectedElement(corner + new Point(0.05f, 0.05f)));
			// A point off the screen hits nothing, not even the scene.
			Assert.Null(scene.GetIntersectedElement(new Point(-1, -1)));
		}
		#endregion

		#region Input to events
		[Fact]
		public void TouchOnTheActivityReachesAButtonInAnOpenSceneThroughTheCommandManager()
		{
			var button = new Button
			{
				Size = new Size(0.2f, 0.1f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
			};
			var seen = new List<string>();
			Listen(button, seen);
			var scene = new Scene();
			scene.Add(button);
			StartProgram(scene);

			// (0.5, 0.5) is the screen centre, where the centred button lies.
			Touch(MotionEventActions.Down, new Point(0.5f, 0.5f));
			Assert.True(button.IsPressed);
			Touch(MotionEventActions.Up, new Point(0.5f, 0.5f));

			// Pressed comes in every update while the finger is down, Down once; after the release
			// the finger still hovers the button.
			Assert.Equal(new[] { "pressed", "down", "pressed", "released", "hovered" }, seen);
			Assert.Equal(DrawState.Hovered, button.DrawState);
		}

		[Fact]
		public void TwoInjectedReleasesWithinTheClickTimeGiveOneDoubleClick()
		{
			var button = new Button();
			int releases = 0, doubleClicks = 0;
			button.Released += sender => releases++;
			button.DoubleClicked += sender => doubleClicks++;
			// The button is used outside any scene; the command lands on its DrawArea centre.
			InputCommand release = Command(InputState.Released, button.DrawArea.Center);

			// Three releases in a row: the first two make one double click, and the third does not
			// pair with the second to make another.
			for (int click = 0; click < 3; click++)
			{
				button.InjectCommand(release, ControlState.Released);
				button.Update();
			}

			Assert.Equal(3, releases);
			Assert.Equal(1, doubleClicks);
		}

		[Fact]
		public void HandlerAddedTwiceToReleasedRunsOncePerClick()
		{
			var button = new Button
			{
				Size = new Size(0.2f, 0.1f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
			};
			int releases = 0;
			ControlEvent count = sender => releases++;
			// The same delegate is subscribed twice; the test expects one call per click, not two.
			button.Released += count;
			button.Released += count;
			var scene = new Scene();
			scene.Add(button);
			StartProgram(scene);

			Touch(MotionEventActions.Down, new Point(0.5f, 0.5f));
			Touch(MotionEventActions.Up, new Point(0.5f, 0.5f));

			Assert.Equal(1, releases);
		}

		[Fact]
		public void HookConsumingButtonPressedSwallowsTheRelease()
		{
			var button = new Button { Identifier = "Buy" };
			int releases = 0;
			button.Released += sender => releases++;
			var heard = new List<string>();
			AddHook((eventType, control) =>
			{
				heard.Add(eventType + " " + control.Identifier);
				// Returning true consumes the event, and only the ButtonPressed event of the
				// button named Buy is consumed.
				return eventType == HookEventTypes.ButtonPressed && control.Identifier == "Buy";
			});

			button.InjectCommand(Command(InputState.Released, button.DrawArea.Center), ControlState.Released);
			button.Update();
			// After the rename, the next release still reaches the hook but is not consumed, so
			// Released fires for this one.
			button.Identifier = "Other";
			button.InjectCommand(Command(InputState.Released, button.DrawArea.Center), ControlState.Released);
			button.Update();

			Assert.Equal(new[] { "ButtonPressed Buy", "ButtonPressed Other" }, heard);
			Assert.Equal(1, releases);
		}

		[Fact]
		public void DpadReleaseReachesItsMappedControlOnceWithItsDirection()
		{
			var button = new RecordingButton();
			var scene = new Scene();
			scene.Add(button);
			StartProgram(scene);
			// Maps D-pad left to the button; Dispose clears the mapping.
			CommandManager.Instance.GamePadControlMapping[GamePadButton.Dpad_Left] = button;
			// Adds a device with gamepad and joystick sources under PadId; Reload lets GamePad
			// pick it up.
			InputDevice.AddDevice(new InputDevice(PadId, "pad", InputSourceType.Gamepad | InputSourceType.Joystick,
				InputKeyboardType.NonAlphabetic));
			Delta.InputSystem.Input.GamePad.Reload();

			foreach (KeyEventActions action in new[] { KeyEventActions.Down, KeyEventActions.Up })
			{
				// A key down and then a key up on the pad, each followed by two frames.
				activity.DispatchKeyEvent(new KeyEvent(0, SystemClock.UptimeMillis(), action, Keycode.DpadLeft, 0,
					MetaKeyStates.None, PadId, 0, 0, InputDevice.GetDevice(PadId).Sources));
				WaitFrames(2);
			}

			// Only the key up produces a release. Its position is the direction (-1, 0) for left,
			// not a point on the screen.
			Assert.Equal(new[] { new Point(-1, 0) }, button.Releases);
		}
		#endregion

		#region Controls
		[Fact]
		public void CheckBoxTogglesOnTheReleaseOfItsButtonAndRaisesChanged()
		{
			var box = new CheckBox();
			var changes = new List<bool>();
			box.Changed += (sender, value) => changes.Add(value);
			Scene scene = OpenScene(box);
			// The label exists once the scene has been updated a first time.
			scene.Update();
			Assert.NotNull(box.CheckboxLabel);

			// The release goes into the inner CheckboxButton, and the check box toggles on the
			// next update.
			box.CheckboxButton.InjectCommand(Command(InputState.Released, box.CheckboxButton.DrawArea.Center),
				ControlState.Released);
			scene.Update();
			Assert.True(box.IsChecked);
			// The checked material reaches the button one update after the toggle.
			scene.Update();
			Assert.Same(box.CheckBoxCheckedMaterial, box.CheckboxButton.DefaultMaterial);
			// SetChecked from code does not raise Changed, so changes keeps only the true from the
			// release.
			box.SetChecked(false);
			scene.Update();

			Assert.Equal(new[] { true }, changes);
			Assert.Same(box.CheckBoxBackgroundMaterial, box.CheckboxButton.DefaultMaterial);
		}

		[Fact]
		public void SliderTakesItsValueFromAPressAndADragThatKeepsItsFocus()
		{
			var slider = new Slider
			{
				Size = new Size(0.5f, 0.05f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
			};
			var values = new List<float>();
			slider.Changed += (sender, newValue, oldValue) => values.Add(newValue);
			var scene = new Scene();
			scene.Add(slider);
			StartProgram(scene);
			Rectangle track = slider.DrawArea;

			// The knob (0.02 wide) is centred on the press: (0.1 - 0.01) / (0.5 - 0.02).
			Touch(MotionEventActions.Down, new Point(track.Left + 0.1f, track.Center.Y));
			Assert.Equal(0.1875f, slider.Value, 2);
			// At 0.4 the same rule gives (0.4 - 0.01) / 0.48 = 0.8125.
			Touch(MotionEventActions.Move, new Point(track.Left + 0.4f, track.Center.Y));
			Assert.Equal(0.8125f, slider.Value, 2);
			// Outside the slider the drag still moves the knob, which stops at the end.
			Touch(MotionEventActions.Move, new Point(track.Right + 0.1f, track.Center.Y + 0.1f));
			Assert.Equal(1f, slider.Value);
			Touch(MotionEventActions.Up, new Point(track.Right + 0.1f, track.Center.Y + 0.1f));

			// One Changed event per value change; the release at the same point adds none.
			Assert.Equal(3, values.Count);
		}

		[Fact]
		public void ScrollPanelScrollsItsContentBySwipe()
		{
			var scroll = new ScrollPanel
			{
				Size = new Size(0.3f, 0.3f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
			};
			var items = new List<Label>();
			for (int index = 0; index < 6; index++)
			{
				items.Add(new Label { Size = new Size(0.3f, 0.1f), Text = "" });
				scroll.AddContent(items[index]);
			}
			var scene = new Scene();
			scene.Add(scroll);
			StartProgram(scene);
			Rectangle area = scroll.DrawArea;
			// Six labels of 0.1 make 0.6 of content, and before any scrolling the first label sits
			// at the panel's top.
			Assert.Equal(area.Top, items[0].DrawArea.Top, 4);
			Assert.Equal(0.6f, scroll.ContentLength, 4);

			// The press at 0.25 moves to 0.15 and then to 0.1, a swipe of 0.15 upward in total.
			Touch(MotionEventActions.Down, new Point(area.Center.X, area.Top + 0.25f));
			Touch(MotionEventActions.Move, new Point(area.Center.X, area.Top + 0.15f));
			Touch(MotionEventActions.Move, new Point(area.Center.X, area.Top + 0.1f));
			// Frames run while the finger is held and after the release, so any sliding can take
			// place before the checks.
			WaitFrames(10);
			Touch(MotionEventActions.Up, new Point(area.Center.X, area.Top + 0.1f));
			WaitFrames(10);

			// The content followed the finger up by 0.15 and may have slid on a little, but not
			// past its end (0.6 of content in 0.3).
			Assert.InRange(scroll.ScrollValue, -0.3f, -0.14f);
			// The first item sits at the panel's top plus ScrollValue.
			Assert.Equal(area.Top + scroll.ScrollValue, items[0].DrawArea.Top, 2);
			// Scrolling moves all items together, so the span from the first top to the last
			// bottom stays 0.6.
			Assert.Equal(0.6f, items[5].DrawArea.Bottom - items[0].DrawArea.Top, 4);
			// A velocity (the wheel's) keeps its direction and is limited by its size.
			Assert.Equal(-0.01f, new ScrollPanel { Velocity = -0.01f }.Velocity);
		}

		[Fact]
		public void ActiveTabButtonDrawsItsActiveMaterial()
		{
			var tab = new TabButton
			{
				Size = new Size(0.2f, 0.1f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
				DefaultMaterial = null,
				IsActive = true,
			};
			// Only the active material's name is changed; the test still expects its green colour,
			// with no default material drawn below it.
			tab.ActiveMaterial.Name = "White4x4";
			var scene = new Scene();
			scene.Add(tab);
			StartProgram(scene);
			WaitFrames(2);

			// Green while active. Three frames after IsActive is turned off, nothing is drawn
			// there and the pixel is White.
			Assert.Equal(new byte[] { 0, 255, 0 }, PixelAt(new Point(0.5f, 0.5f)));
			tab.IsActive = false;
			WaitFrames(3);
			Assert.Equal(White, PixelAt(new Point(0.5f, 0.5f)));
		}

		[Fact]
		public void ActiveTabButtonShowsItsHighlightAroundTheButtonsOwnMaterial()
		{
			var tab = new TabButton
			{
				Size = new Size(0.2f, 0.1f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
				DefaultMaterial = new Material(Color.Red) { Margin = new Margin(0.02f, 0.02f, 0.02f, 0.02f) },
				ActiveMaterial = new Material(Color.Green),
			};
			var scene = new Scene();
			scene.Add(tab);
			StartProgram(scene);

			// Chosen once the button has been drawn, so the highlight's material is first used after
			// the button's own.
			tab.IsActive = true;
			WaitFrames(3);
			// (0.41, 0.46) lies inside the button (0.4 to 0.6 by 0.45 to 0.55) but within the red
			// material's 0.02 margin, so green shows there. The centre shows red.
			Assert.Equal(new byte[] { 0, 255, 0 }, PixelAt(new Point(0.41f, 0.46f)));
			Assert.Equal(new byte[] { 255, 0, 0 }, PixelAt(new Point(0.5f, 0.5f)));
		}

		[Fact]
		public void GridPanelAddContentFillsTheCellsRowByRowAndDropsWhatDoesNotFit()
		{
			var grid = new GridPanel { RowCount = 2, ColumnCount = 2 };
			// Five labels for four cells.
			var labels = Enumerable.Range(0, 5).Select(index => new Label { Identifier = "L" + index }).ToArray();

			foreach (Label label in labels)
				grid.AddContent(label);

			// Cell names give the column, then the row. The second label goes to column 2 of row
			// 1, and the third to column 1 of row 2.
			Assert.Same(grid.GetChild<Panel>("GridCell1x1"), labels[0].Parent);
			Assert.Same(grid.GetChild<Panel>("GridCell2x1"), labels[1].Parent);
			Assert.Same(grid.GetChild<Panel>("GridCell1x2"), labels[2].Parent);
			Assert.Same(grid.GetChild<Panel>("GridCell2x2"), labels[3].Parent);
			// The fifth label finds no free cell and stays without a parent.
			Assert.Null(labels[4].Parent);
			// A row count of 0 is raised to 1, leaving one row of two cells; the cells of row 2
			// are removed.
			grid.RowCount = 0;
			Assert.Equal(1, grid.RowCount);
			Assert.Equal(2, grid.ChildrenCount);
			Assert.Null(grid.GetChild<Panel>("GridCell1x2"));
		}
		#endregion

		#region Scenes
		[Fact]
		public void OnlyAnOpenSceneIsUpdatedAndDrawnAndCloseSendsSceneClosed()
		{
			var open = new Scene { Identifier = "Open" };
			var closed = new Scene { Identifier = "Closed" };
			var openEffect = new CountingEffect();
			var closedEffect = new CountingEffect();
			open.AddEffect(openEffect);
			closed.AddEffect(closedEffect);
			var heard = new List<string>();
			AddHook((eventType, control) =>
			{
				heard.Add(eventType + " " + control.Identifier + " " + ((BaseScene)control).IsOpen);
				return false;
			});
			StartProgram(new BaseScene[] { open, closed }, new BaseScene[] { open });

			// StartProgram has already waited two frames. After two more, the open scene has been
			// updated at least three times and drawn just as often.
			WaitFrames(2);
			Assert.True(openEffect.Updates >= 3);
			Assert.Equal(openEffect.Updates, openEffect.Draws);
			// The scene that was added to UI but never opened is neither updated nor drawn.
			Assert.Equal(0, closedEffect.Updates + closedEffect.Draws);
			// Close reports SceneClosed with IsOpen already false, and the hook hears no other
			// event at all.
			open.Close();
			int updates = openEffect.Updates;
			WaitFrames(2);

			Assert.Equal(new[] { "SceneClosed Open False" }, heard);
			// After closing, further frames neither update nor draw the effect.
			Assert.Equal(updates, openEffect.Updates);
			Assert.Equal(updates, openEffect.Draws);
		}
		#endregion

		#region Xml
		[Fact]
		public void SceneSavedToXmlLoadsBackWithTheSameTreeAndValues()
		{
			var stack = new StackPanel
			{
				Identifier = "Options",
				Orientation = OrientationType.Vertical,
				ChildAlignment = StackPanelChildAlignment.Center,
				ChildMargin = 0.01f,
				Size = new Size(0.4f, 0.3f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
			};
			stack.Add(new Label { Identifier = "Title", Text = "Options", Size = new Size(0.4f, 0.05f) });
			var box = new CheckBox { Identifier = "Sound" };
			// A named material with a colour and margins, to check that each survives the round
			// trip.
			box.CheckBoxCheckedMaterial = new Material("Tick", Color.Green) { Margin = new Margin(0.001f, 0, 0, 0.002f) };
			box.SetChecked(true);
			stack.Add(box);
			var grid = new GridPanel { Identifier = "Items", RowCount = 2, ColumnCount = 3, Margin = new Margin(0, 0.35f, 0, 0) };
			grid.AddContent(new Button { Identifier = "Buy", DefaultMaterial = new Material("Coin") });
			Scene scene = OpenScene(stack, grid);
			scene.Identifier = "Menu";
			scene.Update();

			var root = new XmlNode("UserInterface");
			// The scene is saved under a UserInterface root, turned into text and parsed again, so
			// the load reads the same XML a file would contain.
			scene.SaveToXml(root, new XmlInfo(root, 8, LoadSaveMode.BasicUi));
			XmlNode reread = XmlNode.LoadSnippet(root.GetXmlText());
			var loaded = new Scene(true);
			// The first child of the reparsed root is the saved Scene node.
			loaded.LoadFromXml(reread.Children[0], new XmlInfo(reread));
			loaded.Open();
			loaded.Update();

			// Comparing the Describe output checks the whole tree line by line, down to areas and
			// materials.
			Assert.Equal(Describe(scene), Describe(loaded));
			var loadedStack = loaded.GetChild<StackPanel>("Options");
			Assert.Equal(OrientationType.Vertical, loadedStack.Orientation);
			Assert.Equal(StackPanelChildAlignment.Center, loadedStack.ChildAlignment);
			Assert.Equal(0.01f, loadedStack.ChildMargin);
			Assert.Equal("Options", loadedStack.GetChild<Label>("Title").Text);
			var loadedBox = loadedStack.GetChild<CheckBox>("Sound");
			Assert.True(loadedBox.IsChecked);
			Assert.NotNull(loadedBox.CheckboxLabel);
			Assert.Equal("Tick", loadedBox.CheckBoxCheckedMaterial.Name);
			Assert.Equal(Color.Green, loadedBox.CheckBoxCheckedMaterial.BlendColor);
			Assert.Equal(0.002f, loadedBox.CheckBoxCheckedMaterial.Margin.Bottom);
			// The loaded check box is checked, so its button uses exactly the checked material
			// instance that was loaded.
			Assert.Same(loadedBox.CheckBoxCheckedMaterial, loadedBox.CheckboxButton.DefaultMaterial);
			var loadedGrid = loaded.GetChild<GridPanel>("Items");
			Assert.Equal(2, loadedGrid.RowCount);
			Assert.Equal(3, loadedGrid.ColumnCount);
			Assert.Equal("Coin", loadedGrid.GetChild<Panel>("GridCell1x1").GetChild<Button>("Buy").DefaultMaterial.Name);
		}

		[Fact]
		public void SceneXmlWhoseButtonHasNoMarginLoadsWithTheButtonsDefaultMargin()
		{
			// The Button element has Type, Identifier and Size attributes but no Margin.
			XmlNode root = XmlNode.LoadSnippet("<UserInterface><Scene Type=\"Delta.UserInterface.Scenes.Scene\" " +
				"Identifier=\"Menu\" Size=\"(1, 0.6)\" Margin=\"0 0 0 0\"><Children>" +
				"<Button Type=\"Delta.UserInterface.Controls.Button\" Identifier=\"Buy\" Size=\"(0.2, 0.05)\" />" +
				"</Children></Scene></UserInterface>");
			var loaded = new Scene(true);

			loaded.LoadFromXml(root.Children[0], new XmlInfo(root));

			// Without a Margin attribute, the button keeps the margin a new Button has.
			Assert.Equal(new Button().Margin, loaded.GetChild<Button>("Buy").Margin);
		}
		#endregion

		#region Drawing
		[Fact]
		public void OpenSceneDrawsItsButtonsMaterialInTheFrame()
		{
			var button = new Button
			{
				Size = new Size(0.2f, 0.1f),
				HorizontalAlignment = HorizontalAlignmentType.Center,
				VerticalAlignment = VerticalAlignmentType.Center,
				DefaultMaterial = new Material(Color.Red),
			};
			var scene = new Scene();
			scene.Add(button);

			StartProgram(scene);
			WaitFrames(2);

			// The centred button covers x 0.4 to 0.6 and y 0.45 to 0.55, so both its centre and
			// the point (0.41, 0.46) are red.
			Assert.Equal(new byte[] { 255, 0, 0 }, PixelAt(new Point(0.5f, 0.5f)));
			Assert.Equal(new byte[] { 255, 0, 0 }, PixelAt(new Point(0.41f, 0.46f)));
			// Just left of the button and just above it, the frame is White.
			Assert.Equal(White, PixelAt(new Point(0.39f, 0.5f)));
			Assert.Equal(White, PixelAt(new Point(0.5f, 0.44f)));
		}
		#endregion
	}
}
