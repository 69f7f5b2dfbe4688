using System;
using System.IO;
using System.Runtime.InteropServices;
using Delta.Utilities.Datatypes;
using Helpers = Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.Images
{
	public partial class DdsFile
	{

		#region Private properties

		// see http://msdn.microsoft.com/en-us/library/bb943992.aspx#Image_Format_dds
		// Encoding is 5 bits red, 6 bits green, 5 bits blue 
		// |BYTE03     |BYTE02     |BYTE01    |BYTE00    |			  # different byte I/O layout
		// |xxxx:xxxx  |xxxx:xxxx  |xxxx:xxxx |xxx|BBBBB  |         # alignment layout and bit count (starting at 0)
		// |xxxx:xxxx  |xxxx:xxxx  |BBBB|GGG |GGG|BBBBB  |         # byte alignment
		private const uint Bit0to4  = 0x1F;         // binary: 00011111
		private const uint Bit5to10 = 0x7E0;      // binary: 11111100000
		private const uint Bit11to15 = 0xF800;       // binary: 1111100000000000
		// this is the id that should be inside a dds header
		private const int MagicSize = 4;
		private const string DdsMagic = "DDS ";
		/// <summary>
		/// DXTn and ATC data is stored in 4x4 pixel blocks, so every block-count below divides
		/// width and height by this value.
		/// </summary>
		private const int DdsHeaderSize = 124,
		// this is the block size in pixel for DXTn, which is always 4x4
		// so all images must be a multiple of 4 (e.g. 256x512)
		DxtBlockSizeInPixel = 4;
		// constants for the compression type, these are short names
		// from the DirectX SDK, don't know what they really stand for
		// the ids are found inside the dds header, which is padded with convention spaces
		private const string Dxt1Magic = "DXT1";
		/// <summary>
		/// One 4x4 block of this format takes 8 bytes, i.e. half a byte per pixel.
		/// </summary>
		private const int Dxt1BlockSizeInByte = 8;
		private const string Dxt3Magic = "DXT3";
		/// <summary>
		/// Formats with an explicit alpha channel take 16 bytes per 4x4 block.
		/// </summary>
		private const int Dxt3BlockSizeInByte = 16;
		private const string Dxt5Magic = "DXT5";
		private const int Dxt5BlockSizeInByte = 16;
		private const string AtcMagic = "ATC ";
		private const int AtcBlockSizeInByte = 8;
		private const string AtcAMagic = "ATCA";
		private const int AtcABlockSizeInByte = 16;
		private const string AtcIMagic = "ATCI";
		private const int AtcIBlockSizeInByte = 16;

		#endregion

		/// <summary>
		/// Header values turned into plain numbers; DataLength and Stride describe the top level
		/// only, mipmapInfo the smaller levels.
		/// </summary>
		public struct DdsInfo
		{
			public int Width,
			Height;
			public DxtCompressionType CompressionType;
			public Boolean HasAlpha;
			public int DataLength;
			public int NumberOfMipmaps;
			public int MinimumMipmapByteSize;
			public Boolean UseCubeMap;
			public int BitCount,
			Stride;
			public MipInfo[] mipmapInfo;
		}
		/// <summary>
		/// Layout of one smaller mip level inside the data array; Offset counts from the start of
		/// that array.
		/// </summary>
		public struct MipInfo
		{
			public int Width,
			Height,
			Offset,
			Stride,
			DataLength;
		}
		/// <summary>
		/// Used to load the meta data from the dds header, information like the compression type and number of mipmaps
		/// it does know the hard-values in the dds file, and converts them into easy usable values
		/// </summary>
		/// <param name="filename">The file that should be opened</param>
		/// <returns>Returns the all of the relevant information of the header, but not the actual image inside the DDS</returns>
		public static DdsInfo GetImageInfo(string filename)
		{
			DdsInfo di;
			using (Stream fileStream = Helpers.FileHelper.OpenFileAsStream(filename, true))
			{
				di = ReadHeader(fileStream);
			}
			return di;
		}
		/// <summary>
		/// Opens a dds file and reads the compressed image bytes including all mipmaps
		/// </summary>
		/// <param name="relativeContentPath">The file that should be opened</param>
		/// <param name="imageInfo">The information of the dds file, e.g. width, height and the number of mipmaps</param>
		/// <param name="data">The image bytes, compressed or, for uncompressed dds files, raw with red and blue swapped to RGB order</param>
		/// <returns>Returns the DxtCompressionType of the image (see image info for more informations)</returns>
		public static DxtCompressionType GetCompressedData(String relativeContentPath, out DdsInfo imageInfo, ref byte[] data)
		{
			using (Stream fileStream = Helpers.FileHelper.OpenFileAsStream(relativeContentPath, true))
			{
				if (fileStream == null)
				{
					throw new FileNotFoundException("Couldn't find the dds file '" + relativeContentPath + "' for getting the compressed data.");
				}

				imageInfo = ReadHeader(fileStream);

				// find out the compression type of the dds
				int dxtBlockSizeInByte = 0,
				numDxtBlockPerRow,
				numDxtBlockPerColumn,
				numberOfBytes,
				numberOfMipmapBytes,
				numberOfPixels,
				width = imageInfo.Width,
				height = imageInfo.Height;
				// Default smallest level size is one 16 byte block; Dxt1 and Atc lower it to 8
				// below.
				imageInfo.MinimumMipmapByteSize = 16;

				switch (imageInfo.CompressionType)
				{
				case DxtCompressionType.Dxt1:
					imageInfo.MinimumMipmapByteSize = Dxt1BlockSizeInByte;
					dxtBlockSizeInByte = Dxt1BlockSizeInByte;
					break;
				case DxtCompressionType.Dxt3:
					dxtBlockSizeInByte = Dxt3BlockSizeInByte;
					imageInfo.HasAlpha = true;
					break;
				case DxtCompressionType.Dxt5:
					dxtBlockSizeInByte = Dxt5BlockSizeInByte;
					imageInfo.HasAlpha = true;
					break;
				case DxtCompressionType.Atc:
					imageInfo.MinimumMipmapByteSize = AtcBlockSizeInByte;
					dxtBlockSizeInByte = AtcBlockSizeInByte;
					break;
				case DxtCompressionType.AtcA:
					dxtBlockSizeInByte = AtcABlockSizeInByte;
					imageInfo.HasAlpha = true;
					break;
				case DxtCompressionType.AtcI:
					dxtBlockSizeInByte = AtcIBlockSizeInByte;
					imageInfo.HasAlpha = true;
					break;
				}

				// Integer division drops partial blocks, e.g. a 10x10 image gives 2x2 blocks, so
				// sizes not divisible by 4 lose their edge pixels.
				numDxtBlockPerRow = imageInfo.Width / DxtBlockSizeInPixel;
				numDxtBlockPerColumn = imageInfo.Height / DxtBlockSizeInPixel;

				imageInfo.Stride = numDxtBlockPerRow * dxtBlockSizeInByte;
				// Example: 256x512 Dxt1 gives 64*128 blocks * 8 bytes = 65536 bytes.
				numberOfBytes = numDxtBlockPerRow * numDxtBlockPerColumn * dxtBlockSizeInByte;
				if (imageInfo.CompressionType == DxtCompressionType.None)
				{
					// Uncompressed data is width * height * bytes per pixel, e.g. 64x64 RGBA is
					// 16384 bytes.
					numberOfBytes = imageInfo.Width * imageInfo.Height * (imageInfo.BitCount / 8);
					imageInfo.Stride = imageInfo.Width * (imageInfo.BitCount / 8);
					// Only 3 or 4 byte pixels are accepted, and the byte count must agree with the
					// alpha flag.
					if ((imageInfo.HasAlpha ? 4 : 3) != (imageInfo.BitCount / 8))
					{
						throw new Exception("Sorry, RGBX format is not supported yet, if a DDS is uncompressed, it has to be in the RGB 888 or RGBA 8888 format. " +
								"BitCount=" + imageInfo.BitCount + ", HasAlpha=" + imageInfo.HasAlpha);
					}
				}

				imageInfo.DataLength = numberOfBytes;

				numberOfMipmapBytes = 0;
				// Reused as a block count for each mip level inside the loop.
				numberOfPixels = numberOfBytes;
				width = imageInfo.Width;
				height = imageInfo.Height;
				// Index 0 of mipmapInfo holds level 1; the top level is described by DataLength
				// and Stride.
				if (imageInfo.NumberOfMipmaps > 0)
				{
					imageInfo.mipmapInfo = new MipInfo[imageInfo.NumberOfMipmaps];
				}
				// include the number of the expected mipmaps, rounded to the minimum size
				for (int i = 1; i < imageInfo.NumberOfMipmaps; i++)
				{
					// Halving stops at 1 so levels of non-square images keep a size, e.g. 8x2 goes
					// to 4x1, then 2x1.
					width = Helpers.MathHelper.Max(1, width / 2);
					height = Helpers.MathHelper.Max(1, height / 2);

					// rounding the dds image size down is incompatible to the original dds compressor, but more efficient for us
					numberOfPixels = (Helpers.MathHelper.Max(1, width / DxtBlockSizeInPixel)) *
					                 (Helpers.MathHelper.Max(1, height / DxtBlockSizeInPixel));
					// Multiplying by the smallest block size gives the block size for every
					// format, since it is set to 8 or 16 to match; uncompressed levels hold
					// width * height pixels.
					var mipmapByteSize = imageInfo.CompressionType == DxtCompressionType.None ?
						width * height * (imageInfo.BitCount / 8) : numberOfPixels * imageInfo.MinimumMipmapByteSize;
					// Every compressed level holds at least one full block, even 1x1 or 2x2
					// levels.
					if (imageInfo.CompressionType != DxtCompressionType.None && mipmapByteSize < imageInfo.MinimumMipmapByteSize)
					{
						mipmapByteSize = imageInfo.MinimumMipmapByteSize;
					}
					var mipInfo = new MipInfo();
					mipInfo.Width = width;
					mipInfo.Height = height;
					mipInfo.DataLength = mipmapByteSize;
					mipInfo.Stride = imageInfo.CompressionType == DxtCompressionType.None ? width * (imageInfo.BitCount / 8) :
						Helpers.MathHelper.Max(1, width / DxtBlockSizeInPixel) * dxtBlockSizeInByte;
					// Levels follow each other after the top level, so each offset is the top size
					// plus all smaller levels before it.
					mipInfo.Offset = numberOfBytes + numberOfMipmapBytes;
					imageInfo.mipmapInfo[i - 1] = mipInfo;
					numberOfMipmapBytes += mipmapByteSize;
				}

				if (imageInfo.NumberOfMipmaps != 0 && imageInfo.UseCubeMap)
				{
					throw new NotImplementedException("MipMap and CubeMaps are not supported together yet.");
				}

				if (imageInfo.UseCubeMap)
				{
					// Six faces of the same size follow each other in a cube map.
					numberOfBytes *= 6;
				}

				// pass in the dxt data
				data = new byte[numberOfBytes + numberOfMipmapBytes];
				// A single Read call may return fewer bytes than asked; the count is only checked
				// below.
				var readDataBytes = fileStream.Read(data, 0, data.Length);

				if (readDataBytes != (numberOfBytes + numberOfMipmapBytes))
				{
					Helpers.Log.Warning("There is something wrong with the calculated byte size for the dds image " + relativeContentPath + ", readBytes=" + readDataBytes + ", expected: " + data.Length);
				}

				// DDS stores uncompressed pixels as BGR(A); swapping bytes 0 and 2 of each pixel
				// gives RGB(A).
				if (imageInfo.CompressionType == DxtCompressionType.None)
				{
					// swap red and blue channels
					var bytesPerPixel = imageInfo.BitCount / 8;
					for (var index = 0; index < (data.Length / bytesPerPixel); index++)
					{
						var i = index * bytesPerPixel + 0;
						var j = index * bytesPerPixel + 2;
						var t = data[i];
						data[i] = data[j];
						data[j] = t;
					}
				}

				return imageInfo.CompressionType;
			}
		}

		#region Private methods

		/// <summary>
		/// Expands a 5-6-5 color to 8 bits per channel by shifting each field to the top of a byte;
		/// low bits stay zero, so full white becomes 248, 252, 248.
		/// </summary>
		private static PreciseColor UnpackBGR565(UInt16 color)
		{
			var val = new PreciseColor ();

			val.B = (int)(color & Bit0to4) << 3;
			val.G = (int)(color & Bit5to10) >> 3;
			val.R = (int)(color & Bit11to15) >> 8;
			return val;
		}

		#region Tests

		private class Tests
		{
			public static void LoadDdsFile()
			{
				var i = new DdsInfo();
				Byte[] d = null;
				GetCompressedData("\\\\fileserver.example\\DummyRawContent\\Engine\\Tests\\red_dxt1.dds", out i, ref d);

				Helpers.Log.Info("CompressionType=" + i.CompressionType);
				Helpers.Log.Info("DataLength=" + i.DataLength);
				Helpers.Log.Info("HasAlpha=" + i.HasAlpha);
				Helpers.Log.Info("Width=" + i.Width);
				Helpers.Log.Info("Height=" + i.Height);
				Helpers.Log.Info("NumberOfMipmaps=" + i.NumberOfMipmaps);
			}

			public static void GetUnCompressedData()
			{
				var i = new DdsInfo();
				Byte[] d = null;
				DdsFile.GetUnCompressedData("\\\\fileserver.example\\DummyRawContent\\Engine\\Tests\\red_dxt1.dds", out i, ref d, 0);

				Helpers.Log.Info("CompressionType=" + i.CompressionType);
				Helpers.Log.Info("DataLength=" + i.DataLength);
				Helpers.Log.Info("HasAlpha=" + i.HasAlpha);
				Helpers.Log.Info("Width=" + i.Width);
				Helpers.Log.Info("Height=" + i.Height);
				Helpers.Log.Info("NumberOfMipmaps=" + i.NumberOfMipmaps);
				Helpers.Log.Info("Pixel value at 0,0: RGBA(" + d[0] + ", " + d[1] + ", " + d[2] + ", " + d[3] + ")");
			}
		}

		#endregion

		#region Dds structs

		// see http://oss.sgi.com/projects/ogl-sample/registry/EXT/texture_compression_s3tc.txt
		[StructLayout(LayoutKind.Sequential)]
		internal unsafe struct DdsPixelFormat
		{
			public uint Size,
			Flags;

			public fixed byte FourCC[4];

			public uint RGBBitCount,
			RBitMask,
			GBitMask,
			BBitMask,
			ABitMask;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal unsafe struct DdsHeader
		{
			public uint Size,
			HeaderFlags,
			Height,
			Width,
			PitchOrLinearSize,
			Depth,
			MipMapCount;
			public fixed uint Reserved1[11];
			public DdsPixelFormat PixelFormat;
			public uint SurfaceFlags,
			CubemapFlags;
			public fixed uint Reserved2[3];
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct Dxt1Block
		{
			public ushort Color0;
			public ushort Color1;
			// bits: 0 = color 0; 1 = color 1; 2 = 2/3*color0+1/3color1; 3 = 1/3color0+2/3color1 
			public uint Bits;
		}
		#endregion
		#endregion
	}
}
