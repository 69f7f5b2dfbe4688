/*
 * Describes one skeleton bone (its id, name, inverse transform, parent id and child ids) and saves
 * or loads it in a versioned binary layout. Save and Load must keep the same field order.
 */
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics {
	public class BoneData : ISaveBinary {
		private const int CurrentVersion = 1;

		public int Id;
		public string Name;
		public Matrix InverseTransformMatrix;
		public int ParentId;
		/// <summary>
		/// Starts as an empty array so that Save can write a child count of zero for a bone that
		/// never had children assigned.
		/// </summary>
		public int[] ChildrenIds = new int[0];

		public BoneData() { }
		public BoneData(BinaryReader dataReader) {
			Load(dataReader);
		}

		public override string ToString() {
			return GetType().Name + ": " + "Name='" + Name + "'";
		}

		public void Save(BinaryWriter dataWriter) {
			dataWriter.Write(CurrentVersion);

			dataWriter.Write(Id);
			// BinaryWriter.Write(string) rejects null, so Name must be set before saving.
			dataWriter.Write(Name);
			InverseTransformMatrix.Save(dataWriter);
			dataWriter.Write(ParentId);
			dataWriter.Write(ChildrenIds.Length);
			for (var i = 0; i < ChildrenIds.Length; i++) {
				dataWriter.Write(ChildrenIds[i]);
			}
		}

		public void Load(BinaryReader reader) {
			var version = reader.ReadInt32();
			if (version != CurrentVersion) {
				Content.WarnInvalidVersion(GetType().Name + ": " + Name, CurrentVersion, version);
				// On a mismatch the remaining fields are not read and keep their current values.
				return;
			}

			Id = reader.ReadInt32();
			Name = reader.ReadString();
			InverseTransformMatrix.Load(reader);
			ParentId = reader.ReadInt32();
			ChildrenIds = new int[reader.ReadInt32()];
			for (var i = 0; i < ChildrenIds.Length; i++) {
				ChildrenIds[i] = reader.ReadInt32();
			}
		}
	}
}
