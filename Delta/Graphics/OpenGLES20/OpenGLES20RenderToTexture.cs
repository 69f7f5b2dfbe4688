using System;
using BralaVan;
using Delta.Graphics.BaseOpenGL;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;
using Delta.Utilities.Helpers;
using OpenTK.Graphics.ES20;

namespace Delta.Graphics.OpenGLES20
{
	/// <summary>
	/// A render target in an OpenGL ES 2.0 framebuffer: an RGBA colour texture (unless it is
	/// depth only) and a 16 bit depth texture (when it has depth), created when it is first
	/// used.
	/// </summary>
	internal class OpenGLES20RenderToTexture : BaseOpenGLRenderToTexture
	{
		#region Constructor
		public OpenGLES20RenderToTexture(string setTextureName, Size setSize, bool setIsDepthTexture,
			bool setIsShadowProjected, bool setIsDepthOnly)
			: base(setTextureName, setSize, setIsDepthTexture, setIsShadowProjected, setIsDepthOnly)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Creates the framebuffer and its textures unless they exist.
		/// </summary>
		public override void MakeSureIsLoaded()
		{
			if (fboId != -1)
				return;

			GL.GenFramebuffers(1, ref fboId);
			GL.BindFramebuffer(All.Framebuffer, fboId);
			if (isDepthOnly == false)
			{
				textureId = CreateTexture(All.Rgba, All.UnsignedByte);
				GL.FramebufferTexture2D(All.Framebuffer, All.ColorAttachment0, All.Texture2D, textureId, 0);
			}
			if (isDepthTexture || isDepthOnly)
			{
				depthTextureId = CreateTexture(All.DepthComponent, All.UnsignedShort);
				GL.FramebufferTexture2D(All.Framebuffer, All.DepthAttachment, All.Texture2D, depthTextureId, 0);
			}
			All status = GL.CheckFramebufferStatus(All.Framebuffer);
			if (status != All.FramebufferComplete)
				Log.Warning("The render target " + Name + " cannot be drawn into: " + status);
			GL.BindFramebuffer(All.Framebuffer, 0);
		}

		/// <summary>
		/// An empty texture of the render target's size, filtered as the graphic says.
		/// </summary>
		private int CreateTexture(All format, All type)
		{
			int texture = 0;
			GL.GenTextures(1, ref texture);
			GL.BindTexture(All.Texture2D, texture);
			GL.TexImage2D(All.Texture2D, 0, (int)format, (int)PixelSize.Width, (int)PixelSize.Height, 0, format, type,
				IntPtr.Zero);
			GL.TexParameter(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
			GL.TexParameter(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);
			BaseGL.Binding.TextureFilteringMode(Graphic.TextureFiltering ? TextureFilterMode.Linear :
				TextureFilterMode.Nearest);
			return texture;
		}

		protected override void BeginRender()
		{
			MakeSureIsLoaded();
			GL.BindFramebuffer(All.Framebuffer, fboId);
			BaseGL.Binding.Viewport(0, 0, (int)PixelSize.Width, (int)PixelSize.Height);
			bool hasDepth = isDepthTexture || isDepthOnly;
			if (hasDepth)
				Graphic.DepthWrite = true;
			BaseGL.Binding.SetClearColor(0, 0, 0, 0);
			BaseGL.Binding.Clear(isDepthOnly == false, hasDepth);
		}

		protected override void EndRender()
		{
			GL.BindFramebuffer(All.Framebuffer, 0);
			BaseGL.Binding.Viewport(0, 0, (int)Settings.Resolution.Width, (int)Settings.Resolution.Height);
		}

		/// <summary>
		/// A render target is drawn, not loaded from a file: loading creates it.
		/// </summary>
		protected override object LoadData(string filename)
		{
			MakeSureIsLoaded();
			return textureId;
		}

		protected override object LoadFallbackData()
		{
			return LoadData(Name);
		}

		public override bool HasSameAtlasImage(Image other)
		{
			return other == this;
		}

		/// <summary>
		/// Deletes the framebuffer and its textures; they are created again when used next.
		/// </summary>
		public override void DisposeTexture()
		{
			if (fboId == -1)
				return;
			GL.DeleteFramebuffers(1, ref fboId);
			if (textureId != -1)
				GL.DeleteTextures(1, ref textureId);
			if (depthTextureId != -1)
				GL.DeleteTextures(1, ref depthTextureId);
			Invalidate();
		}
		#endregion
	}
}
