/*
 * Holds one colored triangle that can be written to and read from a binary stream. Its static
 * helpers pass single triangles, cached meshes and interpolation straight to the DrawManager
 * singleton.
 */
using System.IO;
using System.Collections.Generic;
using Delta.Utilities.Datatypes;
using Delta.Graphics;
using Delta.Utilities.Helpers;

namespace Delta.Rendering.Basics.Drawing
{
	public class Polygon : ISaveBinary
	{
		public Vector position1;
		public Vector position2;
		public Vector position3;
		public Color color;
		public Polygon()
		{
		}

		public static void DrawPolygon(Vector v1, Vector v2, Vector v3, Color polyColor)
		{
			DrawManager dm = DrawManager.Instance;
			dm.DrawPolygon(v1, v2, v3, polyColor);
		}

		public static Geometry CreateCachedPolygonMesh(List<Polygon> polygons)
		{
			DrawManager dm = DrawManager.Instance;
			return dm.CreatePolygonGeometry(polygons);
		}

		public static void Lerp(ref Geometry data, ref List<Polygon> polygonSrc, ref List<Polygon> polygonDest, float factor)
		{
			DrawManager dm = DrawManager.Instance;
			dm.InterpolatePolygon(ref data, ref polygonSrc, ref polygonDest, factor);
		}

		/// <summary>
		/// Load reads the fields in the same order that Save writes them. Changing one order
		/// without the other misreads stored data.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			position1.Save(writer);
			position2.Save(writer);
			position3.Save(writer);
			color.Save(writer);
		}
		public void Load(BinaryReader reader)
		{
			position1.Load(reader);
			position2.Load(reader);
			position3.Load(reader);
			color.Load(reader);
		}
	}
}
