using System.IO;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// A type that writes itself to and reads itself from a binary stream. Load must read exactly
	/// what Save wrote, in the same order, so saved content can be read back field by field.
	/// </summary>
	public interface ISaveBinary
	{
		/// <summary>
		/// Writes this object's data to the writer.
		/// </summary>
		void Save(BinaryWriter writer);

		/// <summary>
		/// Reads this object's data from the reader, in the order Save wrote it.
		/// </summary>
		void Load(BinaryReader reader);
	}
}
