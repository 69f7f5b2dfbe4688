using Delta.Graphics;
using Delta.Utilities.Datatypes;

namespace Delta.Rendering
{
	/// <summary>
	/// Holds the shadow map the level's meshes receive their shadows from: a depth texture seen
	/// from the light, which the shadow pass (MaterialManager.RenderPass = ShadowPass) draws into.
	/// </summary>
	public static class ShadowManager
	{
		#region Constants
		/// <summary>
		/// Width and height of the shadow map in pixels.
		/// </summary>
		public const int ShadowMapSize = 1024;
		#endregion

		#region Variables
		private static RenderToTexture shadowRenderTarget;
		#endregion

		#region Properties
		/// <summary>
		/// The shadow map, made when first asked for.
		/// </summary>
		public static RenderToTexture ShadowRenderTarget
		{
			get
			{
				if (shadowRenderTarget == null)
					shadowRenderTarget = RenderToTexture.Create("<ShadowMap>", new Size(ShadowMapSize), true, true, true);
				return shadowRenderTarget;
			}
		}
		#endregion
	}
}
