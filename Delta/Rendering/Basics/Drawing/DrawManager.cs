using System.Collections.Generic;
using BralaVan.Dynamic;
using Delta.ContentSystem.Graphics;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.Graphics;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Rendering.Basics.Drawing
{
	/// <summary>
	/// Draws colored lines and triangles (debug drawing, shapes) without materials: what is
	/// added during a frame is collected in four batches (2D and 3D lines and triangles) and drawn
	/// after the materials, on top of them. 2D positions are in quadratic screen space, 3D ones in
	/// the world the current camera shows.
	/// </summary>
	public class DrawManager : DynamicModule
	{
		#region Constants
		private const int InitialNumberOfVertices = 64;
		#endregion

		#region Variables
		private static DrawManager instance;
		private Batch lines2D, lines3D, polygons2D, polygons3D;
		#endregion

		#region Properties
		/// <summary>
		/// The draw manager the engine creates at start (and runs each frame).
		/// </summary>
		public static DrawManager Instance
		{
			get
			{
				if (instance == null)
					instance = Factory.Create<DrawManager>();
				return instance;
			}
		}

		public override ModuleRunType ModuleRunType
		{
			get { return ModuleRunType.Render; }
		}
		#endregion

		#region Constructor
		public DrawManager()
			: base("DrawManager", typeof(MaterialManager))
		{
		}
		#endregion

		#region Methods
		public void Draw2DLine(Point start, Point end, Color color)
		{
			Batch lines = GetBatch(ref lines2D, true, true);
			lines.Add(new Vector(start.X, start.Y, 0), color);
			lines.Add(new Vector(end.X, end.Y, 0), color);
		}

		public void Draw3DLine(Vector start, Vector end, Color color)
		{
			Batch lines = GetBatch(ref lines3D, false, true);
			lines.Add(start, color);
			lines.Add(end, color);
		}

		public void DrawPolygon(Point point1, Point point2, Point point3, Color color)
		{
			Batch polygons = GetBatch(ref polygons2D, true, false);
			polygons.Add(new Vector(point1.X, point1.Y, 0), color);
			polygons.Add(new Vector(point2.X, point2.Y, 0), color);
			polygons.Add(new Vector(point3.X, point3.Y, 0), color);
		}

		public void DrawPolygon(Vector point1, Vector point2, Vector point3, Color color)
		{
			Batch polygons = GetBatch(ref polygons3D, false, false);
			polygons.Add(point1, color);
			polygons.Add(point2, color);
			polygons.Add(point3, color);
		}

		/// <summary>
		/// A static geometry of the triangles for the 3D triangle shader, to be drawn (or
		/// interpolated) again and again.
		/// </summary>
		public Geometry CreatePolygonGeometry(List<Polygon> polygons)
		{
			Batch polygonBatch = GetBatch(ref polygons3D, false, false);
			var data = new GeometryData("<DrawManagerPolygons" + polygons.Count + ">", polygons.Count * 3,
				polygonBatch.Format, polygons.Count * 3, true, false);
			for (int index = 0; index < data.Indices.Length; index++)
				data.Indices[index] = (ushort)index;
			Geometry geometry = Geometry.Create(data);
			InterpolatePolygon(ref geometry, ref polygons, ref polygons, 0);
			return geometry;
		}

		/// <summary>
		/// Fills the geometry (made from polygonSrc when null) with the triangles between the two
		/// lists: factor 0 gives polygonSrc, 1 polygonDest; both lists match in length and order.
		/// </summary>
		public void InterpolatePolygon(ref Geometry data, ref List<Polygon> polygonSrc, ref List<Polygon> polygonDest,
			float factor)
		{
			if (data == null)
			{
				data = CreatePolygonGeometry(polygonSrc);
				if (factor == 0)
					return;
			}
			GeometryData geometryData = data.Data;
			for (int index = 0; index < polygonSrc.Count; index++)
			{
				Polygon from = polygonSrc[index];
				Polygon to = polygonDest[index];
				var color = new Color(Lerp(from.color.R, to.color.R, factor), Lerp(from.color.G, to.color.G, factor),
					Lerp(from.color.B, to.color.B, factor), Lerp(from.color.A, to.color.A, factor));
				geometryData.SetVertexData(index * 3, from.position1 + (to.position1 - from.position1) * factor,
					Point.Zero, color, Vector.Zero, Vector.Zero);
				geometryData.SetVertexData(index * 3 + 1, from.position2 + (to.position2 - from.position2) * factor,
					Point.Zero, color, Vector.Zero, Vector.Zero);
				geometryData.SetVertexData(index * 3 + 2, from.position3 + (to.position3 - from.position3) * factor,
					Point.Zero, color, Vector.Zero, Vector.Zero);
			}
			geometryData.HasDataChanged = true;
		}

		private static float Lerp(float from, float to, float factor)
		{
			return from + (to - from) * factor;
		}

		/// <summary>
		/// Draws what was added this frame (alpha blended) and empties the batches.
		/// </summary>
		public override void Run()
		{
			Graphic.ActiveBlendMode = BlendMode.Mix;
			foreach (Batch batch in new[] { polygons3D, lines3D, polygons2D, lines2D })
				if (batch != null)
					batch.Render();
		}

		/// <summary>
		/// The batch, made at its first use: its shader takes colored vertices without a texture
		/// (in 2D for the user interface).
		/// </summary>
		private static Batch GetBatch(ref Batch batch, bool is2D, bool isLineData)
		{
			if (batch == null)
				batch = new Batch((is2D ? "2D" : "3D") + (isLineData ? "Lines" : "Polygons"), is2D, isLineData);
			return batch;
		}
		#endregion

		/// <summary>
		/// Lines or triangles of one kind collected for one frame, one vertex for each point.
		/// </summary>
		private class Batch
		{
			#region Variables
			private readonly bool is2D;
			private readonly Shader shader;
			private readonly Geometry geometry;
			#endregion

			#region Properties
			public VertexFormat Format
			{
				get { return geometry.Data.Format; }
			}
			#endregion

			#region Constructor
			public Batch(string name, bool setIs2D, bool isLineData)
			{
				is2D = setIs2D;
				ShaderFeatureFlags flags = ShaderFeatureFlags.NoTexturing | ShaderFeatureFlags.ColoredVertices;
				shader = Shader.Create(is2D ? flags | ShaderFeatureFlags.UI2D : flags);
				geometry = Geometry.Create(new GeometryData("<DrawManager" + name + ">", InitialNumberOfVertices,
					shader.VertexFormat, InitialNumberOfVertices, false, isLineData));
			}
			#endregion

			#region Methods
			public void Add(Vector position, Color color)
			{
				GeometryData data = geometry.Data;
				int index = data.NumberOfUsedVertices;
				data.AddNumberOfUsedVertices(1);
				data.AddNumberOfUsedIndices(1);
				data.SetVertexData(index, position, Point.Zero, color, Vector.Zero, Vector.Zero);
				data.Indices[index] = (ushort)index;
				data.HasDataChanged = true;
			}

			public void Render()
			{
				if (geometry.Data.NumberOfUsedIndices == 0)
					return;
				shader.Render(delegate
				{
					if (is2D)
						shader.Set2DRenderMatrix();
					else
						shader.Set3DRenderMatrix(ref Matrix.Identity, null, PreciseColor.Unused, PreciseColor.Unused);
					shader.ApplyUniforms();
					geometry.Render(shader);
				});
				geometry.Data.ResetUsedVerticesAndIndices();
			}
			#endregion
		}
	}
}
