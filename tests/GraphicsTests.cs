/*
 * Runs each drawing check inside one engine frame. Results leave the render thread through locals
 * that the frame delegate captures, and the assertions run after RunOneFrame returns, when the
 * program has ended. Each shader file holds the vertex code, a separator line and the fragment
 * code, saved as ShaderData; Draw sets uniforms from name and value pairs and then renders. The
 * background colour, depth buffer, texture filtering and render-to-texture hook are static and are
 * put back in finally blocks.
 */
using System;
using System.IO;
using System.Text;
using BralaVan;
using BralaVan.Dynamic;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.Graphics;
using Delta.Graphics.OpenGLES20;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using OpenTK.Graphics.ES20;
using StbImageWriteSharp;
using Xunit;
using Color = Delta.Utilities.Datatypes.Color;

namespace Delta.Tests
{
	/// <summary>
	/// The graphics on Mesa's OpenGL ES 2.0: each test writes its content (listed in the tests'
	/// content list under Graphics/) into the SD card folder, starts the program through the
	/// activity, draws in the game's code of the first frame on the render thread and reads the
	/// pixels back (counted from the bottom left corner of the 800x480 screen).
	/// </summary>
	public class GraphicsTests
	{
		#region Helpers
		/// <summary>
		/// 0.2, 0.4 and 0.8 of 255 give the 51, 102 and 204 of BackgroundPixel, with alpha 255.
		/// </summary>
		private static readonly Color Background = new Color(0.2f, 0.4f, 0.8f);
		private static readonly byte[] BackgroundPixel = { 51, 102, 204, 255 };

		/// <summary>
		/// Vertex code that places positions only through WorldViewProjection; callers add the
		/// fragment part after the separator line.
		/// </summary>
		private const string PositionOnly = "attribute vec3 vPosition;\nuniform mat4 WorldViewProjection;\n" +
			"void main() { gl_Position = WorldViewProjection * vec4(vPosition, 1.0); }\n";
		/// <summary>
		/// Passes positions through untransformed, so a 2 by 2 plane fills the screen, and samples
		/// DiffuseMap at the vertex texture coordinates.
		/// </summary>
		private const string Textured = "attribute vec3 vPosition;\nattribute vec2 vTexCoord;\nvarying vec2 uv;\n" +
			"void main() { uv = vTexCoord; gl_Position = vec4(vPosition, 1.0); }\n--##dsf##--\n" +
			"precision mediump float;\nuniform sampler2D DiffuseMap;\nvarying vec2 uv;\n" +
			"void main() { gl_FragColor = texture2D(DiffuseMap, uv); }\n";

		/// <summary>
		/// Starts the program with the game code run in the first frame (its exception is thrown
		/// here) and waits until the program ended.
		/// </summary>
		private static void RunOneFrame(RunDelegate frame)
		{
			// The frame runs on the render thread, so its exception is caught and kept here, then
			// thrown on the test's thread after the run.
			Exception failure = null;
			Color oldBackground = Screen.BackgroundColor;
			Screen.BackgroundColor = Background;
			TestGame.Init = null;
			TestGame.Run = () =>
			{
				try
				{
					frame();
				}
				catch (Exception ex)
				{
					failure = ex;
				}
				// Quit runs even after a failure, so the activity finishes and RunUntil does not
				// wait out its 30 s.
				BralaVan.Application.Quit();
			};
			try
			{
				MonoDroidActivity activity = AndroidHost.Start();
				MonoDroidActivity.OurGameView.CreateSurface();
				// RunUntil returns false after 30 s, which fails the test if the frame never ended
				// the program.
				Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));
			}
			finally
			{
				Screen.BackgroundColor = oldBackground;
			}
			if (failure != null)
				throw new AggregateException(failure);
		}

		private static byte[] ReadPixel(int x, int y)
		{
			var pixel = new byte[4];
			// Reads one pixel from the bound framebuffer as four bytes (red, green, blue, alpha),
			// with y counted from the bottom; it must run inside the frame, where the GL context
			// is current.
			GL.ReadPixels(x, y, 1, 1, All.Rgba, All.UnsignedByte, pixel);
			return pixel;
		}

		private static void WriteContent(string path, byte[] bytes)
		{
			string file = FileHelper.GetSdCardPath(Path.Combine("Graphics", path));
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
		}

		private static void WriteShader(string path, string code, params IShaderFeature[] features)
		{
			// Every shader is written with the Position3DTextured vertex format and the given
			// features, whatever attributes its code reads.
			var shader = new ShaderData(0, true);
			foreach (IShaderFeature feature in features)
				shader.Add(feature);
			shader.ShaderCode = code;
			shader.VertexFormat = VertexFormat.Position3DTextured;
			var stream = new MemoryStream();
			shader.Save(new BinaryWriter(stream));
			WriteContent(path, stream.ToArray());
		}

		/// <summary>
		/// A shader drawing in one colour (DiffuseColor, green from its feature) where
		/// WorldViewProjection puts its vertices; listed for the AmbientDiffuse feature.
		/// </summary>
		private static void WriteColoredShader()
		{
			WriteShader("Colored.shader", PositionOnly + "--##dsf##--\nprecision mediump float;\n" +
				"uniform vec4 DiffuseColor;\nvoid main() { gl_FragColor = DiffuseColor; }\n",
				new AmbientDiffuseShaderFeature { DiffuseColor = new Color(0, 0.6f, 0) });
		}

		private static void WritePng(string path, int width, int height, params byte[] rgba)
		{
			var stream = new MemoryStream();
			new ImageWriter().WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream);
			WriteContent(path, stream.ToArray());
		}

		/// <summary>
		/// An uncompressed 24 bit DDS file: magic, 124 byte header, pixels as blue, green, red.
		/// </summary>
		private static byte[] Dds(int size, byte[] bgr)
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("DDS "));
			foreach (int value in new[] { 124, 0x1007, size, size, 0, 0, 0 })
				writer.Write(value);
			writer.Write(new byte[44]);
			foreach (int value in new[] { 32, 0x40, 0, 24, 0, 0, 0, 0, 0x1000 })
				writer.Write(value);
			writer.Write(new byte[16]);
			writer.Write(bgr);
			return stream.ToArray();
		}

		/// <summary>
		/// The whole screen as two triangles, texture coordinate (0, 0) at the top left.
		/// </summary>
		private static Geometry Quad()
		{
			// Spans -1 to 1 in x and y, the whole clip space, for shaders that pass positions
			// through.
			return Geometry.Create(GeometryData.CreatePlane(VertexFormat.Position3DTextured, 2, 2));
		}

		/// <summary>
		/// Draws the geometry with the shader after setting these uniform values (name, value,
		/// name, value, ...).
		/// </summary>
		private static bool Draw(Shader shader, Geometry geometry, params object[] uniforms)
		{
			// uniforms must hold pairs: each name is cast to ShaderUniformNames and its value is
			// passed on as it is.
			for (int index = 0; index < uniforms.Length; index += 2)
				shader.SetUniformValue((ShaderUniformNames)uniforms[index], uniforms[index + 1]);
			// Render's result tells the tests whether the shader could be built; uniforms are
			// applied inside its delegate, before the geometry draws.
			return shader.Render(delegate
			{
				shader.ApplyUniforms();
				geometry.Render(shader);
			});
		}

		private static void AssertPixel(byte[] expected, byte[] pixel)
		{
			// Each channel may differ by 2, to allow for rounding in sampling and colour
			// conversion.
			for (int index = 0; index < 4; index++)
				Assert.True(Math.Abs(expected[index] - pixel[index]) <= 2,
					"Expected " + string.Join(",", expected) + " but got " + string.Join(",", pixel));
		}
		#endregion

		[Fact]
		public void EachFrameOfTheRunningProgramIsClearedToTheBackgroundColor()
		{
			byte[] corner = null, middle = null;
			RunOneFrame(() =>
			{
				corner = ReadPixel(0, 0);
				middle = ReadPixel(400, 240);
			});
			Assert.Equal(BackgroundPixel, corner);
			Assert.Equal(BackgroundPixel, middle);
		}

		[Fact]
		public void ShaderFoundByItsFeaturesDrawsATriangleInTheColourItsFeatureGives()
		{
			WriteColoredShader();
			bool rendered = false;
			byte[] inside = null, outside = null;
			RunOneFrame(() =>
			{
				// Looks the shader up by its feature flags instead of a name; Colored.shader is
				// the one written with AmbientDiffuse.
				Shader shader = Shader.Create(ShaderFeatureFlags.AmbientDiffuse);
				// Corners at (-1, -1), (1, -1) and (-1, 1) cover the lower left half of the
				// screen, below the diagonal.
				var triangle = new GeometryData("Triangle", 3, VertexFormat.Position3DTextured, 3, true, false);
				triangle.SetVertexData(0, new Vector(-1, -1, 0), Point.Zero);
				triangle.SetVertexData(1, new Vector(1, -1, 0), Point.Zero);
				triangle.SetVertexData(2, new Vector(-1, 1, 0), Point.Zero);
				triangle.Indices = new ushort[] { 0, 1, 2 };
				rendered = Draw(shader, Geometry.Create(triangle), ShaderUniformNames.WorldViewProjection,
					Matrix.Identity);
				inside = ReadPixel(100, 100);
				outside = ReadPixel(700, 400);
			});
			Assert.True(rendered);
			// 153 is 0.6 of 255 from DiffuseColor, which the draw never set, so the value comes
			// from the shader's feature.
			Assert.Equal(new byte[] { 0, 153, 0, 255 }, inside);
			Assert.Equal(BackgroundPixel, outside);
		}

		/// <summary>
		/// The matrices place the quad in the upper right quarter; its colour multiplies the
		/// float, bool, Point, Vector, PreciseColor, Color and the image's blue.
		/// </summary>
		[Fact]
		public void UniformsOfEachKindReachTheShader()
		{
			WriteShader("Uniforms.shader",
				"attribute vec3 vPosition;\nattribute vec2 vTexCoord;\nuniform mat4 WorldViewProjection;\n" +
				"uniform mat4 BoneMatrices[2];\nvarying vec2 uv;\nvoid main() { uv = vTexCoord;\n" +
				"gl_Position = BoneMatrices[1] * WorldViewProjection * vec4(vPosition, 1.0); }\n--##dsf##--\n" +
				"precision mediump float;\nuniform float FogStart;\nuniform float FogEnd;\n" +
				"uniform vec2 ParallaxAmount;\nuniform vec3 DirectionalLightDirection;\nuniform vec4 AmbientColor;\n" +
				"uniform vec4 FogColor;\nuniform sampler2D DiffuseMap;\nvarying vec2 uv;\n" +
				"void main() { gl_FragColor = vec4(FogStart * FogEnd * ParallaxAmount.x,\n" +
				"DirectionalLightDirection.y * AmbientColor.g, FogColor.b * texture2D(DiffuseMap, uv).b, 1.0); }\n");
			WritePng("Blue.png", 1, 1, 255, 255, 128, 255);
			byte[] quad = null, outside = null;
			RunOneFrame(() =>
			{
				Shader shader = Shader.Create("GraphicsUniformShader");
				// Scaling by 0.5 and moving by (0.5, 0.5) puts the quad from 0 to 1 in clip space,
				// the upper right quarter, which is sampled at (600, 360).
				Draw(shader, Quad(),
					ShaderUniformNames.WorldViewProjection, Matrix.CreateScale(0.5f),
					ShaderUniformNames.BoneMatrices, new[] { Matrix.Identity, Matrix.CreateTranslation(new Vector(0.5f, 0.5f, 0)) },
					ShaderUniformNames.FogStart, 0.8f,
					ShaderUniformNames.FogEnd, true,
					ShaderUniformNames.ParallaxAmount, new Point(0.5f, 0),
					ShaderUniformNames.DirectionalLightDirection, new Vector(0, 0.6f, 0),
					ShaderUniformNames.AmbientColor, new PreciseColor { G = 128 },
					ShaderUniformNames.FogColor, new Color(0, 0, 0.8f),
					ShaderUniformNames.DiffuseMap, Image.Create("GraphicsBlueImage"));
				quad = ReadPixel(600, 360);
				outside = ReadPixel(200, 120);
			});
			// Red is 0.8 times 1 for true times 0.5, which is 0.4 and gives 102; green is 0.6
			// times 128/255, about 77; blue is 0.8 times 128/255, about 102.
			AssertPixel(new byte[] { 102, 77, 102, 255 }, quad);
			Assert.Equal(BackgroundPixel, outside);
		}

		[Fact]
		public void ShadersThatCannotBeBuiltLogWhyAndDrawNothing()
		{
			// The vertex code lacks a semicolon and assigns a vec3 to gl_Position, so compiling
			// fails.
			WriteShader("Broken.shader", "attribute vec3 vPosition;\nvoid main() { gl_Position = vPosition }\n" +
				"--##dsf##--\nvoid main() { gl_FragColor = vec4(1.0); }\n");
			// There is no separator line, so there is no fragment part at all.
			WriteShader("Half.shader", "void main() { gl_Position = vec4(0.0); }\n");
			bool brokenRendered = true, halfRendered = true;
			RunOneFrame(() =>
			{
				brokenRendered = Shader.Create("GraphicsBrokenShader").Render(delegate { });
				halfRendered = Shader.Create("GraphicsHalfShader").Render(delegate { });
			});
			Assert.False(brokenRendered);
			Assert.False(halfRendered);
			// The log names the shader and its stage and carries the compiler's error text.
			Assert.Contains(Log.History, line => line.Contains("Loading Shader 'GraphicsBrokenShader' (vertex shader) failed") &&
				line.Contains("error"));
			Assert.Contains(Log.History, line => line.Contains("separator line") &&
				line.Contains("gl_Position = vec4(0.0)"));
		}

		[Fact]
		public void ShaderWhoseStagesDoNotLinkLogsTheLinkLog()
		{
			// The fragment stage reads a varying color that the vertex stage never declares, so
			// each stage compiles but linking fails.
			WriteShader("Unlinked.shader", PositionOnly + "--##dsf##--\nprecision mediump float;\nvarying vec4 color;\n" +
				"void main() { gl_FragColor = color; }\n");
			bool rendered = true;
			RunOneFrame(() => rendered = Shader.Create("GraphicsUnlinkedShader").Render(delegate { }));
			Assert.False(rendered);
			Assert.Contains(Log.History, line => line.Contains("Linking Shader 'GraphicsUnlinkedShader' failed") &&
				line.Contains("color"));
		}

		/// <summary>
		/// The images are 2x2 pixels: the PNG red, green on top and blue, white below, the DDS
		/// the same colours the other way round.
		/// </summary>
		[Fact]
		public void ImagesLoadFromPngAndDdsAndAMissingFileShowsTheGreyCheckerboard()
		{
			WriteShader("Textured.shader", Textured);
			// Rows top first: red, green, then blue, white, at four bytes a pixel.
			WritePng("Quadrants.png", 2, 2, 255, 0, 0, 255, 0, 255, 0, 255, 0, 0, 255, 255, 255, 255, 255, 255);
			// Three bytes a pixel in blue, green, red order: white, blue, then green, red, which
			// is the PNG's layout reversed.
			WriteContent("Quadrants.dds", Dds(2, new byte[] { 255, 255, 255, 255, 0, 0, 0, 255, 0, 0, 0, 255 }));
			var drawn = new byte[2][][];
			byte[][] missing = null;
			Image png = null, missingImage = null;
			RunOneFrame(() =>
			{
				Shader shader = Shader.Create("GraphicsTexturedShader");
				Geometry quad = Quad();
				int index = 0;
				foreach (string name in new[] { "GraphicsPngImage", "GraphicsDdsImage" })
				{
					Draw(shader, quad, ShaderUniformNames.DiffuseMap, Image.Create(name));
					// Pixels at the centres of the top left, top right, bottom left and bottom
					// right quarters; y 360 lies in the upper half.
					drawn[index++] = new[] { ReadPixel(200, 360), ReadPixel(600, 360), ReadPixel(200, 120), ReadPixel(600, 120) };
				}
				missingImage = Image.Create("GraphicsMissingImage");
				Draw(shader, quad, ShaderUniformNames.DiffuseMap, missingImage);
				// With the quad spanning the screen, each cell of the 4x4 checkerboard is 200 by
				// 120 pixels; these reads take the top left cell, the one to its right and the one
				// below it.
				missing = new[] { ReadPixel(100, 420), ReadPixel(300, 420), ReadPixel(100, 300) };
				png = Image.Create("GraphicsPngImage");
			});
			byte[][] colours = { new byte[] { 255, 0, 0, 255 }, new byte[] { 0, 255, 0, 255 },
				new byte[] { 0, 0, 255, 255 }, new byte[] { 255, 255, 255, 255 } };
			for (int quarter = 0; quarter < 4; quarter++)
			{
				AssertPixel(colours[quarter], drawn[0][quarter]);
				// The DDS quarters hold the PNG's colours in reverse, so quarter i matches colour
				// 3 - i.
				AssertPixel(colours[3 - quarter], drawn[1][quarter]);
			}
			Assert.Equal(new Size(2), png.PixelSize);
			// Light grey and dark grey alternate, so the neighbours of the top left cell in either
			// direction are dark.
			Assert.Equal(new byte[] { 192, 192, 192, 255 }, missing[0]);
			Assert.Equal(new byte[] { 90, 90, 90, 255 }, missing[1]);
			Assert.Equal(new byte[] { 90, 90, 90, 255 }, missing[2]);
			Assert.Equal(new Size(4), missingImage.PixelSize);
		}

		[Fact]
		public void ImageDisposedAndCreatedAgainFromItsFileDrawsItsPixels()
		{
			WriteShader("Textured.shader", Textured);
			WritePng("Blue.png", 1, 1, 0, 0, 255, 255);
			byte[] drawn = null;
			RunOneFrame(() =>
			{
				Shader shader = Shader.Create("GraphicsTexturedShader");
				Image image = Image.Create("GraphicsBlueImage");
				Draw(shader, Quad(), ShaderUniformNames.DiffuseMap, image);
				// After Dispose, a second Create by the same name must load the file again and
				// still draw blue.
				image.Dispose();
				Draw(shader, Quad(), ShaderUniformNames.DiffuseMap, Image.Create("GraphicsBlueImage"));
				drawn = ReadPixel(400, 240);
			});
			Assert.Equal(new byte[] { 0, 0, 255, 255 }, drawn);
		}

		[Fact]
		public void ViewportDepthBufferAndTextureFilteringTakeEffect()
		{
			WriteColoredShader();
			WriteShader("Textured.shader", Textured);
			// Two texels, black and white, stretched over the screen; the centre lies on the
			// border between them.
			WritePng("Sharp.png", 2, 1, 0, 0, 0, 255, 255, 255, 255, 255);
			WritePng("Smooth.png", 2, 1, 0, 0, 0, 255, 255, 255, 255, 255);
			var red = new Color(1, 0, 0);
			var green = new Color(0, 1, 0);
			Matrix near = Matrix.CreateTranslation(new Vector(0, 0, -0.5f));
			Matrix far = Matrix.CreateTranslation(new Vector(0, 0, 0.5f));
			byte[] inViewport = null, outsideViewport = null, depthTested = null, notDepthTested = null;
			byte[] sharp = null, smooth = null;
			try
			{
				RunOneFrame(() =>
				{
					Shader colored = Shader.Create("GraphicsColoredShader");
					Shader textured = Shader.Create("GraphicsTexturedShader");
					Geometry quad = Quad();
					// A 400x240 viewport maps the full quad to the lower left quarter only.
					Graphic.SetViewport(400, 240);
					Draw(colored, quad, ShaderUniformNames.WorldViewProjection, Matrix.Identity,
						ShaderUniformNames.DiffuseColor, red);
					inViewport = ReadPixel(200, 120);
					outsideViewport = ReadPixel(600, 360);
					Graphic.SetViewport(800, 480);

					Graphic.UseDepthBuffer = true;
					// Green at z -0.5 lies nearer than red at z 0.5; with the depth buffer on, the
					// later red draw fails the depth test.
					Draw(colored, quad, ShaderUniformNames.WorldViewProjection, near, ShaderUniformNames.DiffuseColor, green);
					Draw(colored, quad, ShaderUniformNames.WorldViewProjection, far, ShaderUniformNames.DiffuseColor, red);
					depthTested = ReadPixel(400, 240);
					Graphic.UseDepthBuffer = false;
					Draw(colored, quad, ShaderUniformNames.WorldViewProjection, far, ShaderUniformNames.DiffuseColor, red);
					notDepthTested = ReadPixel(400, 240);

					Graphic.TextureFiltering = false;
					Draw(textured, quad, ShaderUniformNames.DiffuseMap, Image.Create("GraphicsSharpImage"));
					sharp = ReadPixel(400, 240);
					Graphic.TextureFiltering = true;
					Draw(textured, quad, ShaderUniformNames.DiffuseMap, Image.Create("GraphicsSmoothImage"));
					smooth = ReadPixel(400, 240);
				});
			}
			finally
			{
				Graphic.UseDepthBuffer = false;
				Graphic.TextureFiltering = true;
			}
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, inViewport);
			Assert.Equal(BackgroundPixel, outsideViewport);
			Assert.Equal(new byte[] { 0, 255, 0, 255 }, depthTested);
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, notDepthTested);
			// Nearest filtering picks one of the two texels; linear filtering at their border
			// blends them to about half, 100 to 156.
			Assert.True(sharp[0] == 0 || sharp[0] == 255, "Nearest filtering shows one pixel, got " + sharp[0]);
			Assert.InRange(smooth[0], 100, 156);
		}

		[Fact]
		public void RenderToTextureIsDrawnIntoAndThenSampled()
		{
			WriteColoredShader();
			WriteShader("Textured.shader", Textured);
			byte[] left = null, right = null;
			RunDelegate oldHook = RenderToTexture.RenderingHook;
			try
			{
				RunOneFrame(() =>
				{
					Shader colored = Shader.Create("GraphicsColoredShader");
					Shader textured = Shader.Create("GraphicsTexturedShader");
					Geometry quad = Quad();
					RenderToTexture target = RenderToTexture.Create("GraphicsTarget", new Size(64), false, false, false);
					// The hook draws the red quad at half width, moved left by 0.5, so it covers
					// the left half of the target.
					RenderToTexture.RenderingHook = () => Draw(colored, quad,
						ShaderUniformNames.WorldViewProjection,
						Matrix.CreateScaleAndTranslation(new Vector(0.5f, 1, 1), new Vector(-0.5f, 0, 0)),
						ShaderUniformNames.DiffuseColor, new Color(1, 0, 0));
					target.Render();
					Draw(textured, quad, ShaderUniformNames.DiffuseMap, target);
					left = ReadPixel(200, 240);
					right = ReadPixel(600, 240);
				});
			}
			finally
			{
				RenderToTexture.RenderingHook = oldHook;
			}
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, left);
			// The right half of the target was never drawn into and reads as zero in all four
			// channels, alpha included, replacing the background.
			Assert.Equal(new byte[] { 0, 0, 0, 0 }, right);
		}

		/// <summary>
		/// Two triangles apart, a red and a blue one by their vertex colours.
		/// </summary>
		[Fact]
		public void GeometryRendersTheTrianglesOfItsData()
		{
			WriteShader("VertexColor.shader", "attribute vec3 vPosition;\nattribute vec4 vColor;\n" +
				"varying vec4 color;\nvoid main() { color = vColor; gl_Position = vec4(vPosition, 1.0); }\n" +
				"--##dsf##--\nprecision mediump float;\nvarying vec4 color;\nvoid main() { gl_FragColor = color; }\n");
			byte[] leftTriangle = null, rightTriangle = null, between = null;
			RunOneFrame(() =>
			{
				var format = new VertexFormat(new VertexElement(VertexElementType.Position3D, false),
					new VertexElement(VertexElementType.Color, false));
				var data = new GeometryData("TwoTriangles", 6, format, 6, true, false);
				// Vertices 0 to 2 form a red triangle at the left edge and 3 to 5 a blue one at
				// the right edge, with a gap around x = 0.
				float[] xs = { -1, -0.2f, -1, 0.2f, 1, 1 };
				float[] ys = { -1, -1, 1, -1, -1, 1 };
				for (int vertex = 0; vertex < 6; vertex++)
				{
					// Each vertex starts at its index times the format's length in bytes; position
					// and then colour are written in element order.
					data.writer.Seek(vertex * format.LengthInBytes, SeekOrigin.Begin);
					format.Elements[0].SaveData(data.writer, new Vector(xs[vertex], ys[vertex], 0), false);
					format.Elements[1].SaveData(data.writer, vertex < 3 ? new Color(1, 0, 0) : new Color(0, 0, 1));
				}
				data.Indices = new ushort[] { 0, 1, 2, 3, 4, 5 };
				Draw(Shader.Create("GraphicsVertexColorShader"), Geometry.Create(data));
				leftTriangle = ReadPixel(40, 100);
				// (40, 100) is clip (-0.9, -0.58), inside the left triangle; (760, 100) mirrors it
				// on the right; (400, 400) is clip (0, 0.67), in neither.
				rightTriangle = ReadPixel(760, 100);
				between = ReadPixel(400, 400);
			});
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, leftTriangle);
			Assert.Equal(new byte[] { 0, 0, 255, 255 }, rightTriangle);
			Assert.Equal(BackgroundPixel, between);
		}

		[Fact]
		public void EnumWrapperTurnsExtensionEnumsIntoGLValues()
		{
			// EnumWrapper converts implicitly to both All and int and keeps the extension value.
			All texture3D = new EnumWrapper(OesTexture3d.Texture3dOes);
			int value = new EnumWrapper(OesTexture3d.Sampler3dOes);
			Assert.Equal((All)0x806F, texture3D);
			Assert.Equal(0x8B5F, value);
		}
	}
}
