using System.IO;
using Delta;

namespace Delta.ContentSystem.Graphics.Animation

{
	// Animation data of a mesh, loaded from binary content
	public class MeshAnimationData : BinaryContent
	{
		/// <summary>
		/// Version 1 files are still read; any other number is rejected by Load.
		/// </summary>
		const int VersionNumber = 2;

		// The actual animations that will be transfered with the renderer. 
		public AnimationData Animation;

		#region Life Time

		public MeshAnimationData(string meshContentName) : base(meshContentName, ContentType.MeshAnimation, true) { }

		public MeshAnimationData(string setMeshAnimationName, AnimationData setAnimationData) : base(setMeshAnimationName, ContentType.MeshAnimation, true)
		{
			this.Animation = setAnimationData;
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(VersionNumber);
			this.Animation.Save(writer);
		}

		public override void Load(Stream stream)
		{
			if(stream.Position > 0L)
				stream.Position = 0L;

			BinaryReader reader = new BinaryReader(stream);
			int version = reader.ReadInt32();

			switch (version)
			{
			case 1:
				// IGNORE (was used in earlier levels)
				// Load geometry data
				GeometryData geometryData = new GeometryData(reader);

				bool flipTextureCoordinates = reader.ReadBoolean();

				this.Animation = new AnimationData(reader);
				break;

			case 2:
				this.Animation = new AnimationData(reader);
				break;

			default:

				// An unknown version leaves Animation as it was.
				Content.WarnInvalidVersion(this.GetType().Name + ": " + this.Name, VersionNumber, version);
				return;
				
			}
		}

		#endregion
	}
}
