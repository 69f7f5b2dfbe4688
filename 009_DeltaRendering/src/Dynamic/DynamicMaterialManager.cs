using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Rendering.Dynamic
{
	/// <summary>
	/// Draws what the layer table cannot: the clipped user interface (RenderLayer.
	/// GUIRoundedDynamic). Each quad is cut to its clip area, its UVs with it, and queued in lists
	/// of its own, one for each blend mode; MaterialManager runs them after all layers, so they
	/// show on top.
	/// </summary>
	public class DynamicMaterialManager
	{
		#region Variables
		private readonly MaterialManager.MaterialLayer[] layers = new MaterialManager.MaterialLayer[6];
		#endregion

		#region Constructor
		public DynamicMaterialManager()
		{
			for (int blendMode = 0; blendMode < layers.Length; blendMode++)
				layers[blendMode] = new MaterialManager.MaterialLayer(RenderLayer.GUIRoundedDynamic, (BlendMode)blendMode);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Queues the part of area inside clipArea with the part of uv that shows there, in color
		/// (for example one glyph of a font).
		/// </summary>
		public void Add(BaseMaterial material, Rectangle area, Rectangle clipArea, float rotation, Color color,
			Rectangle uv)
		{
			if (Clip(ref area, clipArea, ref uv))
				layers[(int)material.blendMode].Add(material, area, rotation, color, uv);
		}

		public void Add(Material2D material, Rectangle area, Rectangle clipArea)
		{
			Rectangle uv = material.diffuseMap.uv;
			if (Clip(ref area, clipArea, ref uv))
				layers[(int)material.blendMode].Add(material, area, uv);
		}

		public void Add(Material2DColored material, Rectangle area, Rectangle clipArea, float rotation)
		{
			Add(material, area, clipArea, rotation, material.BlendColor, material.diffuseMap.uv);
		}

		/// <summary>
		/// Cuts area to clipArea and uv by the same parts; false when nothing is left.
		/// </summary>
		private static bool Clip(ref Rectangle area, Rectangle clipArea, ref Rectangle uv)
		{
			float left = area.Left > clipArea.Left ? area.Left : clipArea.Left;
			float top = area.Top > clipArea.Top ? area.Top : clipArea.Top;
			float right = area.Right < clipArea.Right ? area.Right : clipArea.Right;
			float bottom = area.Bottom < clipArea.Bottom ? area.Bottom : clipArea.Bottom;
			if (right <= left || bottom <= top)
				return false;

			float uvPerWidth = uv.Width / area.Width;
			float uvPerHeight = uv.Height / area.Height;
			uv = new Rectangle(uv.Left + (left - area.Left) * uvPerWidth, uv.Top + (top - area.Top) * uvPerHeight,
				(right - left) * uvPerWidth, (bottom - top) * uvPerHeight);
			area = new Rectangle(left, top, right - left, bottom - top);
			return true;
		}

		/// <summary>
		/// Draws everything queued this frame.
		/// </summary>
		public void Run()
		{
			foreach (MaterialManager.MaterialLayer layer in layers)
				if (layer.renderListByShaderUsed > 0)
					layer.Render();
		}

		/// <summary>
		/// Releases the batches and images of the lists (when the device is reset).
		/// </summary>
		public void FreeResources()
		{
			foreach (MaterialManager.MaterialLayer layer in layers)
				layer.FreeResources();
		}
		#endregion
	}
}
