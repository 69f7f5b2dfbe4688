using System;
using System.Diagnostics;
using System.Threading;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Platform;

using Delta.Utilities.Helpers;

namespace Delta.Platforms.MonoDroid
{
	/// <summary>
	/// A SurfaceView that renders with OpenGL ES: when its surface is created it builds the EGL
	/// context over the surface and calls OnLoad; Run starts a render thread that calls
	/// OnRenderFrame for every frame until Close or the surface is destroyed.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class DeltaGameView : SurfaceView, ISurfaceHolderCallback
	{
		#region Constants
		/// <summary>
		/// Frames are paced to at most 60 per second.
		/// </summary>
		private const double MinFrameSeconds = 1.0 / 60;
		#endregion

		#region Variables
		private readonly EnhancedGraphicsMode graphicsMode;
		private Thread renderThread;
		private volatile bool isRunning;
		#endregion

		#region Properties
		public IGraphicsContext GraphicsContext { get; private set; }

		/// <summary>
		/// The surface the context renders into.
		/// </summary>
		public IWindowInfo Window { get; private set; }

		public Rect SurfaceRect
		{
			get { return Holder.SurfaceFrame; }
		}

		/// <summary>
		/// Seconds from the start of one frame to the next: 1/60, or longer where
		/// Settings.Debug limits the frame rate (0 is no limit).
		/// </summary>
		public double FrameSeconds
		{
			get
			{
				int limit = BralaVan.Settings.Debug.LimitFramerateNumber;
				return limit > 0 ? Math.Max(MinFrameSeconds, 1.0 / limit) : MinFrameSeconds;
			}
		}
		#endregion

		#region Constructor
		public DeltaGameView(Context context, EnhancedGraphicsMode setGraphicsMode)
			: base(context)
		{
			graphicsMode = setGraphicsMode;
			Holder.AddCallback(this);
		}
		#endregion

		#region ISurfaceHolderCallback
		public void SurfaceCreated(ISurfaceHolder holder)
		{
			CreateFrameBuffer();
			OnLoad(EventArgs.Empty);
		}

		public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
		{
			OnResize(width, height);
		}

		public void SurfaceDestroyed(ISurfaceHolder holder)
		{
			Close();
			DestroyFrameBuffer();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Creates the context and makes it current on the calling thread.
		/// </summary>
		private void CreateFrameBuffer()
		{
			Window = new SurfaceWindow(Holder);
			GraphicsContext = new MonoDroidGraphicsContext(graphicsMode, Window, null);
		}

		internal virtual void DestroyFrameBuffer()
		{
			if (GraphicsContext != null)
			{
				GraphicsContext.Dispose();
				GraphicsContext = null;
			}
			if (Window != null)
			{
				Window.Dispose();
				Window = null;
			}
		}

		/// <summary>
		/// Called once the surface and its context exist.
		/// </summary>
		protected virtual void OnLoad(EventArgs e)
		{
		}

		/// <summary>
		/// Called with the surface's size when it was created or has changed.
		/// </summary>
		protected virtual void OnResize(int width, int height)
		{
		}

		/// <summary>
		/// Called on the render thread for every frame.
		/// </summary>
		protected virtual void OnRenderFrame(FrameEventArgs e)
		{
		}

		/// <summary>
		/// Starts rendering frames on the render thread; the context moves there, so the calling
		/// thread gives it up first. Does nothing while frames already run.
		/// </summary>
		public void Run()
		{
			if (isRunning || GraphicsContext == null)
				return;

			isRunning = true;
			GraphicsContext.MakeCurrent(null);
			renderThread = new Thread(RenderLoop) { Name = "Render", IsBackground = true };
			renderThread.Start();
		}

		private void RenderLoop()
		{
			GraphicsContext.MakeCurrent(Window);
			var frameWatch = Stopwatch.StartNew();
			double lastFrameSeconds = 0;
			try
			{
				while (isRunning)
				{
					double now = frameWatch.Elapsed.TotalSeconds;
					OnRenderFrame(new FrameEventArgs(now - lastFrameSeconds));
					lastFrameSeconds = now;
					int rest = (int)Math.Ceiling((FrameSeconds - (frameWatch.Elapsed.TotalSeconds - now)) * 1000);
					if (rest > 0)
						Thread.Sleep(rest);
				}
			}
			catch (Exception ex)
			{
				isRunning = false;
				Log.Warning("Rendering stopped by an error: " + ex, false);
			}
		}

		/// <summary>
		/// Shows the frame that was rendered.
		/// </summary>
		public void SwapBuffers()
		{
			GraphicsContext.SwapBuffers();
		}

		/// <summary>
		/// Stops the frames; waits for the render thread unless it is the caller.
		/// </summary>
		public void Close()
		{
			isRunning = false;
			if (renderThread != null && renderThread != Thread.CurrentThread)
				renderThread.Join();
			renderThread = null;
		}

		protected override void Dispose(bool disposing)
		{
			Close();
			DestroyFrameBuffer();
			base.Dispose(disposing);
		}
		#endregion
	}
}
