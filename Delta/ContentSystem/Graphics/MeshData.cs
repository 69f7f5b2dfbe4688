using System.IO;
using Delta.Utilities.Datatypes;

namespace Delta.ContentSystem.Graphics
{
	/// <summary>
	/// A mesh loaded from its content file: the geometry, the material and where it is placed.
	/// The file holds the version (1), the GeometryData, the material's shader, diffuse map and
	/// light map names, and the position offset.
	/// </summary>
	public class MeshData : BinaryContent
	{
		#region Constants
		private const int VersionNumber = 1;
		#endregion

		#region Variables
		public GeometryData Geometry;
		public MaterialData Material;
		public Vector PositionOffset;
		#endregion

		#region Constructor
		public MeshData(string contentName)
			: base(contentName, ContentType.Mesh, true)
		{
		}
		#endregion

		#region Load
		public override void Load(Stream stream)
		{
			// Content is always read from the start of the stream.
			if (stream.Position > 0)
				stream.Position = 0;
			var reader = new BinaryReader(stream);
			int version = reader.ReadInt32();
			if (version != VersionNumber)
			{
				WarnInvalidVersion(GetType().Name + ": " + Name, VersionNumber, version);
				return;
			}

			Geometry = new GeometryData(reader);
			Material = new MaterialData();
			Material.ShaderName = reader.ReadString();
			Material.DiffuseMapName = reader.ReadString();
			Material.LightMapName = reader.ReadString();
			PositionOffset = new Vector(reader);
		}
		#endregion
	}
}
