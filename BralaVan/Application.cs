using System;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Impl;
using Delta.Utilities.Helpers;

namespace BralaVan
{
	/// <summary>
	/// Starts the engine and runs it: Start creates the platform's application and window through
	/// the Factory, and every tick runs the modules that run before the game's code, the game's
	/// code and then the modules that render.
	/// </summary>
	public class Application : DynamicModule
	{
		#region Variables
		/// <summary>
		/// Set by Quit; the execution loop ends at the next tick.
		/// </summary>
		protected static bool quit;

		/// <summary>
		/// Set once the execution loop started running ticks.
		/// </summary>
		protected bool hasStartedYet;

		private RunDelegate initCode;
		private RunDelegate runCode;
		#endregion

		#region Properties
		public static Application Current { get; private set; }

		public static IWindow Window { get; private set; }

		/// <summary>
		/// True from the start of the execution loop until Quit.
		/// </summary>
		public static bool IsRunning
		{
			get { return Current != null && Current.hasStartedYet && !quit; }
		}

		/// <summary>
		/// Name of the game, taken from its assembly (the one holding the code passed to Start).
		/// </summary>
		public static string ProjectName { get; private set; }
		#endregion

		#region Constructor
		public Application()
			: base("Application", null)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Starts the engine: initCode runs once before the first tick, runCode in every tick.
		/// Returns when the execution loop ends, which on platforms that drive the ticks
		/// themselves is right after starting it.
		/// </summary>
		public static void Start(RunDelegate initCode, RunDelegate runCode)
		{
			quit = false;
			RunDelegate gameCode = runCode ?? initCode;
			ProjectName = gameCode != null ? gameCode.Method.DeclaringType.Assembly.GetName().Name : "Delta";
			Current = Factory.Create<Application>();
			Window = Factory.Create<IWindow>();
			if (Current == null)
			{
				Log.Warning("Unable to create the Application, cannot start " + ProjectName);
				return;
			}
			CreateEngineModules();
			Current.initCode = initCode;
			Current.runCode = runCode;
			Current.StartExecutionLoop();
		}

		/// <summary>
		/// Creates the engine's modules; each registers itself to run after the module it
		/// depends on.
		/// </summary>
		private static void CreateEngineModules()
		{
			Factory.Create<Time>();
			Factory.Create<Delta.ContentSystem.ContentManager>();
			Factory.Create<Delta.Graphics.Graphic>();
			Factory.Create<Delta.InputSystem.Input>();
			Factory.Create<Delta.Rendering.MaterialManager>();
			Factory.Create<Delta.Rendering.Basics.Drawing.DrawManager>();
			Factory.Create<Delta.UserInterface.Manager.UI>();
		}

		/// <summary>
		/// Runs ticks until Quit is called.
		/// </summary>
		protected virtual void StartExecutionLoop()
		{
			hasStartedYet = true;
			while (!quit)
				Run();
		}

		/// <summary>
		/// One tick: the modules that tick, the game's code, then the modules that render.
		/// </summary>
		public override void Run()
		{
			if (initCode != null)
			{
				RunDelegate init = initCode;
				initCode = null;
				init();
			}
			DynamicModule[] modules = Modules;
			RunModules(modules, false);
			if (runCode != null)
				runCode();
			RunModules(modules, true);
		}

		private static void RunModules(DynamicModule[] modules, bool renderModules)
		{
			foreach (DynamicModule module in modules)
				if (module.IsEnabled && module.ModuleRunType != ModuleRunType.None &&
					(module.ModuleRunType == ModuleRunType.Render) == renderModules)
					module.Run();
		}

		/// <summary>
		/// Ends the engine at the next tick; when it was running, settings changed since they
		/// were loaded are saved.
		/// </summary>
		public static void Quit()
		{
			if (IsRunning)
			{
				if (Settings.Debug.LogFramerateWhenQuitting)
					Log.Info("Frame rate when quitting: " + Time.FramesPerSecond);
				if (Settings.Debug.needsSave)
					Settings.Save();
			}
			quit = true;
		}

		/// <summary>
		/// A fatal error: it is logged, shown in the window and the engine quits.
		/// </summary>
		public static void Error(string message)
		{
			Log.Warning("Fatal error, cannot continue: " + message, false);
			if (Window != null)
				Window.ShowErrorDialog(message);
			Quit();
		}
		#endregion
	}
}
