using System.IO;
using System.Threading;
using BralaVan;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Impl;
using Delta.Platforms.MonoDroid;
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
			Assert.Null(Factory.GetImplementationFromLoadedAssemblies(typeof(UnimplementedProbe)));
			Assert.Null(Factory.Create<UnimplementedProbe>());
		}

		[Fact]
		public void FactoryPrefersSelectedModuleThenMoreDerivedAndKeepsModulesSingle()
		{
			Assert.Equal(typeof(DerivedProbe), Factory.GetImplementationFromLoadedAssemblies(typeof(FactoryProbe)));
			string graphicModule = Settings.Debug.GraphicModule;
			Settings.Debug.GraphicModule = "Probes";
			try
			{
				Assert.Equal(typeof(Probes.ModuleProbe), Factory.GetImplementationFromLoadedAssemblies(typeof(FactoryProbe)));
			}
			finally
			{
				Settings.Debug.GraphicModule = graphicModule;
			}
			Assert.Same(Factory.Create<Time>(), Factory.Create<Time>());
		}

		[Fact]
		public void SettingsAreSavedAndLoadedBack()
		{
			Settings.Debug.GraphicModule = "OpenGLES20";
			Settings.Debug.IsMusicEnabled = false;
			Settings.UseAdvancedShaderFeatures = true;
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
		public void TimeAdvancesWithEachTick()
		{
			Time time = Factory.Create<Time>();
			time.Run();
			long ticks = Time.Ticks;
			Thread.Sleep(20);

			time.Run();

			Assert.Equal(ticks + 1, Time.Ticks);
			Assert.InRange(Time.Delta, 0.015f, 0.25f);
			Assert.True(Time.Milliseconds >= 20);
		}
	}
}

namespace Delta.Tests.Probes
{
	public class ModuleProbe : FactoryProbe
	{
	}
}
