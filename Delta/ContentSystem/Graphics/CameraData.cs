/*
 * Holds a camera's name, field of view, clip planes and a path of matrices, and reads or writes
 * them in a versioned binary layout. The internal constructors use a fixed placeholder name, while
 * the public one takes the camera name. The Stream overload of Load rewinds the stream and passes
 * it to the BinaryReader overload.
 */
using System;
using System.IO;
using Delta.Utilities.Datatypes;

namespace Delta.ContentSystem.Graphics {
	public class CameraData : BinaryContent {
		private const int VersionNumber = 1;

		public string Name;
		public float FieldOfView;
		public float NearPlane;
		public float FarPlane;
		public Matrix[] Path;

		internal CameraData() : base("<DynamicCameraData>", ContentType.Other, false) {
			Path = new Matrix[0];
		}
		internal CameraData(BinaryReader reader) : base("<DynamicCameraData>", ContentType.Other, false) {
			Load(reader);
		}
		public CameraData(string cameraName) : base(cameraName, ContentType.Other, true) {
		}

		public override void Load(Stream stream) {
			// Rewinding makes reading start at the version number. This needs a seekable stream
			// whenever the position is past zero.
			if (stream.Position > 0) {
				stream.Position = 0;
			}

			var reader = new BinaryReader(stream);
			Load(reader);
		}

		public void Save(BinaryWriter writer) {
			writer.Write(VersionNumber);

			writer.Write(Name);
			writer.Write(FieldOfView);
			writer.Write(NearPlane);
			writer.Write(FarPlane);
			// The path is stored as a count followed by each matrix, the order in which Load reads
			// it back.
			writer.Write(Path.Length);
			for (Int32 i = 0; i < Path.Length; i++) {
				Path[i].Save(writer);
			}
		}

		public void Load(BinaryReader reader) {
			Int32 version = reader.ReadInt32();
			if (version != VersionNumber) {
				Content.WarnInvalidVersion(GetType().Name + ": " + Name, VersionNumber, version);
				return;
			}

			Name = reader.ReadString();
			FieldOfView = reader.ReadSingle();
			NearPlane = reader.ReadSingle();
			FarPlane = reader.ReadSingle();
			int pathLength = reader.ReadInt32();
			Path = new Matrix[pathLength];
			for (Int32 i = 0; i < pathLength; i++) {
				Path[i].Load(reader);
			}
		}
	}
}
