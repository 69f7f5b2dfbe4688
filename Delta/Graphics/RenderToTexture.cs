using System.Collections.Generic;
using BralaVan.Dynamic;
using Delta.Utilities.Datatypes;

namespace Delta.Graphics
{
	/// <summary>
	/// An image that is drawn into instead of loaded: Render draws what RenderingHook draws into
	/// its colour texture (and its depth texture when it has one), which shaders then sample like
	/// any image. Each platform implements it (OpenGLES20RenderToTexture); Create picks the
	/// platform's class.
	/// </summary>
	public abstract class RenderToTexture : Image
	{
		#region Variables
		/// <summary>
		/// Draws a frame into the render target that is rendering (the MaterialManager's Run).
		/// </summary>
		public static RunDelegate RenderingHook;

		/// <summary>
		/// Every render target created, so their textures can be released when the device is
		/// reset.
		/// </summary>
		public static readonly List<RenderToTexture> AllRenderToTextures = new List<RenderToTexture>();

		/// <summary>
		/// Whether a depth texture is drawn as well, and whether it only has a depth texture (for
		/// shadow maps; sampling it then gives the depth).
		/// </summary>
		protected readonly bool isDepthTexture;
		protected internal readonly bool isDepthOnly;

		/// <summary>
		/// Whether the depth is seen from a light and projected onto the scene (a shadow map).
		/// </summary>
		protected readonly bool isShadowProjected;
		#endregion

		#region Constructor
		protected RenderToTexture(string setTextureName, Size setSize, bool setIsDepthTexture,
			bool setIsShadowProjected, bool setIsDepthOnly)
			: base(setTextureName)
		{
			data.SetImageMetaData(setSize, Delta.Utilities.Datatypes.Graphics.BlendMode.Opaque, false,
				Rectangle.One, Rectangle.One, 0, 0f, null);
			isDepthTexture = setIsDepthTexture;
			isShadowProjected = setIsShadowProjected;
			isDepthOnly = setIsDepthOnly;
			AllRenderToTextures.Add(this);
		}
		#endregion

		#region Methods
		/// <summary>
		/// The platform's render target of this size in pixels.
		/// </summary>
		public static RenderToTexture Create(string name, Size size, bool isDepthTexture, bool isShadowProjected,
			bool isDepthOnly)
		{
			return Factory.Create<RenderToTexture>(name, size, isDepthTexture, isShadowProjected, isDepthOnly);
		}

		/// <summary>
		/// Clears the render target and draws what RenderingHook draws into it; afterwards drawing
		/// goes to the screen again.
		/// </summary>
		public void Render()
		{
			BeginRender();
			if (RenderingHook != null)
				RenderingHook();
			EndRender();
		}

		/// <summary>
		/// Makes the render target (created first when needed) the target of all drawing and
		/// clears it.
		/// </summary>
		protected abstract void BeginRender();

		/// <summary>
		/// Makes the screen the target of all drawing again.
		/// </summary>
		protected abstract void EndRender();

		/// <summary>
		/// Forgets the native render target without releasing it (its device is gone); it is
		/// created again when used next.
		/// </summary>
		public abstract void Invalidate();

		/// <summary>
		/// Releases the native render target and its textures.
		/// </summary>
		public abstract void DisposeTexture();
		#endregion
	}
}
