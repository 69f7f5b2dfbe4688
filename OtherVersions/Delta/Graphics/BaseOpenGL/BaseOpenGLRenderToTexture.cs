/*
 * Tracks the GL ids of a render target's framebuffer, color texture and depth texture, with -1
 * meaning not yet created.
 */
using System;
using Delta.Utilities.Datatypes;

namespace Delta.Graphics.BaseOpenGL
{
	internal abstract class BaseOpenGLRenderToTexture : RenderToTexture
	{
		protected Int32 textureId;
		protected Int32 depthTextureId;
		protected Int32 fboId;

		public Int32 ImageHandle { get { return textureId; } }
		public Int32 DepthHandle { get { return depthTextureId; } }

		public BaseOpenGLRenderToTexture(string setTextureName, Size setSize,
		                                        Boolean setIsDepthTexture, Boolean setIsShadowProjected, Boolean setIsDepthOnly) 
			: base(setTextureName, setSize, setIsDepthTexture, setIsShadowProjected, setIsDepthOnly)
		{
			Invalidate();
		}

      /// <summary>
      /// Only resets the three ids to -1; the constructor calls it so every new target starts
      /// unassigned.
      /// </summary>
      public override void Invalidate()
      {
         fboId = -1;
         textureId = -1;
         depthTextureId = -1;
      }
   }
}
