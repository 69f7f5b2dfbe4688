using System;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// A zip file on the device, opened to check that it is whole before the game reads from it,
	/// as the expansion (OBB) files the store downloads are. Only the 32 bit zip format is read,
	/// which holds files up to 4 GB (an expansion file has at most 2 GB).
	/// </summary>
	public class ZipFile
	{
		#region Constants
		private const uint LocalHeaderSignature = 0x04034b50;
		private const uint CentralHeaderSignature = 0x02014b50;
		private const uint EndRecordSignature = 0x06054b50;
		private const int LocalHeaderLength = 30;
		private const int CentralHeaderLength = 46;
		private const int EndRecordLength = 22;
		/// <summary>
		/// The end record may be followed by a comment of up to this many bytes.
		/// </summary>
		private const int MaxCommentLength = 0xFFFF;
		/// <summary>
		/// Stored data is read in parts of this many bytes to check its CRC-32.
		/// </summary>
		private const int ReadLength = 0x10000;
		/// <summary>
		/// The compression method of deflated entries; 0 is stored.
		/// </summary>
		private const int DeflateMethod = 8;
		#endregion

		#region Variables
		private readonly FileStream stream;
		private readonly BinaryReader reader;
		#endregion

		#region Constructor
		private ZipFile(FileStream setStream)
		{
			stream = setStream;
			reader = new BinaryReader(stream);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Opens the zip file at path for reading, null when there is no such file.
		/// </summary>
		public static ZipFile Open(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			return new ZipFile(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
		}

		/// <summary>
		/// True when the file has exactly expectedSize bytes and is whole: its end record is
		/// found, the central directory lies before it and is read to its end, and the local
		/// header and the data of every entry lie before the central directory, and each entry's
		/// data has the CRC-32 its header gives. A download cut short, one with bytes too many,
		/// one with a broken directory and one with damaged data all fail.
		/// </summary>
		public bool Validate(long expectedSize)
		{
			if (stream.Length != expectedSize)
			{
				return false;
			}
			try
			{
				long endRecord = FindEndRecord();
				if (endRecord < 0)
				{
					return false;
				}
				stream.Position = endRecord + 10;
				int entryCount = reader.ReadUInt16();
				long directorySize = reader.ReadUInt32();
				long directoryStart = reader.ReadUInt32();
				long directoryEnd = directoryStart + directorySize;
				if (directoryEnd > endRecord)
				{
					return false;
				}
				long entryStart = directoryStart;
				for (int num = 0; num < entryCount; num++)
				{
					stream.Position = entryStart;
					if (reader.ReadUInt32() != CentralHeaderSignature)
					{
						return false;
					}
					stream.Position = entryStart + 10;
					int method = reader.ReadUInt16();
					stream.Position = entryStart + 16;
					uint crc = reader.ReadUInt32();
					long compressedSize = reader.ReadUInt32();
					stream.Position = entryStart + 28;
					int nameLength = reader.ReadUInt16();
					int extraLength = reader.ReadUInt16();
					int commentLength = reader.ReadUInt16();
					stream.Position = entryStart + 42;
					long localHeader = reader.ReadUInt32();
					entryStart += CentralHeaderLength + nameLength + extraLength + commentLength;
					if (entryStart > directoryEnd ||
						!IsEntryWhole(localHeader, compressedSize, directoryStart, method, crc))
					{
						return false;
					}
				}
				return entryStart == directoryEnd;
			}
			catch (Exception ex) when (ex is EndOfStreamException || ex is InvalidDataException)
			{
				return false;
			}
		}

		/// <summary>
		/// Closes the file.
		/// </summary>
		public void Close()
		{
			reader.Dispose();
		}

		/// <summary>
		/// Position of the end record: the last signature whose comment ends exactly at the end
		/// of the file, -1 when there is none.
		/// </summary>
		private long FindEndRecord()
		{
			long searchStart = Math.Max(0, stream.Length - EndRecordLength - MaxCommentLength);
			stream.Position = searchStart;
			byte[] tail = reader.ReadBytes((int)(stream.Length - searchStart));
			for (int pos = tail.Length - EndRecordLength; pos >= 0; pos--)
			{
				if (BitConverter.ToUInt32(tail, pos) == EndRecordSignature &&
					pos + EndRecordLength + BitConverter.ToUInt16(tail, pos + 20) == tail.Length)
				{
					return searchStart + pos;
				}
			}
			return -1;
		}

		/// <summary>
		/// True when a local header starts at localHeader, it and the entry's data end before the
		/// central directory, and the data has the CRC-32 crc.
		/// </summary>
		private bool IsEntryWhole(long localHeader, long compressedSize, long directoryStart,
			int method, uint crc)
		{
			if (localHeader + LocalHeaderLength > directoryStart)
			{
				return false;
			}
			stream.Position = localHeader;
			if (reader.ReadUInt32() != LocalHeaderSignature)
			{
				return false;
			}
			stream.Position = localHeader + 26;
			int nameLength = reader.ReadUInt16();
			int extraLength = reader.ReadUInt16();
			long dataStart = localHeader + LocalHeaderLength + nameLength + extraLength;
			return dataStart + compressedSize <= directoryStart &&
				GetDataCrc(dataStart, compressedSize, method) == crc;
		}

		/// <summary>
		/// The CRC-32 of an entry's data as it was packed: deflated data is inflated, other data
		/// is taken as stored. Damaged deflated data throws InvalidDataException.
		/// </summary>
		private uint GetDataCrc(long dataStart, long compressedSize, int method)
		{
			var dataCrc = new Crc32();
			stream.Position = dataStart;
			if (method == DeflateMethod)
			{
				using (var inflated = new DeflateStream(stream, CompressionMode.Decompress, true))
				{
					dataCrc.Append(inflated);
				}
			}
			else
			{
				for (long left = compressedSize; left > 0; left -= ReadLength)
				{
					dataCrc.Append(reader.ReadBytes((int)Math.Min(left, ReadLength)));
				}
			}
			return dataCrc.GetCurrentHashAsUInt32();
		}
		#endregion
	}
}
