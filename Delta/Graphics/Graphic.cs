using BralaVan;
using BralaVan.Dynamic;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Graphics
{
	/// <summary>
	/// The graphic module owns the render state (viewport, depth buffer, depth writing, texture
	/// filtering). Each tick it runs before the game's code and clears the screen to
	/// Screen.BackgroundColor; the platform's view shows the frame once the tick is done. Each
	/// platform implements it (OpenGLES20Graphic on Android).
	/// </summary>
	public abstract class Graphic : DynamicModule
	{
		#region Variables
		/// <summary>
		/// The graphic module in use, the last one created.
		/// </summary>
		private static Graphic current;

		private static bool depthWrite = true;
		private static bool useDepthBuffer;
		private static bool textureFiltering = true;
		private static BlendMode activeBlendMode = BlendMode.Mix;

		/// <summary>
		/// Set when the device lost its state (at the start and after DeviceReset), so the next
		/// Run applies the whole render state again.
		/// </summary>
		private bool stateLost = true;
		#endregion

		#region Properties
		/// <summary>
		/// Whether the y axis has to be flipped when reading back or drawing into textures
		/// (OpenGL's origin is the bottom left corner).
		/// </summary>
		protected bool NeedsYFlip { get; set; }

		/// <summary>
		/// Whether drawing writes into the depth buffer. On by default.
		/// </summary>
		public static bool DepthWrite
		{
			get { return depthWrite; }
			set
			{
				depthWrite = value;
				if (current != null)
					current.SwitchDepthWrite(value);
			}
		}

		/// <summary>
		/// Whether drawing tests against the depth buffer (nearer pixels hide farther ones). Off
		/// at the start; each frame clears the depth buffer when the platform has one.
		/// </summary>
		public static bool UseDepthBuffer
		{
			get { return useDepthBuffer; }
			set
			{
				useDepthBuffer = value;
				if (current != null)
					current.SwitchDepthBuffer(value);
			}
		}

		/// <summary>
		/// Whether textures loaded from now on are filtered linearly (true) or show their nearest
		/// pixel (false); stays as the platform could switch it.
		/// </summary>
		/// <summary>
		/// How what is drawn from now on is combined with what the screen shows (one of the six
		/// material blend modes, Mix to Multiply).
		/// </summary>
		public static BlendMode ActiveBlendMode
		{
			get { return activeBlendMode; }
			set
			{
				activeBlendMode = value;
				if (current != null)
					current.SetBlendMode(value);
			}
		}

		public static bool TextureFiltering
		{
			get { return textureFiltering; }
			set { textureFiltering = current != null ? current.SwitchTextureFiltering(value) : value; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised when the graphics device (the GL context) is gone with everything that was
		/// loaded into it; handlers release their native resources, content loads them again when
		/// used next.
		/// </summary>
		public static event RunDelegate DeviceReset;
		#endregion

		#region Constructor
		protected Graphic(string setName)
			: base(setName, typeof(Time))
		{
			current = this;
		}
		#endregion

		#region Methods
		protected abstract void SwitchDepthBuffer(bool switchToOn);

		protected abstract void SwitchDepthWrite(bool switchToOn);

		protected abstract void SetViewportSize(int width, int height);

		protected abstract void SetBlendMode(BlendMode blendMode);

		protected abstract void Clear(Color clearColor, bool clearDepthBuffer);

		/// <summary>
		/// Returns the filtering state the platform switched to.
		/// </summary>
		protected abstract bool SwitchTextureFiltering(bool switchToOn);

		/// <summary>
		/// Sets the area that is drawn to, in pixels from the bottom left corner of the screen;
		/// each frame starts with the whole resolution again.
		/// </summary>
		public static void SetViewport(int width, int height)
		{
			if (current != null)
				current.SetViewportSize(width, height);
		}

		/// <summary>
		/// Starts a frame: the whole resolution is the viewport, the screen is cleared to
		/// Screen.BackgroundColor and the depth buffer, when there is one, too. After a device
		/// reset the render state is applied again first.
		/// </summary>
		public override void Run()
		{
			if (stateLost)
			{
				stateLost = false;
				SwitchDepthBuffer(useDepthBuffer);
				SwitchDepthWrite(depthWrite);
			}
			SetViewportSize((int)Settings.Resolution.Width, (int)Settings.Resolution.Height);
			Clear(Screen.BackgroundColor, Settings.DepthBufferSize > 0);
		}

		/// <summary>
		/// Called by the platform when the device is gone: raises DeviceReset and applies the
		/// render state again at the next frame.
		/// </summary>
		protected void OnDeviceReset()
		{
			stateLost = true;
			if (DeviceReset != null)
				DeviceReset();
		}
		#endregion
	}
}
