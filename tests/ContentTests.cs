/*
 * Tests the content system by running the program through the activity or by calling the content
 * classes directly. StartProgram sets the static TestGame.Init to a wrapper around the test's
 * code, starts the activity and pumps UI work until that wrapper has run, then rethrows any
 * exception it caught. Tests that need the running engine copy values out inside init, quit, and
 * assert on those copies afterwards. Other tests build data in memory or in files and read it
 * back: ShaderData, GeometryData, levels and animations through Save into a MemoryStream, and DDS,
 * PVR and PNG images through files the helpers write byte by byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using Android.Content.Res;
using BralaVan.Dynamic;
using Delta.ContentSystem;
using Delta.ContentSystem.Client;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.Animation;
using Delta.ContentSystem.Graphics.Images;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.ContentSystem.MetaData;
using Delta.ContentSystem.Server;
using Delta.ContentSystem.Xml;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using StbImageWriteSharp;
using Xunit;

namespace Delta.Tests
{
	/// <summary>
	/// The content system: the content list in the tests' assets (tests/assets, copied next to
	/// the tests), shaders, meshes, levels, animations and images. Files the tests make go into
	/// the SD card folder (downloaded content) or a temporary folder.
	/// </summary>
	public class ContentTests
	{
		#region Helpers
		/// <summary>
		/// Starts the program through the activity; init runs as the game's init code in the
		/// first frame (its exception is thrown here). The program keeps running.
		/// </summary>
		internal static MonoDroidActivity StartProgram(RunDelegate init)
		{
			// Both locals are captured by the init lambda, which runs on a later frame; the test
			// thread reads them only after RunUntil has seen initialized become true.
			Exception failure = null;
			bool initialized = false;
			// TestGame's delegates are static and shared by every test, so Run is reset here and
			// does not keep a value set earlier.
			TestGame.Run = null;
			// The exception is caught here so it does not escape into the engine's frame. The
			// finally block sets initialized even when init throws, so RunUntil stops at once
			// instead of waiting its full 30 s.
			TestGame.Init = () =>
			{
				try
				{
					init();
				}
				catch (Exception ex)
				{
					failure = ex;
				}
				finally
				{
					initialized = true;
				}
			};
			MonoDroidActivity activity = AndroidHost.Start();
			MonoDroidActivity.OurGameView.CreateSurface();
			// RunUntil gives false after 30 s, so an init that never runs fails here instead of
			// hanging the test run.
			Assert.True(AndroidHost.RunUntil(() => initialized));
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
			return activity;
		}

		internal static void QuitProgram(MonoDroidActivity activity)
		{
			BralaVan.Application.Quit();
			// Quit only starts shutdown; the UI work is pumped until the activity reports it is
			// finishing, with the same 30 s limit.
			Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));
		}

		/// <summary>
		/// Runs one of the content classes' Save methods against a fresh MemoryStream and returns
		/// what it wrote; the tests then load those bytes from a new MemoryStream.
		/// </summary>
		private static byte[] Save(Action<BinaryWriter> save)
		{
			var stream = new MemoryStream();
			save(new BinaryWriter(stream));
			return stream.ToArray();
		}

		private static string TemporaryFile(string name, byte[] bytes)
		{
			// The folder name includes the process id, so separate test processes do not share
			// files. Within one process a file with the same name is overwritten.
			string folder = Path.Combine(Path.GetTempPath(), "DeltaContentTests" + Environment.ProcessId);
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, name);
			File.WriteAllBytes(path, bytes);
			return path;
		}

		/// <summary>
		/// Writes a shader into the SD card folder, where the content system looks for downloaded
		/// content. The folder is created first because File.WriteAllBytes does not create missing
		/// directories.
		/// </summary>
		private static void SaveShaderToSdCard(string path, string code, params IShaderFeature[] features)
		{
			var shader = new ShaderData(0, true);
			foreach (IShaderFeature feature in features)
				shader.Add(feature);
			shader.ShaderCode = code;
			shader.VertexFormat = VertexFormat.Position3DTextured;
			string file = FileHelper.GetSdCardPath(path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, Save(shader.Save));
		}

		/// <summary>
		/// A DDS file: the magic, the 124 byte header and the data; fourCC null for uncompressed
		/// pixels.
		/// </summary>
		private static byte[] Dds(int size, int mipMapCount, string fourCC, int bitCount, byte[] data)
		{
			return Save(writer =>
			{
				writer.Write(Encoding.ASCII.GetBytes("DDS "));
				// Header values in DDS order: header size 124, flags, height, width, pitch, depth,
				// mipmap count. 0x1007 combines the caps, height, width and pixel format flags;
				// 0x20000 (mipmap count) is added only when there is more than one level.
				foreach (int value in new[] { 124, mipMapCount > 1 ? 0x21007 : 0x1007, size, size, 0, 0, mipMapCount })
					writer.Write(value);
				// Eleven reserved 32-bit values.
				writer.Write(new byte[44]);
				writer.Write(32);
				// The conditional binds looser than |, so this writes either the
				// four-character-code flag 0x4, or the RGB flag 0x40 plus the alpha-pixels flag
				// 0x1 for 32-bit pixels.
				writer.Write(fourCC != null ? 0x4 : 0x40 | (bitCount == 32 ? 0x1 : 0));
				writer.Write(fourCC != null ? Encoding.ASCII.GetBytes(fourCC) : new byte[4]);
				writer.Write(bitCount);
				// The four channel masks, all zero.
				writer.Write(new byte[16]);
				// Texture caps flag, followed by caps2, caps3, caps4 and one reserved value (16
				// bytes). Together with the magic this makes 4 + 124 bytes before the data.
				writer.Write(0x1000);
				writer.Write(new byte[16]);
				writer.Write(data);
			});
		}

		/// <summary>
		/// A legacy PowerVR file: 13 header values and the data.
		/// </summary>
		private static byte[] Pvr(int size, int numMipmaps, int flags, int bpp, byte[] data)
		{
			return Save(writer =>
			{
				// Legacy header fields in order: header size 52, height, width, mipmap count,
				// flags, data length, bits per pixel, four channel masks, the format tag and a
				// surface count of 1.
				foreach (int value in new[] { 52, size, size, numMipmaps, flags, data.Length, bpp, 0, 0, 0, 0, 0x21525650, 1 })
					writer.Write(value);
				writer.Write(data);
			});
		}
		#endregion

		#region Content list and content manager
		[Fact]
		public void ContentListInTheAssetsIsReadAtStartAndContentIsFoundByNameAndType()
		{
			List<ContentData> sounds = null, xmlEntries = null;
			XmlNode notes = null;
			XmlContent soundAsXml = null, unknown = null;
			// Everything that needs the running engine is read inside init. The asserts come after
			// QuitProgram and use the copies.
			MonoDroidActivity activity = StartProgram(() =>
			{
				sounds = ContentManager.GetAllContentDatasForAType(ContentType.Sound);
				notes = new XmlContent("TestNotes").XmlData;
				soundAsXml = new XmlContent("TestSound");
				unknown = new XmlContent("NoSuchNotes");
				// The Xml list is taken after the two XmlContent requests, so it already holds the
				// fallback entries those requests added.
				xmlEntries = ContentManager.GetAllContentDatasForAType(ContentType.Xml);
			});
			QuitProgram(activity);

			Assert.IsType<ClientContentManager>(ContentManager.Instance);
			Assert.Contains(ContentManager.Instance, DynamicModule.Modules);
			ContentData sound = Assert.Single(sounds, entry => entry.Name == "TestSound");
			Assert.Equal("testsound.wav", sound.LocalFilePath);
			// Name, file path and time length come from the content list in the tests' assets.
			Assert.Equal(0.2f, sound.TimeLength);
			Assert.Equal(new[] { "first line", "second line" }, notes.Children.Select(note => note.GetAttribute("Text")));
			// A name of another type and an unknown name get fallback entries without a file.
			Assert.Null(soundAsXml.XmlData);
			Assert.Null(unknown.XmlData);
			// The fallback for the unknown name is in the Xml list with an empty path and marked
			// as failed. The next assert shows that a sound's name asked for as Xml is also
			// entered in the Xml list.
			ContentData fallback = Assert.Single(xmlEntries, entry => entry.Name == "NoSuchNotes");
			Assert.Equal("", fallback.LocalFilePath);
			Assert.True(fallback.FailedToLoad);
			Assert.Contains(xmlEntries, entry => entry.Name == "TestSound");
		}

		[Fact]
		public void ContentLoaderGivesAnAssetsDescriptorItsTextWithLineBreaksAndItsXml()
		{
			// Only the activity is started; no surface is created and no game init runs. The
			// loader calls below run on the test thread.
			AndroidHost.Start();

			// The name differs in case and form from the asset file testsound.wav, and a valid
			// descriptor is still expected.
			AssetFileDescriptor descriptor = MonoDroidContentLoader.GetContentDescriptor("TestSound.WAV");
			string text = MonoDroidContentLoader.GetStringContent("Texts/notes.xml");
			XmlNode list = MonoDroidContentLoader.GetXMLContent("Content.xml");

			Assert.True(descriptor.FileDescriptor.Valid());
			// The text is compared with File.ReadAllText of the same asset, so line breaks must
			// come through unchanged.
			Assert.Equal(File.ReadAllText(Path.Combine(AssetManager.BaseFolder, "Texts", "notes.xml")), text);
			Assert.Equal("testsound.wav", list.GetChild("ContentData").GetAttribute("LocalFilePath"));
			// A missing asset gives an empty string, not an exception.
			Assert.Equal("", MonoDroidContentLoader.GetStringContent("Texts/missing.txt"));
		}
		#endregion

		#region Shaders
		[Fact]
		public void ShaderSavedWithFeaturesLoadsBackItsFlagsCodeFormatAndFeatureValues()
		{
			var format = new VertexFormat(new VertexElement(VertexElementType.Position3D, true),
				new VertexElement(VertexElementType.Color, false), new VertexElement(VertexElementType.TextureUV, true));
			var shader = new ShaderData(0, true);
			shader.Add(new BasicShaderFeature { DiffuseMap = "Wall" });
			shader.Add(new FogShaderFeature { FogColor = Color.Blue, FogStart = 2, FogEnd = 30 });
			shader.Add(new FresnelShaderFeature { FresnelPower = 3, FresnelFactor = 4 });
			shader.Add(new WaterShaderFeature { WaterColor = Color.Green, WaveSpeed = 2.5f });
			shader.Add(new FogOfWarShaderFeature());
			shader.ShaderCode = "void main() {}--##dsf##--void main() {}";
			shader.VertexFormat = format;

			var loaded = new ShaderData(0, true);
			loaded.Load(new MemoryStream(Save(shader.Save)));

			// The loaded flags are the union of the features added. FogOfWarShaderFeature
			// contributes PostScreenFogOfWar.
			Assert.Equal(ShaderFeatureFlags.Basic | ShaderFeatureFlags.Fog | ShaderFeatureFlags.Fresnel |
				ShaderFeatureFlags.Water | ShaderFeatureFlags.PostScreenFogOfWar, loaded.Flags);
			Assert.Equal(shader.ShaderCode, loaded.ShaderCode);
			Assert.True(format == loaded.VertexFormat);
			Assert.Equal(16, loaded.VertexFormat.LengthInBytes);
			// The features come back in the order they were added, so indices 0 to 4 match the Add
			// calls above.
			List<IShaderFeature> features = loaded.GetShaderFeatures();
			Assert.Equal("Wall", ((BasicShaderFeature)features[0]).DiffuseMap);
			var fog = (FogShaderFeature)features[1];
			Assert.Equal(new object[] { Color.Blue, 2f, 30f }, new object[] { fog.FogColor, fog.FogStart, fog.FogEnd });
			Assert.Equal(4f, ((FresnelShaderFeature)features[2]).FresnelFactor);
			// The water feature's wave speed is checked through its Parameters dictionary under
			// the key "WaveSpeed".
			Assert.Equal(2.5f, ((WaterShaderFeature)features[3]).Parameters["WaveSpeed"]);
			Assert.IsType<FogOfWarShaderFeature>(features[4]);
		}

		[Fact]
		public void PrecompiledShaderLoadedTwiceKeepsItsByteCodeAndVariables()
		{
			var shader = new ShaderData(0, true)
			{
				IsPrecompiledShader = true,
				VertexByteCode = new byte[] { 1, 2 },
				PixelByteCode = new byte[] { 3 },
				DataStreamSize = 64,
				VertexFormat = VertexFormat.Position2DTextured
			};
			shader.ShaderVariables.Add("World", new ShaderData.ShaderVariable { Name = "World", StartOffset = 16, Type = 3 });
			shader.Add(new UI2DShaderFeature());
			byte[] file = Save(shader.Save);

			var loaded = new ShaderData(0, true);
			loaded.Load(new MemoryStream(file));
			// Loading the same bytes a second time into the same object must replace what was
			// loaded, not add to it. Assert.Single below fails if the World variable appears
			// twice.
			loaded.Load(new MemoryStream(file));

			Assert.Equal(ShaderFeatureFlags.UI2D, loaded.Flags);
			Assert.Equal(new byte[] { 1, 2 }, loaded.VertexByteCode);
			Assert.Equal(16, Assert.Single(loaded.ShaderVariables).Value.StartOffset);
		}

		[Fact]
		public void ShaderIsFoundByItsFlagsThroughTheContentListElseTheFallbackShader()
		{
			// Both files are written before the program starts, so they are already on the SD card
			// when init asks for shaders by their flags.
			SaveShaderToSdCard("Shaders/Colored.shader", "colored", new BasicShaderFeature(), new ColoredVerticesShaderFeature());
			SaveShaderToSdCard("Shaders/Fallback.shader", "fallback", new BasicShaderFeature());
			ShaderData colored = null, water = null;

			MonoDroidActivity activity = StartProgram(() =>
			{
				colored = new ShaderData(ShaderFeatureFlags.Basic | ShaderFeatureFlags.ColoredVertices);
				water = new ShaderData(ShaderFeatureFlags.Water);
			});
			QuitProgram(activity);

			Assert.Equal("colored", colored.ShaderCode);
			Assert.True(colored.UsesVertexColoring);
			// No saved shader has the Water flag, so the water request gets the fallback shader,
			// and the flags reported are the fallback's (Basic), not the ones asked for.
			Assert.Equal("fallback", water.ShaderCode);
			Assert.Equal(ShaderFeatureFlags.Basic, water.Flags);
		}
		#endregion

		#region Geometry
		[Fact]
		public void CreatedShapesHaveTheirVertexAndIndexCountsAndData()
		{
			VertexFormat format = VertexFormat.Position3DTextured;
			GeometryData plane = GeometryData.CreatePlane(format, 2, 4);
			GeometryData box = GeometryData.CreateBox(format, 2);
			GeometryData cube = GeometryData.CreateCube(format, 2, 2, 2);
			GeometryData sphere = GeometryData.CreateSphere(format, 4, Color.White);
			GeometryData capsule = GeometryData.CreateCapsule(format, 2, 4, Color.White);
			GeometryData cylinder = GeometryData.CreateCylinder(format, 2, 1, Color.White);

			// The plane and box give one quad per face: a plane has 4 vertices and 6 indices, and
			// a box has 6 × 4 = 24 vertices and 6 × 6 = 36 indices. The cube shares its 8 corners
			// across the same 36 indices.
			Assert.Equal(new[] { 4, 24, 8, 300, 288, 128 }, new[] { plane, box, cube, sphere, capsule, cylinder }.
				Select(shape => shape.NumberOfUsedVertices));
			Assert.Equal(new[] { 6, 36, 36, 1650, 1728, 768 }, new[] { plane, box, cube, sphere, capsule, cylinder }.
				Select(shape => shape.NumberOfUsedIndices));
			// A plane 2 wide and 4 high spans x from -1 to 1 and y from -2 to 2; vertex 3 is the
			// corner (1, -2) with UV (1, 1).
			Assert.Equal(new Vector(1, -2, 0), plane.GetPosition(3));
			Assert.Equal(new Point(1, 1), plane.GetUV(3));
			Assert.Equal(new ushort[] { 0, 2, 1, 2, 3, 1 }, plane.Indices);
			Assert.Equal(new Vector(-1, -1, 2), box.GetPosition(0));
			Assert.Equal(new Vector(1, -1, 1), cube.GetPosition(1));
			Assert.Equal(new Vector(-1, 1, -1), cube.GetPosition(7));
			// A sphere of radius 4 starts with its bottom pole at y = -4.
			Assert.Equal(new Vector(0, -4, 0), sphere.GetPosition(0));
			// The top pole is the last vertex written (1 + 11 rings of 24); its fan joins the last
			// ring.
			Assert.Equal(new Vector(0, 0, 3), capsule.GetPosition(265));
			// The pole's fan starts at index 1512 with three indices per triangle. Its other two
			// corners lie in the last ring, the 24 vertices before the pole: 265 - 24 = 241 up to
			// 264.
			for (int i = 0; i < 24; i++)
			{
				Assert.Equal(265, capsule.Indices[1512 + i * 3]);
				Assert.InRange(capsule.Indices[1513 + i * 3], 241, 264);
				Assert.InRange(capsule.Indices[1514 + i * 3], 241, 264);
			}
		}

		[Fact]
		public void VertexDataIsSetBatchedAtTwoOffsetsAndSavedAndLoadedBack()
		{
			var format = new VertexFormat(new VertexElement(VertexElementType.Position3D, false),
				new VertexElement(VertexElementType.Normal, false), new VertexElement(VertexElementType.Color, false),
				new VertexElement(VertexElementType.TextureUV, false));
			// One vertex only: writing index 1 below must throw rather than grow this geometry.
			var single = new GeometryData("<Single>", 1, format, 0, true, false);
			single.SetVertexData(0, new Vector(1, 2, 3), new Point(0.25f, 0.5f), Color.Red, Vector.UnitZ, Vector.UnitX);
			Assert.Equal(new Vector(1, 2, 3), single.GetPosition(0));
			Assert.Equal(Vector.UnitZ, single.GetNormal(0));
			Assert.Equal(new Point(0.25f, 0.5f), single.GetUV(0));
			Assert.Throws<IndexOutOfRangeException>(() => single.SetVertexData(1, Vector.One, Point.One));

			GeometryData plane = GeometryData.CreatePlane(VertexFormat.Position3DTextured, 2, 2);
			// Room for 8 vertices and 12 indices, exactly two 2x2 planes of 4 vertices and 6
			// indices each.
			var batch = new GeometryData("<Batch>", 8, VertexFormat.Position3DTextured, 12, false, false);
			batch.AddMeshGeometry(plane, new Vector(10, 0, 0));
			batch.AddMeshGeometry(plane, new Vector(0, 10, 0));
			batch.SwitchToStaticData("<Batched>");
			batch.Bones = new[] { new BoneData { Id = 1, Name = "Root", InverseTransformMatrix = Matrix.Identity, ChildrenIds = new[] { 2 } } };

			Assert.Equal(new Vector(-1, 1, 0), plane.GetPosition(0));
			// Plane vertex 0 is (-1, 1, 0). The first copy is moved by (10, 0, 0), giving (9, 1,
			// 0). The second copy starts at vertex 4 and is moved by (0, 10, 0), giving (-1, 11,
			// 0).
			Assert.Equal(new Vector(9, 1, 0), batch.GetPosition(0));
			Assert.Equal(new Vector(-1, 11, 0), batch.GetPosition(4));
			// The second plane's indices 0, 2, 1, 2, 3, 1 are shifted by its first vertex, 4.
			Assert.Equal(new ushort[] { 0, 2, 1, 2, 3, 1, 4, 6, 5, 6, 7, 5 }, batch.Indices);
			// A batch made with no room grows to hold what is added, and keeps it when it grows again.
			var grown = new GeometryData("<Grown>", 0, VertexFormat.Position3DTextured, 0, false, false);
			grown.AddMeshGeometry(plane, Vector.Zero);
			grown.AddMeshGeometry(plane, new Vector(0, 10, 0));
			// Index 7 is the last vertex of the second plane (vertices 4 to 7), so this overwrites
			// it. Vertex 4 still holds that plane's data after the batch has grown twice.
			grown.SetVertexData(7, new Vector(5, 5, 5), Point.One);
			grown.AddNumberOfUsedVertices(1);
			Assert.Equal(new[] { new Vector(-1, 11, 0), new Vector(5, 5, 5) },
				new[] { grown.GetPosition(4), grown.GetPosition(7) });

			// The name checked below is the one set by SwitchToStaticData, not the one the batch
			// was created with.
			var loaded = new GeometryData(new BinaryReader(new MemoryStream(Save(batch.Save))));
			Assert.Equal("<Batched>", loaded.Name);
			Assert.True(loaded.Format == VertexFormat.Position3DTextured);
			Assert.Equal(8, loaded.NumberOfUsedVertices);
			Assert.Equal(new Vector(-1, 11, 0), loaded.GetPosition(4));
			Assert.Equal(batch.Indices, loaded.Indices);
			BoneData bone = Assert.Single(loaded.Bones);
			Assert.Equal(new object[] { 1, "Root", Matrix.Identity, 2 },
				new object[] { bone.Id, bone.Name, bone.InverseTransformMatrix, bone.ChildrenIds.Single() });
		}
		#endregion

		#region Levels, cameras and animations
		[Fact]
		public void LevelCameraAndMeshAnimationSavedLoadBackTheSameData()
		{
			var camera = new CameraData("<Camera>")
			{
				Name = "Flight", FieldOfView = 60, NearPlane = 0.1f, FarPlane = 500,
				Path = new[] { Matrix.Identity, Matrix.CreateTranslation(new Vector(1, 2, 3)) }
			};
			var level = new LevelData("<Level>");
			level.optimizedMeshes.Add(new MeshData("<Tree>"));
			level.cameraData = camera;
			Matrix scaledAndMoved = Matrix.CreateScaleAndTranslation(new Vector(2, 2, 2), new Vector(1, 2, 3));
			var animation = new MeshAnimationData("<Walk>",
				new AnimationData(new[] { new[] { scaledAndMoved }, new[] { Matrix.Identity } }, null));

			var loadedLevel = new LevelData("<LoadedLevel>");
			loadedLevel.Load(new MemoryStream(Save(level.Save)));
			var loadedAnimation = new MeshAnimationData("<LoadedWalk>");
			loadedAnimation.Load(new MemoryStream(Save(animation.Save)));

			// The mesh was created as "<Tree>" and is expected to load back with the name "Tree".
			Assert.Equal("Tree", Assert.Single(loadedLevel.optimizedMeshes).Name);
			CameraData loadedCamera = loadedLevel.cameraData;
			Assert.Equal(new object[] { "Flight", 60f, 0.1f, 500f }, new object[] { loadedCamera.Name,
				loadedCamera.FieldOfView, loadedCamera.NearPlane, loadedCamera.FarPlane });
			Assert.Equal(camera.Path, loadedCamera.Path);
			Assert.Equal(2, loadedAnimation.Animation.Frames.Length);
			Assert.Equal(scaledAndMoved, loadedAnimation.Animation.Frames[0][0]);
			AnimationBoneData frame = loadedAnimation.Animation.FrameData[0][0];
			// The frame has no rotation, so its ScaleAndTranslation is the whole matrix and its
			// rotation is the identity quaternion, with W = 1.
			Assert.Equal(scaledAndMoved, frame.ScaleAndTranslation);
			Assert.Equal(1f, frame.Rotation.W);
		}

		[Fact]
		public void MeshAnimationReadsTheOlderLayoutAndSkipsAnUnknownVersion()
		{
			var frames = new AnimationData(new[] { new[] { Matrix.Identity } }, null);
			// Older layout: version 1, the mesh geometry, a false flag, then the frames.
			byte[] olderLayout = Save(writer =>
			{
				writer.Write(1);
				GeometryData.CreatePlane(VertexFormat.Position3DTextured, 1, 1).Save(writer);
				writer.Write(false);
				frames.Save(writer);
			});
			byte[] unknownVersion = Save(writer => writer.Write(3));

			var older = new MeshAnimationData("<Older>");
			older.Load(new MemoryStream(olderLayout));
			var unknown = new MeshAnimationData("<Unknown>");
			unknown.Load(new MemoryStream(unknownVersion));

			Assert.Equal(Matrix.Identity, older.Animation.Frames[0][0]);
			// For version 3 nothing is loaded, and a log line names the object and the version.
			Assert.Null(unknown.Animation);
			Assert.Contains(Log.History, line => line.Contains("MeshAnimationData: <Unknown>") && line.Contains("version 3"));
		}
		#endregion

		#region Images
		[Fact]
		public void DdsPvrAndPngFilesMadeInTheTestAreRead()
		{
			// One DXT1 block: red and blue; pixel 0 takes colour 0, pixel 1 colour 1.
			string dxt1 = TemporaryFile("red.dds", Dds(4, 0, "DXT1", 0, new byte[] { 0x00, 0xF8, 0x1F, 0x00, 4, 0, 0, 0 }));
			// 8x8 pixels at 4 bits per pixel make 32 bytes. The header's mipmap count of 0 is
			// expected back as 1 level.
			string pvrtc = TemporaryFile("stone.pvr", Pvr(8, 0, 0x8000, 4, new byte[32]));
			// 24 bytes are three 8 byte blocks, one each for the 4x4, 2x2 and 1x1 levels.
			string etc = TemporaryFile("grass.etc", Pvr(4, 2, 0, 4, new byte[24]));
			var pngStream = new MemoryStream();
			new ImageWriter().WritePng(new byte[] { 255, 0, 0, 255, 0, 255, 0, 128 }, 2, 1,
				ColorComponents.RedGreenBlueAlpha, pngStream);
			string png = TemporaryFile("leaf.png", pngStream.ToArray());

			DdsFile.DdsInfo ddsInfo;
			byte[] compressed = null, rgba = null;
			DxtCompressionType ddsType = DdsFile.GetCompressedData(dxt1, out ddsInfo, ref compressed);
			DdsFile.DdsInfo decodedInfo;
			DdsFile.GetUnCompressedData(dxt1, out decodedInfo, ref rgba, 0);
			PvrFile.PvrInfo pvrInfo, etcInfo;
			byte[] pvrData, etcData;
			PvrFile.GetCompressedData(pvrtc, out pvrInfo, out pvrData, 0, false);
			PvrFile.GetCompressedData(etc, out etcInfo, out etcData, 1, true);
			Size pngSize;
			bool pngHasAlpha;
			byte[] pngData = null;
			PngFile.GetUnCompressedData(png, out pngSize, out pngHasAlpha, ref pngData, 0, true, false);

			Assert.Equal(DxtCompressionType.Dxt1, ddsType);
			Assert.Equal(new[] { 4, 4, 8, 8, 0 }, new[] { ddsInfo.Width, ddsInfo.Height, ddsInfo.DataLength,
				ddsInfo.Stride, ddsInfo.NumberOfMipmaps });
			Assert.Equal(64, rgba.Length);
			// Colour 0 is 0xF800 in RGB565; its 5-bit red value 31 shifted left by 3 gives 248,
			// not 255. Colour 1, 0x001F, decodes the same way to blue 248.
			Assert.Equal(new byte[] { 248, 0, 0, 255, 0, 0, 248, 255 }, rgba.Take(8));
			Assert.Equal(new object[] { PvrCompressionType.PVRTC4, 32, 1, true },
				new object[] { pvrInfo.CompressionType, pvrInfo.DataLength, pvrInfo.NumberOfMipmaps, pvrInfo.HasAlpha });
			Assert.Equal(32, pvrData.Length);
			// Level 0 is skipped: the 2x2 and 1x1 levels are one 8 byte block each.
			Assert.Equal(new object[] { PvrCompressionType.ETC1, 2, 8, 2, 16 }, new object[] { etcInfo.CompressionType,
				etcInfo.Width, etcInfo.DataLength, etcInfo.NumberOfMipmaps, etcData.Length });
			Assert.Equal(new Size(2, 1), pngSize);
			// The second PNG pixel has alpha 128, so the image is reported as having alpha, and
			// the pixels come back unchanged.
			Assert.True(pngHasAlpha);
			Assert.Equal(new byte[] { 255, 0, 0, 255, 0, 255, 0, 128 }, pngData);
		}

		[Fact]
		public void PvrFileAskedToSkipAllItsLevelsGivesItsSmallestLevel()
		{
			// 8x8 and 4x4 PVRTC4 levels, each at least 2x2 blocks of 8 bytes.
			byte[] levels = Enumerable.Range(0, 64).Select(index => (byte)index).ToArray();
			string path = TemporaryFile("moss.pvr", Pvr(8, 1, 0, 4, levels));

			PvrFile.PvrInfo info;
			byte[] data;
			// Three levels are asked to be skipped but the file has only two. The result is the
			// last 32 bytes, the 4x4 level, reported with 1 level.
			PvrFile.GetCompressedData(path, out info, out data, 3, true);

			Assert.Equal(new[] { 4, 4, 32, 1 }, new[] { info.Width, info.Height, info.DataLength, info.NumberOfMipmaps });
			Assert.Equal(levels.Skip(32), data);
		}

		[Fact]
		public void UncompressedDdsMipLevelsAreSizedByTheirPixels()
		{
			// 4x4, 2x2 and 1x1 levels of 3 byte BGR pixels: 48 + 12 + 3 bytes.
			byte[] pixels = Enumerable.Range(0, 63).Select(index => (byte)index).ToArray();
			string path = TemporaryFile("sky.dds", Dds(4, 3, null, 24, pixels));

			DdsFile.DdsInfo info;
			byte[] data = null, level1 = null;
			DdsFile.GetCompressedData(path, out info, ref data);
			DdsFile.DdsInfo level1Info;
			DdsFile.GetUnCompressedData(path, out level1Info, ref level1, 1);

			Assert.Equal(new[] { 12, 48, 63 }, new[] { info.Stride, info.DataLength, data.Length });
			// The first mipmapInfo entry is the 2x2 level: stride 2 × 3 = 6, 12 bytes, starting
			// after the 48 bytes of level 0. The 1x1 level's 3 bytes follow at 48 + 12 = 60.
			Assert.Equal(new[] { 12, 48, 6 }, new[] { info.mipmapInfo[0].DataLength, info.mipmapInfo[0].Offset,
				info.mipmapInfo[0].Stride });
			Assert.Equal(new[] { 3, 60 }, new[] { info.mipmapInfo[1].DataLength, info.mipmapInfo[1].Offset });
			// Red and blue are swapped into RGB order, and the level is decoded to RGBA.
			Assert.Equal(new byte[] { 2, 1, 0 }, data.Take(3));
			// Level 1 starts at byte 48 with B, G, R = 48, 49, 50. It decodes to R = 50, G = 49, B
			// = 48 and an opaque alpha of 255.
			Assert.Equal(new byte[] { 50, 49, 48, 255 }, level1.Take(4));
			Assert.Equal(2, level1Info.Width);
		}
		#endregion

		#region Meta data rules and lists
		/// <summary>
		/// The test expects these two classes to be the only rule kinds counted (BaseRule.EnumCount
		/// is 2), with each reaching its own slot through its static EnumIdentifier.
		/// </summary>
		public class SpeedRule : BaseRule
		{
			public static int EnumIdentifier;
		}

		public class SizeRule : BaseRule
		{
			public static int EnumIdentifier;
		}

		[Fact]
		public void RuleSetHasASlotPerRuleKindAndTakesMissingRulesFromItsParent()
		{
			var rules = new RuleSet();
			var speed = new SpeedRule();
			rules.SetRule(speed);
			// A set created with true is expected to be complete, and it supplies the size rule
			// the other set lacks.
			var parent = new RuleSet(true);

			Assert.Equal(2, BaseRule.EnumCount);
			Assert.False(rules.IsComplete());
			Assert.Same(speed, rules.GetRule<SpeedRule>(SpeedRule.EnumIdentifier));
			Assert.Null(rules.GetRule<SizeRule>(SizeRule.EnumIdentifier));
			Assert.True(parent.IsComplete());
			Assert.True(rules.MergeRule(parent));
			Assert.Same(speed, rules.GetRule<SpeedRule>(SpeedRule.EnumIdentifier));
			Assert.Same(parent.GetRule<SizeRule>(SizeRule.EnumIdentifier), rules.GetRule<SizeRule>(SizeRule.EnumIdentifier));
			// Merging two sets that both have no rules gives false.
			Assert.False(new RuleSet().MergeRule(new RuleSet()));
		}

		[Fact]
		public void CloneGivesANewListWithTheSameItems()
		{
			var items = new List<string> { "a", "b" };

			List<string> copy = items.Clone();

			Assert.NotSame(items, copy);
			Assert.Equal(items, copy);
			// Clone on a null list gives an empty list, not an exception.
			Assert.Empty(((List<string>)null).Clone());
		}
		#endregion
	}
}
