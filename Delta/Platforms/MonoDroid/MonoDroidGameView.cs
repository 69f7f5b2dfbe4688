using System;
using System.Diagnostics;
using System.Runtime;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Views;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using OpenTK.Platform;

using BralaVan;
using BralaVan.Dynamic;

using Delta.Utilities.Helpers;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Ports;
using SoulcraftVersionInfo;


using Sensor = Android.Hardware.Sensor;
using Android.Hardware;

using Delta.Platforms.MonoDroid.Sensors;

namespace Delta.Platforms.MonoDroid
{
	[global::Android.Runtime.Preserve(AllMembers = true)]
	public class MonoDroidGameView : DeltaGameView
	{
		public static InvalidateAllContentDelegate DisposeContent;

		/// <summary>
		/// Shared by constructor and framebuffer teardown, so content disposal never overlaps
		/// creating a view.
		/// </summary>
		public static object invalidateLock = new object();

		private bool restarting = false;
		private bool firstFrame = true;

		public MonoDroidGameView(Android.Content.Context context, EnhancedGraphicsMode graphicsMode) : base(context, graphicsMode)
		{
			lock (invalidateLock)
			{
				// Override the enums wrongly translated to OpenTKs graphic modules by default
				// ... which destined in the lack of GUI fonts
				Settings.Debug.GraphicModule = "OpenGLES20";
			}
		}

		internal override void DestroyFrameBuffer()
		{
			lock (invalidateLock)
			{
				// Content bound to the old GL context is released before the framebuffer goes.
				if (DisposeContent != null) { DisposeContent(); }

				base.DestroyFrameBuffer();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			
			// When the engine already runs, a recreated view only resumes rendering instead of
			// starting main again.
			if (Application.IsRunning)
			{
				restarting = true;
				BringToFront();
				Run();
			}
			else
			{
				// With no main starter implementation the app quits.
				var mainClass = Factory.GetImplementationFromLoadedAssemblies(typeof(MonoDroidMainStarter));
				if (mainClass != null)
				{
					((MonoDroidMainStarter)Factory.CreateInstance(mainClass)).StartMainMethod();
				}
				else
				{
					Log.Warning("Could not find implementation for " + typeof(MonoDroidMainStarter).Name + ". Aborting...");
					Application.Quit();
				}
			}
		}

		protected override void OnResize(int width, int height)
		{
			// A surface of another size (a rotation, a new fixed size) becomes the resolution, as
			// the activity's setup made the first one.
			var size = new Size(width, height);
			if (size == MonoDroidActivity.DisplaySize)
				return;

			MonoDroidActivity.DisplaySize = size;
			Settings.Resolution = size;
			BralaVan.Screen.CalculateAspectRatio();
			if (Application.Window != null)
				Application.Window.Resize(width, height);
		}

		protected override void OnRenderFrame(FrameEventArgs e)
		{
			// After the engine has quit, the next frame tears down the view and activity instead
			// of drawing.
			if (MonoDroidApplication.AppHasQuit)
			{
				MonoDroidActivity.Quit();
			}
			else
			{
				// The context is made current every frame, because the surface can change between
				// frames.
				GraphicsContext.MakeCurrent(Window);

				GL.Viewport(0, 0, (Int32)(Settings.Resolution.Width), (Int32)(Settings.Resolution.Height));
				GL.Scissor(0, 0, (Int32)(Settings.Resolution.Width), (Int32)(Settings.Resolution.Height));

				if (firstFrame)
				{
					firstFrame = false;

					Log.Info("Setting resolution=" + Settings.Resolution + @", surfaceFrame=" + SurfaceRect);
					// Make sure we got the right resolution, sliced or full
					GL.Viewport(0, 0, (Int32)(Settings.Resolution.Width), (Int32)(Settings.Resolution.Height));
					GL.Scissor(0, 0, (Int32)(Settings.Resolution.Width), (Int32)(Settings.Resolution.Height));

					Log.Info(@"Checking for advanced shader caps");
					Log.Info(@"All Extensions " + GL.GetString(All.Extensions));
					// Instead of checking version, we can check this extension which is only available for GL 
					// 2.0 or higher, or OpenGL ES 2.0 or higher. As you can see, it enables a whole bunch of new features.
					bool hasAdvancedShaders = GL.GetString(All.Extensions).Contains(@"OES_depth_texture");
					Settings.SupportsAdvancedShaderFeatures = hasAdvancedShaders;
					Log.Info("Advanced shaders supported ?" + Settings.SupportsAdvancedShaderFeatures + " depth " + hasAdvancedShaders);

					// Lower-cased so the renderer match below does not depend on case.
					string vendor = GL.GetString(All.Renderer).ToLower();

					// Apply it, if we can and if we want them
					if (Settings.IsUncreated &&
						Settings.SupportsAdvancedShaderFeatures)
					{
						var depth = EnumHelper.IsFlagSet(Settings.DepthBuffer, PlatformDepthBuffer.Exists);
						int anitialiasing = 0;
						int antiAliasingSamples = 0;
						if (EnumHelper.IsFlagSet(Settings.AntiAliasing, PlatformAntiAliasing.CoverageSamples))
						{
							// Multisamples if we have to
							anitialiasing = Settings.AntiAliasingSamples;
						}
						else
						{
							antiAliasingSamples = Settings.AntiAliasingSamples;
						}

					// Get a accellerated mode with those values
					EnhancedGraphicsMode gm = new EnhancedGraphicsMode(GraphicsContextFlags.Embedded, 3, new OpenTK.Graphics.ColorFormat(8, 8, 8, 0), Settings.DepthBufferSize,
																		  0, antiAliasingSamples, anitialiasing, new OpenTK.Graphics.ColorFormat(), depth, false);
						Settings.UseAdvancedShaderFeatures = ((MonoDroidGraphicsContext)GraphicsContext).SupportsGraphicsMode(gm, Window);

						// Store it
						Settings.Save();

						// Signal this change
						Log.Info("Advanced shaders activated ?" + Settings.UseAdvancedShaderFeatures);
					}

					// Realtime shadows are turned off on this one GPU.
					if (vendor.Contains("adreno (tm) 320"))
					{
						Settings.UseRealtimeShadow = false;
					}
				}

				// Run the engine, which in turns renders anything to the screen
				MonoDroidApplication.Current.Run();

				// Presents only after the engine has drawn the frame.
				SwapBuffers();
			}
		}
	}
}
