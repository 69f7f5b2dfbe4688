using System.Collections.Generic;
using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Rendering.Dynamic
{
	/// <summary>
	/// Draws what the layer table cannot: the clipped user interface (RenderLayer.
	/// GUIRoundedDynamic). Each quad is cut to its clip area, its UVs with it, and queued in the
	/// order of the draws; MaterialManager runs them after all layers, so they show on top, and
	/// they are drawn in that order through lists of their own, one for each blend mode.
	/// </summary>
	public class DynamicMaterialManager
	{
		#region Variables
		private readonly MaterialManager.MaterialLayer[] layers = new MaterialManager.MaterialLayer[6];
		private readonly List<Quad> quads = new List<Quad>();

		/// <summary>
		/// One queued quad; the quads of a Material2D have no color.
		/// </summary>
		private struct Quad
		{
			public BaseMaterial Material;
			public Rectangle Area;
			public float Rotation;
			public Color? Color;
			public Rectangle Uv;
		}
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
				quads.Add(new Quad { Material = material, Area = area, Rotation = rotation, Color = color,
					Uv = uv });
		}

		public void Add(Material2D material, Rectangle area, Rectangle clipArea)
		{
			Rectangle uv = material.diffuseMap.uv;
			if (Clip(ref area, clipArea, ref uv))
				quads.Add(new Quad { Material = material, Area = area, Uv = uv });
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
		/// Draws everything queued this frame in the order of the draws: quads in a row with one
		/// material go into its blend mode's list together, which is drawn before the next row.
		/// </summary>
		public void Run()
		{
			for (int index = 0; index < quads.Count; index++)
			{
				Quad quad = quads[index];
				MaterialManager.MaterialLayer layer = layers[(int)quad.Material.blendMode];
				if (quad.Color.HasValue)
					layer.Add(quad.Material, quad.Area, quad.Rotation, quad.Color.Value, quad.Uv);
				else
					layer.Add(quad.Material, quad.Area, quad.Uv);
				if (index + 1 == quads.Count || quads[index + 1].Material != quad.Material)
					layer.Render();
			}
			quads.Clear();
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
