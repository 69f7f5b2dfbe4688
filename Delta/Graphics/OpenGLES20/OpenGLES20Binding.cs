using Delta.Graphics.BaseOpenGL;
using Delta.Utilities.Datatypes.Graphics;
using OpenTK.Graphics.ES20;

namespace Delta.Graphics.OpenGLES20
{
	/// <summary>
	/// The OpenGL ES 2.0 calls behind BaseGL.Binding, on the context current on the calling
	/// thread.
	/// </summary>
	internal class OpenGLES20Binding : BaseOpenGLBinding
	{
		#region Constructor
		public OpenGLES20Binding()
			: base("OpenGLES20")
		{
		}
		#endregion

		#region Methods
		public override void SetDepthTest(bool enable)
		{
			if (enable)
				GL.Enable(All.DepthTest);
			else
				GL.Disable(All.DepthTest);
		}

		/// <summary>
		/// Solid draws without blending; the others blend the source by its alpha into the
		/// screen (Mix), onto it (Add), off it (Subtract), take the larger of both (Max) or
		/// multiply both (Multiply).
		/// </summary>
		public override void SetBlendMode(BlendMode blendMode)
		{
			if (blendMode == BlendMode.Solid)
			{
				GL.Disable(All.Blend);
				return;
			}
			GL.Enable(All.Blend);
			GL.BlendEquation(blendMode == BlendMode.Subtract ? All.FuncReverseSubtract :
				blendMode == BlendMode.Max ? All.MaxExt : All.FuncAdd);
			if (blendMode == BlendMode.Multiply)
				GL.BlendFunc(All.DstColor, All.Zero);
			else if (blendMode == BlendMode.Max)
				GL.BlendFunc(All.One, All.One);
			else
				GL.BlendFunc(All.SrcAlpha, blendMode == BlendMode.Mix ? All.OneMinusSrcAlpha : All.One);
		}

		public override void Viewport(int x, int y, int width, int height)
		{
			GL.Viewport(x, y, width, height);
		}

		public override void SetClearColor(float r, float g, float b, float a)
		{
			GL.ClearColor(r, g, b, a);
		}

		/// <summary>
		/// Clears nothing when neither buffer is asked for.
		/// </summary>
		public override void Clear(bool clearColorBuffer, bool clearDepthBuffer)
		{
			ClearBufferMask mask = 0;
			if (clearColorBuffer)
				mask |= ClearBufferMask.ColorBufferBit;
			if (clearDepthBuffer)
				mask |= ClearBufferMask.DepthBufferBit;
			if (mask != 0)
				GL.Clear(mask);
		}

		/// <summary>
		/// Sets how the texture bound to the active unit is magnified and minified.
		/// </summary>
		public override void TextureFilteringMode(TextureFilterMode mode)
		{
			int filter = (int)(mode == TextureFilterMode.Linear ? All.Linear : All.Nearest);
			GL.TexParameter(All.Texture2D, All.TextureMagFilter, filter);
			GL.TexParameter(All.Texture2D, All.TextureMinFilter, filter);
		}

		/// <summary>
		/// The name of the oldest GL error since the last call, "NoError" when there is none.
		/// </summary>
		public override string GetErrorString()
		{
			return GL.GetError().ToString();
		}
		#endregion
	}
}
