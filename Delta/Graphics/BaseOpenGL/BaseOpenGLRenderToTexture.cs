using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.BaseOpenGL
{
	/// <summary>
	/// Implements render to texture (RTT) for OpenGL
	/// </summary>
	internal abstract class BaseOpenGLRenderToTexture : RenderToTexture
	{
		public BaseOpenGLRenderToTexture(string setTextureName, Size setSize, bool setIsDepthTexture,
			bool setIsShadowProjected, bool setIsDepthOnly)
			: base(setTextureName, setSize, setIsDepthTexture, setIsShadowProjected, setIsDepthOnly)
		{
			// All ids start at -1, meaning the framebuffer and its textures have not been created
			// yet.
			Invalidate();
		}

		/// <summary>
		/// How to use for OpenGL:
		/// GL.BindTexture(All.Texture2D, ImageHandle)
		/// </summary>
		public int ImageHandle
		{
			get { return textureId; }
		}

		/// <summary>
		/// How to use for OpenGL:
		/// GL.BindTexture(All.Texture2D, DepthHandle)
		/// </summary>
		public int DepthHandle
		{
			get { return depthTextureId; }
		}

		protected int textureId;
		protected int depthTextureId;
		protected int fboId;

		/// <summary>
		/// Marks the framebuffer, the color texture and the depth texture as not created, using -1.
		/// </summary>
		public override void Invalidate()
		{
			fboId = -1;
			textureId = -1;
			depthTextureId = -1;
		}
	}
}
