/*
 * Checks the engine core: how Factory chooses an implementing type from the loaded assemblies,
 * Settings written to and read from Settings.FilePath, the platform presets, the fallback type
 * map, logging and Time, plus two engine runs started through AndroidHost. The probe classes give
 * the factory a small hierarchy to choose from, with PlainProbe, DerivedProbe and ModuleProbe
 * below FactoryProbe. Settings keep static state, so tests that change one restore the old value
 * in a finally block or save it again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BralaVan;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Impl;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Helpers;
using Xunit;

namespace Delta.Tests
{
	public abstract class FactoryProbe
	{
	}

	public class PlainProbe : FactoryProbe
	{
	}

	public class DerivedProbe : PlainProbe
	{
	}

	/// <summary>
	/// Nothing in these tests derives from this type, so the factory's lookup for it comes back
	/// empty.
	/// </summary>
	public abstract class UnimplementedProbe
	{
	}

	public class CoreTests
	{
		[Fact]
		public void FactoryFindsTheImplementationOrNull()
		{
			Assert.IsType<MonoDroidWindow>(Factory.Create<IWindow>());
			Assert.Equal(typeof(MonoDroidApplication), Factory.GetImplementationFromLoadedAssemblies(typeof(Application)));
			// With no implementation, both calls give null instead of throwing.
			Assert.Null(Factory.GetImplementationFromLoadedAssemblies(typeof(UnimplementedProbe)));
			Assert.Null(Factory.Create<UnimplementedProbe>());
		}

		[Fact]
		public void FactoryPrefersSelectedModuleThenMoreDerivedAndKeepsModulesSingle()
		{
			// PlainProbe, DerivedProbe and ModuleProbe all qualify; with the module setting as it
			// stands, the most derived one, DerivedProbe, wins.
			Assert.Equal(typeof(DerivedProbe), Factory.GetImplementationFromLoadedAssemblies(typeof(FactoryProbe)));
			string graphicModule = Settings.Debug.GraphicModule;
			// Selecting the module "Probes" makes the type in the Delta.Tests.Probes namespace
			// win, though DerivedProbe lies deeper in the hierarchy.
			Settings.Debug.GraphicModule = "Probes";
			try
			{
				Assert.Equal(typeof(Probes.ModuleProbe), Factory.GetImplementationFromLoadedAssemblies(typeof(FactoryProbe)));
			}
			finally
			{
				Settings.Debug.GraphicModule = graphicModule;
			}
			// Two creations of Time give one shared instance.
			Assert.Same(Factory.Create<Time>(), Factory.Create<Time>());
		}

		[Fact]
		public void SettingsAreSavedAndLoadedBack()
		{
			Settings.Debug.GraphicModule = "OpenGLES20";
			Settings.Debug.IsMusicEnabled = false;
			Settings.UseAdvancedShaderFeatures = true;
			// The two values changed after saving must come back from the file, not stay as they
			// were set in memory.
			Settings.Save();
			Settings.Debug.IsMusicEnabled = true;
			Settings.UseAdvancedShaderFeatures = false;

			Settings.Load();

			Assert.False(Settings.IsUncreated);
			Assert.Contains("<GraphicModule>OpenGLES20</GraphicModule>", File.ReadAllText(Settings.FilePath));
			Assert.Equal("OpenGLES20", Settings.Debug.GraphicModule);
			Assert.False(Settings.Debug.IsMusicEnabled);
			Assert.True(Settings.UseAdvancedShaderFeatures);
			Settings.Debug.IsMusicEnabled = true;
			Settings.Save();
		}

		[Fact]
		public void PlatformPresetsDecideFormatsPathsAndGraphics()
		{
			PlatformConfiguration tegra = PlatformConfiguration.SoulCraftTechDemoAndroidTegra;
			Assert.True(tegra.UseLinuxFilePaths && tegra.UseEsGraphics && tegra.UseDdsTextures && tegra.UseCompressedVertices);
			Assert.False(tegra.UsePngTextures || tegra.UsePvrTextures || tegra.UseXnaGraphics);
			Assert.True(PlatformConfiguration.SoulCraftAndroidPvr.UsePvrTextures);
			Assert.True(PlatformConfiguration.SoulCraftTechDemoAndroidAti.UseAtcTextures);
			Assert.True(PlatformConfiguration.SoulCraftAndroidEtc.UseEtcTextures);
			Assert.True(PlatformConfiguration.SoulcraftAndroidPng.UsePngTextures);
			Assert.False(PlatformConfiguration.SoulcraftAndroidPng.UsePvrTextures);
			Assert.True(PlatformConfiguration.SoulCraftTechDemoiOSiPhone4.UsePvrTextures);
			Assert.True(PlatformConfiguration.SoulCraftTechDemoWindowsXna.UseXnaGraphics);
			PlatformConfiguration empty = PlatformConfiguration.Empty;
			Assert.True(empty.UsePngTextures);
			Assert.False(empty.UseLinuxFilePaths || empty.UseEsGraphics || empty.UseDdsTextures);
			Assert.Contains("Platform=Android, AndroidTegra, Tablet, High", tegra.ToString());
			Assert.Contains("DepthBuffer=BitDepth16, NonLinearZ", tegra.ToString());
		}

		[Fact]
		public void FallbackListKeepsExistingEntriesFirstAndDropsRepeats()
		{
			var own = new ImplementingType("Delta.Graphics.OpenGLES20.OpenGLES20Image", "Delta.Graphics.OpenGLES20", 99);
			var map = new Dictionary<string, List<ImplementingType>> { { "Image", new List<ImplementingType> { own } } };

			AssemblyFallbackList.FillExtraAssemblyTypeMap(map);

			// The existing object stays first, the fill adds no second OpenGLES20Image, and the
			// list ends with eight entries.
			Assert.Same(own, map["Image"][0]);
			Assert.Single(map["Image"], type => type.ShortName == "OpenGLES20Image");
			Assert.Equal(8, map["Image"].Count);
			// The graphics backends and the shader generators share one list.
			Assert.Equal(9, map["Shader"].Count);
			Assert.Equal("Panel", map["BaseControl"].Single(type => type.TypeName.EndsWith(".Panel")).ShortName);
			// ShortName is the part after the last dot, or the whole name when there is no dot, as
			// here.
			Assert.Equal("Time", new ImplementingType("Time", "BralaVan", 50).ShortName);
			Assert.Equal("ImplementingType(BralaVan.Application, 10)", map["Application"][0].ToString());
		}

		[Fact]
		public void DepthBufferFlagsAreLoggedAsTextAndNumber()
		{
			BralaVan.Dynamic.Tests.ToStringTest();

			string[] history = Log.History;
			Assert.Equal("StringValue : BitDepth16, NonLinearZ", history[history.Length - 2]);
			// BitDepth16 and NonLinearZ combined give 5.
			Assert.Equal("IntegerValue: 5", history[history.Length - 1]);
		}

		[Fact]
		public void TimeAdvancesWithEachTick()
		{
			Time time = Factory.Create<Time>();
			time.Run();
			Thread.Sleep(20);

			time.Run();

			// The range sits around the 0.02 s slept, leaving room for a coarse timer below it and
			// a busy machine above.
			Assert.InRange(Time.Delta, 0.015f, 0.25f);
		}

		[Fact]
		public void SettingChangedWhileRunningIsSavedWhenTheEngineEndsAndLoadedAtTheNextStart()
		{
			TestGame.Init = null;
			TestGame.Run = () =>
			{
				Settings.Debug.IsMusicEnabled = false;
				Application.Quit();
			};
			try
			{
				// An activity ended before its engine ran saves nothing: the first start is not over.
				File.Delete(Settings.FilePath);
				Settings.Load();
				// Destroyed before a surface exists, the activity never ran the engine, and no
				// settings file appears.
				AndroidHost.Start().PerformDestroy();
				Assert.False(File.Exists(Settings.FilePath));

				MonoDroidActivity activity = AndroidHost.Start();
				// Creating the surface starts the engine, whose Run quits it; RunUntil then drives
				// the UI thread until the activity finishes.
				MonoDroidActivity.OurGameView.CreateSurface();
				Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));

				Settings.Load();
				Assert.False(Settings.Debug.IsMusicEnabled);
			}
			finally
			{
				File.Delete(Settings.FilePath);
				Settings.Load();
			}
		}

		[Fact]
		public void FrameLimitSpacesTheFramesAndQuittingLogsTheFrameRate()
		{
			var deltas = new List<float>();
			TestGame.Init = () =>
			{
				Settings.Debug.LimitFramerateNumber = 10;
				Settings.Debug.LogFramerateWhenQuitting = true;
			};
			TestGame.Run = () =>
			{
				deltas.Add(Time.Delta);
				if (deltas.Count == 4)
					Application.Quit();
			};
			try
			{
				MonoDroidActivity activity = AndroidHost.Start();
				MonoDroidGameView view = MonoDroidActivity.OurGameView;
				view.CreateSurface();
				Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));

				// At most 10 frames a second; the engine's time between frames shows the wait (half
				// of it is still three times an unlimited frame).
				Assert.Equal(0.1, view.FrameSeconds, 6);
				// The first delta has no earlier frame spaced by the limit, so only the later ones
				// must each reach 0.05 s, half of the 0.1 s frame.
				Assert.All(deltas.Skip(1), delta => Assert.True(delta >= view.FrameSeconds / 2, "Delta " + delta));
				Assert.Contains(Log.History, line => line.StartsWith("Frame rate when quitting: "));
			}
			finally
			{
				File.Delete(Settings.FilePath);
				Settings.Load();
			}
		}
	}
}

namespace Delta.Tests.Probes
{
	/// <summary>
	/// Sits in the Probes namespace, so the module setting "Probes" makes the factory choose it
	/// over DerivedProbe.
	/// </summary>
	public class ModuleProbe : FactoryProbe
	{
	}
}
