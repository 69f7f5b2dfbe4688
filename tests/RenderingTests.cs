/*
 * Tests rendering through the game's own code. StartProgram writes shaders, images, a font and a
 * camera path to the SD card, installs TestGame.Init and TestGame.Run hooks wrapped in Guard, then
 * starts the activity and creates the view's surface. RunFrames waits until the program quits and
 * returns the last frame shown. QuitProgram and WaitFor serve the tests that keep the program
 * running while they send input or lifecycle events. An exception in the game's code is stored in
 * failure and rethrown on the test thread, and Dispose quits a program still running and restores
 * the static state tests change. The circle, polygon, gather-mode and animation-group tests run
 * without starting the program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using Android.Views;
using BralaVan;
using BralaVan.Dynamic;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.Platforms.MonoDroid;
using Delta.Rendering;
using Delta.Rendering.Basics.Drawing;
using Delta.Rendering.Basics.Fonts;
using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Cameras;
using Delta.Rendering.Enums;
using Delta.Rendering.Models;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using StbImageWriteSharp;
using Xunit;
using AnimationData = Delta.Rendering.Models.AnimationData;
using Color = Delta.Utilities.Datatypes.Color;
using ContentAnimationData = Delta.ContentSystem.Graphics.AnimationData;

namespace Delta.Tests
{
	/// <summary>
	/// Fonts, materials, drawing, meshes, cameras and animations. Drawing tests start the program
	/// through the activity, draw in the game's code and read what the 800x480 surface shows
	/// (top row first): a point (x, y) of quadratic space is the pixel (x * 800, (y - 0.2) * 800).
	/// Their shaders, images, font and camera path are written into Rendering/ of the SD card
	/// folder, as the tests' content list says.
	/// </summary>
	public class RenderingTests : IDisposable
	{
		#region Helpers
		/// <summary>
		/// One vertex program shared by every shader: it passes color and texture coordinates
		/// through and transforms the position by WorldViewProjection.
		/// </summary>
		private const string VertexShader2D =
			"uniform mat4 WorldViewProjection;\nattribute vec4 vPosition;\nattribute vec4 vColor;\n" +
			"attribute vec2 vTexCoord;\nvarying vec4 color;\nvarying vec2 texCoord;\nvoid main()\n{\n" +
			"\tcolor = vColor;\n\ttexCoord = vTexCoord;\n\tgl_Position = WorldViewProjection * vPosition;\n}\n";
		/// <summary>
		/// Placed between the vertex code and each shader's pixel body; it opens the pixel
		/// program's header and main, and every pixelCode string closes it with its own brace.
		/// </summary>
		private const string Separator = "--##dsf##--\nprecision mediump float;\nuniform sampler2D DiffuseMap;\n" +
			"varying vec4 color;\nvarying vec2 texCoord;\nvoid main()\n{\n";
		/// <summary>
		/// Black, matching the BackgroundColor that Init sets.
		/// </summary>
		private static readonly byte[] Background = { 0, 0, 0 };
		private MonoDroidActivity activity;

		/// <summary>
		/// Captured when the instance is built; xUnit builds a new instance for each test, and
		/// Dispose restores the value.
		/// </summary>
		private readonly Color oldBackground = Screen.BackgroundColor;

		public void Dispose()
		{
			if (activity != null && !activity.IsFinishing)
				QuitProgram();
			Mesh.IsGatherMode = false;
			Screen.BackgroundColor = oldBackground;
		}

		/// <summary>
		/// Writes the rendering content: shaders (with their vertex formats), the images, the
		/// font (8x8 glyphs A, V and W; A and V kerned by -2 both ways, V before W by -3) and a camera
		/// path.
		/// </summary>
		private static void WriteContent()
		{
			// Position, color and UV, shared by the colored and glyph shaders.
			VertexFormat colored2D = Format(VertexElementType.Position2D, VertexElementType.Color,
				VertexElementType.TextureUV);
			WriteShader("Shaders/Colored.shader", ShaderFeatureFlags.Texture0 | ShaderFeatureFlags.VertexColor,
				colored2D, "\tgl_FragColor = texture2D(DiffuseMap, texCoord) * color;\n}\n");
			WriteShader("Rendering/Textured.shader", ShaderFeatureFlags.Texture0,
				Format(VertexElementType.Position2D, VertexElementType.TextureUV),
				"\tgl_FragColor = texture2D(DiffuseMap, texCoord);\n}\n");
			WriteShader("Rendering/Glyph.shader", ShaderFeatureFlags.Texture0 | ShaderFeatureFlags.AlphaMask,
				colored2D, "\tgl_FragColor = vec4(color.rgb, color.a * texture2D(DiffuseMap, texCoord).a);\n}\n");
			WriteShader("Rendering/Billboard.shader", ShaderFeatureFlags.Texture1_ColorBlend,
				Format(VertexElementType.Position3D, VertexElementType.Color, VertexElementType.TextureUV),
				"\tgl_FragColor = texture2D(DiffuseMap, texCoord) * color;\n}\n");
			WriteShader("Rendering/Lines2D.shader", ShaderFeatureFlags.UI2D | ShaderFeatureFlags.NoTexturing |
				ShaderFeatureFlags.ColoredVertices, Format(VertexElementType.Position2D, VertexElementType.Color),
				"\tgl_FragColor = color;\n}\n");
			WriteShader("Rendering/Lines3D.shader", ShaderFeatureFlags.NoTexturing | ShaderFeatureFlags.ColoredVertices,
				Format(VertexElementType.Position3D, VertexElementType.Color), "\tgl_FragColor = color;\n}\n");
			WriteShader("Rendering/Mesh.shader", ShaderFeatureFlags.LightMap | ShaderFeatureFlags.UseShadowMap, Format(VertexElementType.Position3D, VertexElementType.TextureUV),
				"\tgl_FragColor = texture2D(DiffuseMap, texCoord);\n}\n");
			// Every image is opaque; Font.png is 16x8 white, two 8x8 cells. Under the alpha-mask
			// glyph shader, each glyph therefore draws a solid 8x8 block in the text color.
			WritePng("Rendering/White.png", 4, 4, (x, y) => new byte[] { 255, 255, 255, 255 });
			WritePng("Rendering/Blue.png", 4, 4, (x, y) => new byte[] { 0, 0, 255, 255 });
			WritePng("Rendering/Font.png", 16, 8, (x, y) => new byte[] { 255, 255, 255, 255 });
			WriteFile("Rendering/Font.xml", Encoding.UTF8.GetBytes(
				"<Font LineHeight=\"8\">\n\t<Bitmap Filename=\"RenderingFontImage\" Width=\"16\" Height=\"8\" />\n" +
				"\t<Glyphs>\n\t\t<Glyph char=\"A\" bitmap=\"0\" uv=\"0 0 8 8\" advanceWidth=\"8\" />\n" +
				"\t\t<Glyph char=\"V\" bitmap=\"0\" uv=\"8 0 8 8\" advanceWidth=\"8\" />\n" +
				"\t\t<Glyph char=\"W\" bitmap=\"0\" uv=\"8 0 8 8\" advanceWidth=\"8\" />\n\t</Glyphs>\n" +
				"\t<Kernings>\n\t\t<Kerning first=\"A\" second=\"V\" distance=\"-2\" />\n" +
				"\t\t<Kerning first=\"V\" second=\"A\" distance=\"-2\" />\n" +
				"\t\t<Kerning first=\"V\" second=\"W\" distance=\"-3\" />\n\t</Kernings>\n</Font>\n"));
			var stream = new MemoryStream();
			// Both path entries hold the same view, so the path camera shows one view throughout.
			var cameraPath = new CameraData(null)
			{
				Name = "RenderingCameraPath",
				FieldOfView = 80,
				Path = new[] { PathView, PathView },
			};
			cameraPath.Save(new BinaryWriter(stream));
			WriteFile("Rendering/CameraPath.data", stream.ToArray());
		}

		/// <summary>
		/// The view the camera path holds: at (0, -5, 1) looking at the origin.
		/// </summary>
		private static readonly Matrix PathView = Matrix.CreateLookAt(new Vector(0, -5, 1), Vector.Zero, Vector.UnitZ);

		private static VertexFormat Format(params VertexElementType[] types)
		{
			// One element per type, in the order given.
			return new VertexFormat(types.Select(type => new VertexElement(type, false)).ToArray());
		}

		private static void WriteShader(string path, ShaderFeatureFlags flags, VertexFormat format, string pixelCode)
		{
			var shader = new ShaderData(flags, true);
			shader.ShaderCode = VertexShader2D + Separator + pixelCode;
			shader.VertexFormat = format;
			var stream = new MemoryStream();
			shader.Save(new BinaryWriter(stream));
			WriteFile(path, stream.ToArray());
		}

		private static void WritePng(string path, int width, int height, Func<int, int, byte[]> pixel)
		{
			// RGBA, row by row: pixel (x, y) starts at byte (y * width + x) * 4.
			var pixels = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					pixel(x, y).CopyTo(pixels, (y * width + x) * 4);
			var stream = new MemoryStream();
			new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
			WriteFile(path, stream.ToArray());
		}

		private static void WriteFile(string path, byte[] bytes)
		{
			// The folder is created first, because the first content write runs before the
			// Rendering folder exists.
			string file = FileHelper.GetSdCardPath(path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
		}

		/// <summary>
		/// Starts the program through the activity with the rendering content: init runs first,
		/// then frame(n) in each frame until it returns true (or throws), which quits. MaterialManager
		/// draws the screen pass. Returns what the surface showed last.
		/// </summary>
		private byte[] RunFrames(RunDelegate init, Func<int, bool> frame)
		{
			Surface surface = StartProgram(init, frame);
			// The program must finish before the frame is read, and a stored failure is rethrown
			// first.
			Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));
			RethrowFailure();
			return surface.ShownFrame;
		}

		/// <summary>
		/// Set by Guard on the game's side and read by the test thread.
		/// </summary>
		private Exception failure;
		/// <summary>
		/// The number of Run calls so far; frame callbacks receive it after it is incremented.
		/// </summary>
		private int frames;

		/// <summary>
		/// Starts the program as RunFrames does and returns the surface it shows on, while the
		/// program keeps running.
		/// </summary>
		private Surface StartProgram(RunDelegate init, Func<int, bool> frame)
		{
			// Both are reset so a failure or frame count from an earlier start cannot leak into
			// this run.
			WriteContent();
			failure = null;
			frames = 0;
			TestGame.Init = () => Guard(() =>
			{
				// Set before the caller's init, so an init may still change them.
				Screen.BackgroundColor = new Color(0, 0, 0, 1);
				MaterialManager.RenderPass = RenderPasses.ScreenPass;
				init();
			});
			TestGame.Run = () => Guard(() =>
			{
				// The first call receives 1; after a failure, frame is no longer called.
				if (failure == null && frame(++frames))
					Application.Quit();
			});
			activity = AndroidHost.Start();
			MonoDroidGameView view = MonoDroidActivity.OurGameView;
			view.CreateSurface();
			return view.Holder.Surface;
		}

		/// <summary>
		/// Stores the exception and quits, so a wait on IsFinishing ends instead of timing out.
		/// </summary>
		private void Guard(Action code)
		{
			try
			{
				code();
			}
			catch (Exception ex)
			{
				failure = ex;
				Application.Quit();
			}
		}

		private void RethrowFailure()
		{
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		private void QuitProgram()
		{
			Application.Quit();
			Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));
			RethrowFailure();
		}

		/// <summary>
		/// Waits until the game's code ran the frame after condition held.
		/// </summary>
		private void WaitFor(Func<bool> condition)
		{
			// First waits for the condition, then for frames to pass frame + 1. If frames is 5
			// when the condition holds, it waits until 7, because frame 6 may already have been
			// running.
			Assert.True(AndroidHost.RunUntil(() => failure != null || condition()));
			RethrowFailure();
			int frame = frames;
			Assert.True(AndroidHost.RunUntil(() => failure != null || frames > frame + 1));
			RethrowFailure();
		}

		/// <summary>
		/// Red, green and blue of the pixel.
		/// </summary>
		private static byte[] Pixel(byte[] screen, int x, int y)
		{
			// Four bytes per pixel and 800 per row: (400, 240) starts at (240 * 800 + 400) * 4 =
			// 769,600.
			return screen.Skip((y * 800 + x) * 4).Take(3).ToArray();
		}

		/// <summary>
		/// Whether any pixel shows the color (each channel within 1).
		/// </summary>
		private static bool Shows(byte[] screen, byte[] color)
		{
			// Steps over whole pixels and ignores alpha.
			for (int index = 0; index < screen.Length; index += 4)
				if (Math.Abs(screen[index] - color[0]) <= 1 && Math.Abs(screen[index + 1] - color[1]) <= 1 &&
					Math.Abs(screen[index + 2] - color[2]) <= 1)
					return true;
			return false;
		}

		private static void AssertNear(Matrix expected, Matrix actual)
		{
			float[] e = { expected.M11, expected.M12, expected.M13, expected.M14, expected.M21, expected.M22,
				expected.M23, expected.M24, expected.M31, expected.M32, expected.M33, expected.M34, expected.M41,
				expected.M42, expected.M43, expected.M44 };
			float[] a = { actual.M11, actual.M12, actual.M13, actual.M14, actual.M21, actual.M22, actual.M23,
				actual.M24, actual.M31, actual.M32, actual.M33, actual.M34, actual.M41, actual.M42, actual.M43,
				actual.M44 };
			// The message names the element: index 5 gives "M22".
			for (int index = 0; index < 16; index++)
				Assert.True(Math.Abs(e[index] - a[index]) < 0.001f, "M" + (index / 4 + 1) + (index % 4 + 1) +
					": expected " + e[index] + ", got " + a[index]);
		}

		private static Matrix Times(Matrix first, Matrix second)
		{
			// Times(a, b) gives a * b, used as view times projection.
			Matrix result = Matrix.Identity;
			Matrix.Multiply(ref first, ref second, ref result);
			return result;
		}

		private static Matrix Perspective(float fieldOfView)
		{
			// The screen's aspect ratio, a near plane of 0.45 and a far plane of 120.
			return Matrix.CreatePerspective(fieldOfView, Screen.AspectRatio, 0.45f, 120f);
		}

		/// <summary>
		/// A box mesh (1x1x1) at offset, drawn with the mesh shader and the blue image.
		/// </summary>
		private static MeshData BoxData(string name, Vector offset, string imageName)
		{
			var data = new MeshData(name);
			data.Geometry = GeometryData.CreateBox(Format(VertexElementType.Position3D, VertexElementType.TextureUV),
				1, 1, 1);
			data.Material = new MaterialData { ShaderName = "RenderingMeshShader", DiffuseMapName = imageName };
			data.PositionOffset = offset;
			return data;
		}

		/// <summary>
		/// A keyframe table of one bone: rows 0 to 4 move it to (1, 0, 0), rows 5 to 11 to (0, 2, 0).
		/// </summary>
		private static ContentAnimationData Keyframes()
		{
			// Twelve rows of one bone each, with the identity rotation (0, 0, 0, 1).
			var frames = new AnimationBoneData[12][];
			for (int row = 0; row < frames.Length; row++)
				frames[row] = new[]
				{
					new AnimationBoneData
					{
						ScaleAndTranslation = Matrix.CreateScaleAndTranslation(Vector.One,
							row < 5 ? new Vector(1, 0, 0) : new Vector(0, 2, 0)),
						Rotation = new Quaternion(0, 0, 0, 1),
					}
				};
			// The first table has one null row for each keyframe row.
			return new ContentAnimationData(new Matrix[frames.Length][], frames);
		}

		private static AnimationData Clip(string name, int start, int end, bool looped, float blendTime)
		{
			// start and end are keyframe rows.
			return new AnimationData(start, end, looped, blendTime) { Name = name };
		}
		#endregion

		#region Fonts
		[Fact]
		public void FontLoadsFromItsXmlAndImageMeasuresKernedTextAndWritesItWhereAndInTheColourAsked()
		{
			Font font = null;
			float width = 0;
			// Point (0.5, 0.5) is pixel (400, 240), so a red pixel there with black 10 pixels to
			// the left and above places the glyph.
			byte[] screen = RunFrames(() => font = new Font("RenderingFont", 16, FontStyle.Normal), frame =>
			{
				width = font.TextWidth("AV");
				font.Write(new Point(0.5f, 0.5f), "A", Color.Red);
				return frame == 2;
			});

			// Fonts draw in the GUI layer.
			Assert.Equal(RenderLayer.GUI, font.DrawLayer);
			// 9 pixels of advance each (the width plus one), less 2 of kerning; the first glyph's
			// middle is rounded down to whole pixels.
			Assert.Equal(15.5f / 800, width, 5);
			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 400, 240));
			Assert.Equal(Background, Pixel(screen, 390, 240));
			Assert.Equal(Background, Pixel(screen, 400, 230));
		}

		[Fact]
		public void PairWhoseRightGlyphStartsNoPairIsMeasuredAndDrawnKerned()
		{
			Font font = null;
			float width = 0;
			byte[] screen = RunFrames(() => font = new Font("RenderingFont", 16, FontStyle.Normal), frame =>
			{
				width = font.TextWidth("VW");
				font.Write(new Point(0.5f, 0.5f), "VW", Color.Red);
				return frame == 2;
			});

			// As "AV", with 3 pixels of kerning: the glyphs overlap and cover 393 to 406.
			Assert.Equal(14.5f / 800, width, 5);
			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 399, 240));
			Assert.Equal(Background, Pixel(screen, 407, 240));
		}

		[Fact]
		public void TextWithALineBreakMeasuresAsItsWidestLineAndCentresEachLine()
		{
			Font font = null;
			float width = 0;
			byte[] screen = RunFrames(() => font = new Font("RenderingFont", 16, FontStyle.Normal), frame =>
			{
				width = font.TextWidth("AV\nA");
				// The rectangle spans pixels 320 to 480 across and 200 to 280 down, so its centre
				// is (400, 240).
				font.Write(new Rectangle(0.4f, 0.45f, 0.2f, 0.1f), "A\nAV", Color.Red, 0, TextAlignmentType.Center);
				return frame == 2;
			});

			// The same width as "AV" alone: the wider line decides.
			Assert.Equal(15.5f / 800, width, 5);
			// Centred on 400: "A" covers 396 to 403, "AV" 8 pixels below it 392 to 406.
			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 402, 240));
			Assert.Equal(Background, Pixel(screen, 394, 240));
			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 393, 248));
			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 406, 248));
		}
		#endregion

		#region Materials
		[Fact]
		public void MaterialsQueueQuadsThatMaterialManagerDrawsInTheirLayerAndBlendMode()
		{
			Material2D blue = null;
			Material2DColored green = null, added = null, front = null;
			Material3DColored billboard = null;
			byte[] screen = RunFrames(() =>
			{
				// The camera from (0, -5, 0) looking at the origin is what puts the billboard at
				// the screen centre.
				new LookAtCamera(new Vector(0, -5, 0), Vector.Zero);
				blue = new Material2D("RenderingBlue");
				green = new Material2DColored(Color.Green);
				added = new Material2DColored(Color.Blue) { blendMode = BlendMode.Add };
				front = new Material2DColored(Color.Red) { DrawLayer = RenderLayer.Front };
				billboard = new Material3DColored("White4x4") { BlendColor = Color.Yellow };
			}, frame =>
			{
				// Drawn before the blue quad into the same rectangle, pixels 80 to 160 both ways,
				// centre (120, 120).
				front.Draw(new Rectangle(0.1f, 0.3f, 0.1f, 0.1f));
				blue.Draw(new Rectangle(0.1f, 0.3f, 0.1f, 0.1f));
				blue.Draw(new Rectangle(0.1f, 0.6f, 0.1f, 0.1f));
				// Pixels 560 to 640 across, centre 600; the added blue then lands on the green.
				green.Draw(new Rectangle(0.7f, 0.3f, 0.1f, 0.1f));
				added.Draw(new Rectangle(0.7f, 0.3f, 0.1f, 0.1f));
				// A unit billboard at the origin, yellow from its blend color, covers the screen
				// centre.
				billboard.Draw(Vector.Zero, new Size(1), 0);
				// Queued in the first frame only, so the last frame does not show it.
				if (frame == 1)
					blue.Draw(new Rectangle(0.4f, 0.6f, 0.1f, 0.1f));
				return frame == 2;
			});

			Assert.Equal(RenderLayer.Normal, blue.DrawLayer);
			Assert.Equal(RenderLayer.NormalWithDepth, billboard.DrawLayer);
			// The front layer draws over the normal one, whatever the order of the calls.
			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 120, 120));
			Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(screen, 120, 360));
			// Added blue onto green.
			Assert.Equal(new byte[] { 0, 255, 255 }, Pixel(screen, 600, 120));
			Assert.Equal(new byte[] { 255, 255, 0 }, Pixel(screen, 400, 240));
			// The frame-1 quad would cover 320 to 400 both ways, centre (360, 360).
			Assert.Equal(Background, Pixel(screen, 360, 360));
		}

		[Fact]
		public void TextAndSpriteAreDrawnAgainInTheNewContextAfterHomeAndBack()
		{
			Font font = null;
			Material2D sprite = null;
			StartProgram(() =>
			{
				font = new Font("RenderingFont", 16, FontStyle.Normal);
				sprite = new Material2D("RenderingBlue");
			}, frame =>
			{
				sprite.Draw(new Rectangle(0.1f, 0.3f, 0.1f, 0.1f));
				font.Write(new Point(0.5f, 0.5f), "A", Color.Red);
				return false;
			});
			// Two frames drawn in the first surface.
			WaitFor(() => frames >= 2);
			MonoDroidGameView view = MonoDroidActivity.OurGameView;
			// The order Android uses for Home and back: pause, stop and surface destroyed, then
			// restart, start, resume and a new surface.
			activity.PerformPause();
			activity.PerformStop();
			view.DestroySurface();
			activity.PerformRestart();
			activity.PerformStart();
			activity.PerformResume();
			view.CreateSurface();
			// A frame after the new surface proves the drawing reached the new context.
			int framesBefore = frames;
			WaitFor(() => frames > framesBefore);
			// Read before QuitProgram, while the program still runs.
			byte[] screen = view.Holder.Surface.ShownFrame;
			QuitProgram();

			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 400, 240));
			Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(screen, 120, 120));
		}

		[Fact]
		public void PlaneTurnsByItsRotationAndClippedQuadsKeepToTheirArea()
		{
			Material3DColored plane = null;
			Material2DColored clipped = null;
			byte[] screen = RunFrames(() =>
			{
				new LookAtCamera(new Vector(0, -5, 0), Vector.Zero);
				plane = new Material3DColored("White4x4") { BlendColor = Color.Green };
				clipped = new Material2DColored(Color.Red) { DrawLayer = RenderLayer.GUIRoundedDynamic };
			}, frame =>
			{
				// A thin plane along x, turned a quarter to lie along y.
				plane.DrawPlane(Vector.Zero, new Size(4, 0.2f), 90);
				// The quad spans pixels 80 to 240 across, the clip area only 80 to 160, so (120,
				// 120) is red and (200, 120) stays black.
				clipped.Draw(new Rectangle(0.1f, 0.3f, 0.2f, 0.2f), new Rectangle(0.1f, 0.3f, 0.1f, 0.2f));
				return frame == 2;
			});

			Assert.Equal(new byte[] { 0, 255, 0 }, Pixel(screen, 400, 160));
			Assert.Equal(Background, Pixel(screen, 300, 240));
			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 120, 120));
			Assert.Equal(Background, Pixel(screen, 200, 120));
		}
		#endregion

		#region Drawing primitives
		[Fact]
		public void LineBoxCircleRectAndPolygonDraw()
		{
			// Half a pixel in quadratic units, which puts the outline's edges on pixel centres.
			const float HalfPixel = 0.5f / 800;
			byte[] screen = RunFrames(() => new LookAtCamera(new Vector(0, -5, 0), Vector.Zero), frame =>
			{
				Rect.DrawFilled(new Rectangle(0.1f, 0.3f, 0.1f, 0.1f), Color.Red);
				// Pixels 240 to 320 across and 80 to 160 down: the top edge at (280, 80) is green
				// and the inside at (280, 120) is empty.
				Rect.DrawOutline(new Rectangle(0.3f + HalfPixel, 0.3f + HalfPixel, 0.1f, 0.1f), Color.Green);
				// Centre (0.75, 0.35) is pixel (600, 120), and the radius of 0.05 is 40 pixels.
				Circle.DrawFilled(new Point(0.75f, 0.35f), 0.05f, Color.Blue);
				// A triangle in the x-z plane at y 0, facing the camera, over the screen centre.
				Polygon.DrawPolygon(new Vector(-0.5f, 0, -0.5f), new Vector(0.5f, 0, -0.5f), new Vector(0, 0, 0.5f),
					Color.Yellow);
				Line.Draw(new Vector(-2, 0, -1.5f), new Vector(2, 0, -1.5f), Color.Teal);
				Box.DrawOutline(new Vector(-1, -1, -1), new Vector(1, 1, 1), Color.White);
				return frame == 2;
			});

			Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(screen, 120, 120));
			Assert.Equal(new byte[] { 0, 255, 0 }, Pixel(screen, 280, 80));
			Assert.Equal(Background, Pixel(screen, 280, 120));
			Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(screen, 600, 120));
			Assert.Equal(new byte[] { 255, 255, 0 }, Pixel(screen, 400, 240));
			// Shows is used where the projected position of the line and box edges is not checked
			// pixel by pixel.
			Assert.True(Shows(screen, new byte[] { 0, 128, 128 }));
			Assert.True(Shows(screen, new byte[] { 255, 255, 255 }));
		}

		[Fact]
		public void CirclePointsGoAroundTheCenterAndPolygonsSaveAndLoad()
		{
			// Five points span one turn, with the last repeating the first: four 90-degree steps.
			// The first point is the centre plus (0, 2, 0) and the second the centre plus (2, 0,
			// 0).
			Vector[] points = Circle.GetCirclePoints(new Vector(1, 2, 3), 2, 5);
			Assert.Equal(5, points.Length);
			Assert.Equal(new Vector(1, 4, 3), points[0]);
			Assert.True(Vector.Distance(new Vector(3, 2, 3), points[1]) < 0.0001f);
			Assert.True(Vector.Distance(points[0], points[4]) < 0.0001f);

			var saved = new Polygon { position1 = Vector.UnitX, position2 = Vector.UnitY, position3 = Vector.UnitZ,
				color = Color.Red };
			var stream = new MemoryStream();
			saved.Save(new BinaryWriter(stream));
			// Rewinds so Load reads what Save wrote.
			stream.Position = 0;
			var loaded = new Polygon();
			loaded.Load(new BinaryReader(stream));
			Assert.Equal(new[] { Vector.UnitX, Vector.UnitY, Vector.UnitZ },
				new[] { loaded.position1, loaded.position2, loaded.position3 });
			Assert.True(loaded.color == Color.Red);
			// Load consumes exactly the bytes Save wrote.
			Assert.Equal(stream.Length, stream.Position);
		}
		#endregion

		#region Meshes and levels
		[Fact]
		public void MeshFromMeshDataAndLevelFromLevelDataDraw()
		{
			Mesh mesh = null;
			Level level = null;
			byte[] screen = RunFrames(() =>
			{
				new LookAtCamera(new Vector(0, -5, 0), Vector.Zero);
				mesh = new Mesh(BoxData("RenderingBlueBox", new Vector(-1.5f, 0, 0), "RenderingBlue"));
				var levelData = new LevelData("RenderingLevel");
				levelData.optimizedMeshes.Add(BoxData("RenderingWhiteBox", new Vector(1.5f, 0, 0), "White4x4"));
				level = new Level(levelData, "RenderingShadowMap");
			}, frame =>
			{
				// PreciseColor.Unused draws the mesh with no blend color.
				mesh.Draw(ref Matrix.Identity, null, PreciseColor.Unused);
				level.Draw(ref Matrix.Identity);
				return frame == 2;
			});

			// The boxes stand on the ground (z 0 to 1), left and right of the middle.
			Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(screen, 262, 200));
			// The boxes at x -1.5 and 1.5 appear mirrored about the centre: 400 - 138 and 400 +
			// 138.
			Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(screen, 538, 200));
			Assert.Equal(Background, Pixel(screen, 400, 200));
			Assert.Equal(Background, Pixel(screen, 262, 260));
			// The level's single mesh is rendered.
			Assert.Equal(1, level.RenderedMeshes);
			Assert.Equal("TexturedShader3DLightMapUseShadow", level.levelMeshes[0].Material.shader.Name);
		}

		[Fact]
		public void FrustumKeepsMeshesInViewAndDropsThoseBehindTheCamera()
		{
			var results = new List<bool>();
			Level level = null;
			RunFrames(() =>
			{
				new LookAtCamera(new Vector(0, -5, 0), Vector.Zero);
				var levelData = new LevelData("RenderingLevel");
				levelData.optimizedMeshes.Add(BoxData("RenderingSeenBox", Vector.Zero, "White4x4"));
				levelData.optimizedMeshes.Add(BoxData("RenderingHiddenBox", new Vector(0, -10, 0), "White4x4"));
				level = new Level(levelData, "RenderingShadowMap") { IsFrustumCullingOn = true };
			}, frame =>
			{
				Mesh box = level.levelMeshes[0];
				// Camera at (0, -5, 0) looking along +y: the origin and (1.5, 0, 1) are inside;
				// (0, -10, 0) is behind it, (50, 0, 0) far off to the side, and (0, 200, 0) 205
				// away, past the far plane of 120.
				foreach (Vector position in new[] { Vector.Zero, new Vector(0, -10, 0), new Vector(50, 0, 0),
					new Vector(0, 200, 0), new Vector(1.5f, 0, 1) })
					results.Add(Level.IsInsideViewFrustum(box, BaseCamera.Current, position));
				level.Draw(ref Matrix.Identity);
				return frame == 2;
			});

			// Only the first frame's five results, since each frame adds five more.
			Assert.Equal(new[] { true, false, false, false, true }, results.Take(5));
			// Culling leaves only the box in front of the camera.
			Assert.Equal(1, level.RenderedMeshes);
		}

		[Fact]
		public void GatherModeQueuesDrawsWithTheMeshsPositionOffset()
		{
			var mesh = new Mesh(BoxData("RenderingGatheredBox", new Vector(1, 2, 3), "White4x4"), false);
			// The queue is static, so it is emptied before the test counts on its order.
			Mesh.DrawCallList.Clear();
			Mesh.IsGatherMode = true;
			Matrix moved = Matrix.CreateTranslation(new Vector(10, 0, 0));

			mesh.Draw(ref moved, null, new PreciseColor { R = 255 });
			mesh.Draw(ref moved, (BaseMaterial)null);

			MeshDrawCall blended = Mesh.DrawCallList.Dequeue();
			// The draw matrix's translation (10, 0, 0) plus the mesh's offset (1, 2, 3).
			Assert.Equal(new Vector(11, 2, 3), blended.DrawMatrix.Translation);
			Assert.Equal(255, blended.BlendColor.R);
			Assert.Equal(new Vector(11, 2, 3), Mesh.DrawCallList.Dequeue().DrawMatrix.Translation);
		}
		#endregion

		#region Cameras
		[Fact]
		public void CamerasSetTheScreensViewAndProjectionFromPositionTargetAndPath()
		{
			var seen = new List<Matrix>();
			var expected = new List<Matrix>();
			Vector isometricPosition = Vector.Zero;
			RunFrames(() => new LookAtCamera(new Vector(1, -4, 2), new Vector(0, 0, 1)), frame =>
			{
				seen.Add(Screen.ViewProjection3D);
				if (frame == 1)
				{
					// A LookAtCamera uses a 60-degree field of view.
					expected.Add(Times(Matrix.CreateLookAt(new Vector(1, -4, 2), new Vector(0, 0, 1), Vector.UnitZ),
						Perspective(MathHelper.DegreeToRadians(60))));
					// From target (2, 2, 0) the isometric camera sits at (1, 1, 1) and looks along
					// (1, 1, -1), as the frame-2 expectation assumes.
					isometricPosition = new IsometricCamera(new Vector(2, 2, 0)).Position;
				}
				else if (frame == 2)
				{
					expected.Add(Times(Matrix.CreateLookAt(isometricPosition, isometricPosition + new Vector(1, 1, -1),
						Vector.UnitZ), Matrix.CreateOrthographic(0, 800, 480, 0, -10000, 1000)));
					new PathCamera("RenderingCameraPath");
				}
				else
					expected.Add(Times(PathView, Perspective(MathHelper.DegreeToRadians(80) / 1.333f)));
				return frame == 3;
			});

			Assert.Equal(new Vector(1, 1, 1), isometricPosition);
			// Each frame records the camera active in it, and a camera created in frame n shows
			// from frame n + 1, so seen[i] matches expected[i].
			for (int frame = 0; frame < 3; frame++)
				AssertNear(expected[frame], seen[frame]);
		}

		[Fact]
		public void GameCameraPlaysItsPathAndHandsOverToTheFreeCameraWhileTouched()
		{
			GameCamera game = null;
			Matrix pathScreen = Matrix.Identity;
			StartProgram(() => game = new GameCamera(new[] { PathView, PathView }), frame =>
			{
				if (frame == 2)
					pathScreen = Screen.ViewProjection3D;
				return false;
			});
			WaitFor(() => frames >= 2);
			// While its path plays, the game camera uses the path view with a 60-degree
			// projection.
			AssertNear(Times(PathView, Perspective(MathHelper.DegreeToRadians(60))), pathScreen);
			Assert.Same(game, BaseCamera.Current);

			// A touch at the screen centre hands control to a free camera.
			activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 400, 240, 0));
			WaitFor(() => BaseCamera.Current is FreeCamera);
			var free = (FreeCamera)BaseCamera.Current;
			Assert.True(Vector.Distance(new Vector(0, -5, 1), free.Position) < 0.5f);
			// The free camera takes the path's view: looking 1 down for 5 ahead.
			Assert.Equal(-MathHelper.Asin(1 / MathHelper.Sqrt(26)), free.Pitch, 2);
			float roll = free.Roll;
			// An 80-pixel drag to the right.
			activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, 480, 240, 0));
			WaitFor(() => free.Roll != roll);
			activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 480, 240, 0));
			WaitFor(() => Delta.InputSystem.Input.Touch.GetState(0) != Delta.InputSystem.InputState.On);
			QuitProgram();

			// 80 pixels are 0.1 of the screen's width: 27.5 degrees.
			Assert.Equal(27.5f, free.Roll - roll, 2);
		}

		[Fact]
		public void LookAtCameraTurnsFasterWithCtrlAndSlowerWithShift()
		{
			LookAtCamera camera = null;
			StartProgram(() => camera = new LookAtCamera(new Vector(0, -5, 0), Vector.Zero), frame => false);
			var turns = new List<float>();
			foreach (Keycode key in new[] { Keycode.CtrlLeft, Keycode.ShiftLeft })
			{
				// The key is pressed before the touch, so the drag is measured with the modifier
				// held.
				activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, key));
				activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 400, 240, 0));
				WaitFor(() => Delta.InputSystem.Input.Touch.GetState(0) == Delta.InputSystem.InputState.On);
				float before = camera.Rotation.X;
				activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, 408, 240, 0));
				WaitFor(() => camera.Rotation.X != before);
				// The turn is the drop in Rotation.X.
				turns.Add(before - camera.Rotation.X);
				activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 408, 240, 0));
				activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, key));
				// The key is released and the touch lifted before the next key's round.
				WaitFor(() => Delta.InputSystem.Input.Touch.GetState(0) != Delta.InputSystem.InputState.On);
			}
			QuitProgram();

			// 8 pixels are 0.01 of the screen's width: 2.75 degrees, 5 times with Ctrl, a fifth with Shift.
			Assert.Equal(13.75f, turns[0], 2);
			Assert.Equal(0.55f, turns[1], 2);
		}
		#endregion

		#region Animation
		[Fact]
		public void AnimationPlaysBlendsAndUpdatesTheKeyframeBoneMatrices()
		{
			var animation = new Animation(Keyframes());
			// A covers rows 0 to 4, looped, with a one-second blend; B covers rows 5 to 10, not
			// looped, with no blend.
			AnimationData clipA = Clip("A", 0, 4, true, 1), clipB = Clip("B", 5, 10, false, 0);
			// A frame trigger at A's frame 0, reported as "ATrue" when it starts.
			clipA.FrameStartIndices.Add(0);
			var triggers = new List<string>();
			animation.FrameTriggerEvent = (name, isStarting) => triggers.Add(name + isStarting);
			AnimationData finished = null;
			Vector whenFinished = Vector.Zero;
			var blended = new List<Vector>();
			// Before any update, the bone shows row 0: (1, 0, 0).
			Assert.Equal(new Vector(1, 0, 0), animation.CurrentBoneMatrices[0].Translation);

			// Frame 1 may come long after the last frame of an earlier test, so clips start in frame 2.
			RunFrames(() => { }, frame =>
			{
				if (frame == 2)
					animation.PlayAnimation(clipB);
				if (frame < 2)
					return false;
				// First phase: update until B reports that it has finished, then play A.
				if (finished == null)
				{
					finished = animation.Update();
					whenFinished = animation.CurrentBoneMatrices[0].Translation;
					if (finished != null)
						animation.PlayAnimation(clipA);
					return false;
				}
				animation.Update();
				// Once A runs without blending, blend to B a single time.
				if (blended.Count == 0 && !animation.IsBlending)
				{
					animation.BlendAnimation(clipB);
					Assert.True(animation.IsBlending);
				}
				blended.Add(animation.CurrentBoneMatrices[0].Translation);
				// Stops after 20 samples taken during and after the blend.
				return blended.Count == 20;
			});

			Assert.Same(clipB, finished);
			Assert.Equal(new Vector(0, 2, 0), whenFinished);
			Assert.Contains("A" + true, triggers);
			Assert.Equal(new Vector(1, 0, 0), blended[0]);
			// Blending from A (1, 0, 0) to B (0, 2, 0) over a second: on the way, not there yet.
			Assert.Contains(blended, position => position.X > 0.5f && position.X < 1 &&
				Math.Abs(position.X + position.Y / 2 - 1) < 0.0001f);

			// A table without keyframes has no bones and nothing to play.
			var empty = new Animation(new ContentAnimationData(new Matrix[0][], new AnimationBoneData[0][]));
			Assert.Null(empty.Update());
			Assert.Empty(empty.CurrentBoneMatrices);
		}

		[Fact]
		public void FirstUpdateAfterPlayAnimationWithoutBlendShowsTheNewClip()
		{
			var animation = new Animation(Keyframes());
			Vector shown = Vector.Zero;
			RunFrames(() => { }, frame =>
			{
				if (frame < 2)
					return false;
				// The default clip (rows 0 to 11, blend length 0) runs; B holds (0, 2, 0) all along.
				animation.PlayAnimation(Clip("B", 5, 11, true, 0));
				animation.Update();
				shown = animation.CurrentBoneMatrices[0].Translation;
				return true;
			});

			Assert.Equal(new Vector(0, 2, 0), shown);
		}

		/// <summary>
		/// About 400 ms of updates on the default clip must reach the rows from 5 on, which hold
		/// (0, 2, 0).
		/// </summary>
		[Fact]
		public void DefaultClipRunsThroughAllKeyframeRows()
		{
			var animation = new Animation(Keyframes());
			var translations = new List<Vector>();
			long start = 0;
			RunFrames(() => start = Time.Milliseconds, frame =>
			{
				animation.Update();
				translations.Add(animation.CurrentBoneMatrices[0].Translation);
				return Time.Milliseconds - start > 400;
			});

			Assert.Contains(new Vector(0, 2, 0), translations);
		}

		[Fact]
		public void AnimationGroupPicksTheNextClipInEachPlayType()
		{
			// The empty names are replaced by the group's name, as the check of clips[2] shows.
			var clips = new[] { Clip("", 0, 10, false, 0), Clip("", 10, 20, false, 0), Clip("", 20, 30, false, 0) };
			var sequential = new AnimationGroup("Walk", clips, AnimationPlayType.Sequential);
			// Sequential play goes round in order: 0, 1, 2, then 0 again.
			Assert.Equal(new[] { 0, 1, 2, 0 }, Enumerable.Range(0, 4).Select(_ =>
				Array.IndexOf(clips, sequential.GetNext())));
			Assert.Equal("Walk", clips[2].Name);
			Assert.Equal(3, sequential.NumberOfAnimations);

			var normal = new AnimationGroup("Idle", clips, AnimationPlayType.Normal);
			// Over 200 picks, Normal play reaches every clip.
			var picked = new HashSet<int>(Enumerable.Range(0, 200).Select(_ => Array.IndexOf(clips, normal.GetNext())));
			Assert.Equal(new HashSet<int> { 0, 1, 2 }, picked);
			Assert.Same(clips[normal.GetIndex()], normal.GetActiveAnimation());

			// With weights 0, 0 and 5, Random play always picks the third clip.
			clips[0].RandomFactor = 0;
			clips[1].RandomFactor = 0;
			clips[2].RandomFactor = 5;
			var weighted = new AnimationGroup("Hit", clips, AnimationPlayType.Random);
			Assert.All(Enumerable.Range(0, 50), _ => Assert.Same(clips[2], weighted.GetNext()));

			// A group reports Deactivated until it is active, then its base priority, Normal.
			Assert.Equal(AnimationGroupPriorities.Deactivated, weighted.Priority);
			weighted.isActive = true;
			Assert.Equal(AnimationGroupPriorities.Normal, weighted.Priority);
			Assert.False(weighted.IsOverridable);
		}

		[Fact]
		public void AnimationGroupSetFindsAndSwapsGroupsAndSavesThemAsMeshAnimationInfo()
		{
			var set = new AnimationGroupSet();
			// A group of one looped clip with a blend time of 0.25.
			var walk = new AnimationGroup("Walk", Clip("", 0, 10, true, 0.25f), true);
			var run = new AnimationGroup("Run", new[] { Clip("", 10, 20, false, 0), Clip("", 20, 30, false, 0) },
				AnimationPlayType.Random, false, AnimationGroupPriorities.High);
			set.Add(walk);
			set.Add(run);
			Assert.Equal(2, set.Count);
			Assert.True(set.Contains(walk));
			Assert.Null(set.Get("Jump"));

			// The swap exchanges the names, so "Walk" finds the run group.
			set.Swap("Walk", "Run");
			Assert.Same(run, set.Get("Walk"));
			Assert.Equal("Walk", run.Name);
			set.RevertSwap();
			Assert.Same(walk, set.Get("Walk"));
			Assert.Equal("Run", run.Name);
			// Swapping the pair twice puts them back; there is nothing left to revert.
			set.Swap("Walk", "Run");
			set.Swap("Walk", "Run");
			set.RevertSwap();
			Assert.Same(walk, set.Get("Walk"));

			// The process id keeps parallel test processes from sharing the file.
			string file = Path.Combine(Path.GetTempPath(), "RenderingAnimation" + Environment.ProcessId + ".xml");
			set.SaveToXML(file);
			var loaded = new MeshAnimationMetaInfo();
			XmlNode root = XmlNode.LoadFile(file);
			// The group list is read from the first child of the saved root.
			loaded.LoadFromXml(root.Children[0], new XmlInfo(root));

			// The groups keep their order through the save.
			Assert.Equal(new[] { "Walk", "Run" }, loaded.AnimationGroups.Select(group => group.Name));
			AnimationGroup loadedRun = loaded.AnimationGroups[1];
			Assert.Equal(AnimationPlayType.Random, loadedRun.PlayType);
			Assert.Equal(AnimationGroupPriorities.High, loadedRun.BasePriority);
			Assert.Equal(2, loadedRun.NumberOfAnimations);
			AnimationData loadedWalk = loaded.AnimationGroups[0].GetActiveAnimation();
			// The blend time given to Clip comes back as BlendFactor.
			Assert.Equal(new object[] { 0, 10, true, 0.25f },
				new object[] { loadedWalk.StartFrame, loadedWalk.EndFrame, loadedWalk.Looped, loadedWalk.BlendFactor });
		}
		#endregion
	}
}
