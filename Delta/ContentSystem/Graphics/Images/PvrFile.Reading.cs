using System.IO;
using System.Text;

namespace Delta.ContentSystem.Graphics.Images
{
	public partial class PvrFile
	{
		/// <summary>
		/// Reads the 52 byte header (13 little endian UInt32 values in PvrHeader's order) and
		/// leaves the stream at the image data that follows it.
		/// </summary>
		internal static PvrHeader LoadPvrHeader(Stream stream)
		{
			using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				var values = new uint[13];
				for (int index = 0; index < values.Length; index++)
					values[index] = reader.ReadUInt32();
				return new PvrHeader(values[0], values[1], values[2], values[3], values[4], values[5], values[6],
					values[7], values[8], values[9], values[10], values[11], values[12]);
			}
		}
	}
}
