using System;
using System.IO;
using System.Text;
using Helpers = Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.Images
{
	public partial class DdsFile
	{
		#region Header flags
		// Pixel format flags: the FourCC names the compression; uncompressed pixels have alpha.
		private const uint FourCCFlag = 0x4;
		private const uint AlphaPixelsFlag = 0x1;
		// Caps2 flag of a cube map.
		private const uint CubemapFlag = 0x200;
		#endregion

		#region Reading
		/// <summary>
		/// Reads the magic and the 124 byte header, leaving the stream at the image data. A
		/// single level (MipMapCount 0 or 1) counts as no mipmaps.
		/// </summary>
		private static unsafe DdsInfo ReadHeader(Stream stream)
		{
			var bytes = new byte[MagicSize + DdsHeaderSize];
			int read = 0;
			for (int count = 1; read < bytes.Length && count > 0; read += count)
				count = stream.Read(bytes, read, bytes.Length - read);
			if (read < bytes.Length || Encoding.ASCII.GetString(bytes, 0, MagicSize) != DdsMagic)
				throw new InvalidDataException("This is no dds file, the header is missing");

			DdsHeader header;
			fixed (byte* headerBytes = &bytes[MagicSize])
				header = *(DdsHeader*)headerBytes;
			var info = new DdsInfo();
			info.Width = (int)header.Width;
			info.Height = (int)header.Height;
			info.BitCount = (int)header.PixelFormat.RGBBitCount;
			info.HasAlpha = (header.PixelFormat.Flags & AlphaPixelsFlag) != 0;
			info.NumberOfMipmaps = header.MipMapCount > 1 ? (int)header.MipMapCount : 0;
			info.UseCubeMap = (header.CubemapFlags & CubemapFlag) != 0;
			info.CompressionType = DxtCompressionType.None;
			if ((header.PixelFormat.Flags & FourCCFlag) != 0)
			{
				string fourCC = new string((sbyte*)header.PixelFormat.FourCC, 0, 4);
				switch (fourCC)
				{
				case Dxt1Magic:
					info.CompressionType = DxtCompressionType.Dxt1;
					break;
				case Dxt3Magic:
					info.CompressionType = DxtCompressionType.Dxt3;
					break;
				case Dxt5Magic:
					info.CompressionType = DxtCompressionType.Dxt5;
					break;
				case AtcMagic:
					info.CompressionType = DxtCompressionType.Atc;
					break;
				case AtcAMagic:
					info.CompressionType = DxtCompressionType.AtcA;
					break;
				case AtcIMagic:
					info.CompressionType = DxtCompressionType.AtcI;
					break;
				default:
					throw new NotSupportedException("The dds compression '" + fourCC + "' is not supported");
				}
			}
			return info;
		}

		/// <summary>
		/// Loads a DXT1 or uncompressed dds image and decodes the mip level skipMipLevels (0 is
		/// the full image, too big a number gives the smallest level) to RGBA, 4 bytes a pixel.
		/// imageInfo then describes that level only.
		/// </summary>
		public static void GetUnCompressedData(string relativeContentPath, out DdsInfo imageInfo, ref byte[] data,
			int skipMipLevels)
		{
			GetCompressedData(relativeContentPath, out imageInfo, ref data);
			int level = Math.Min(skipMipLevels, Math.Max(0, imageInfo.NumberOfMipmaps - 1));
			int width = imageInfo.Width, height = imageInfo.Height, offset = 0;
			if (level > 0)
			{
				MipInfo mip = imageInfo.mipmapInfo[level - 1];
				width = mip.Width;
				height = mip.Height;
				offset = mip.Offset;
			}

			var rgba = new byte[width * height * 4];
			if (imageInfo.CompressionType == DxtCompressionType.Dxt1)
				DecodeDxt1(data, offset, width, height, rgba);
			else if (imageInfo.CompressionType == DxtCompressionType.None)
			{
				// The pixels are RGB(A) already; RGB gets an opaque alpha.
				int bytesPerPixel = imageInfo.BitCount / 8;
				for (int pixel = 0; pixel < width * height; pixel++)
				{
					int source = offset + pixel * bytesPerPixel;
					rgba[pixel * 4] = data[source];
					rgba[pixel * 4 + 1] = data[source + 1];
					rgba[pixel * 4 + 2] = data[source + 2];
					rgba[pixel * 4 + 3] = bytesPerPixel == 4 ? data[source + 3] : (byte)255;
				}
			}
			else
				throw new NotSupportedException("Only DXT1 and uncompressed dds images can be decoded, not " +
					imageInfo.CompressionType + ": " + relativeContentPath);

			imageInfo.Width = width;
			imageInfo.Height = height;
			imageInfo.DataLength = rgba.Length;
			imageInfo.Stride = width * 4;
			imageInfo.NumberOfMipmaps = 0;
			imageInfo.mipmapInfo = null;
			data = rgba;
		}

		/// <summary>
		/// Decodes the DXT1 blocks at offset: each 4x4 block has two 5-6-5 colours and 2 bits a
		/// pixel choosing one of them or a mix; if the first colour is not the bigger number, the
		/// mix is half way and index 3 is transparent black.
		/// </summary>
		private static void DecodeDxt1(byte[] data, int offset, int width, int height, byte[] rgba)
		{
			int blocksPerRow = Helpers.MathHelper.Max(1, width / DxtBlockSizeInPixel);
			int blocksPerColumn = Helpers.MathHelper.Max(1, height / DxtBlockSizeInPixel);
			var palette = new byte[4, 4];
			for (int blockY = 0; blockY < blocksPerColumn; blockY++)
				for (int blockX = 0; blockX < blocksPerRow; blockX++)
				{
					int at = offset + (blockY * blocksPerRow + blockX) * Dxt1BlockSizeInByte;
					var block = new Dxt1Block();
					block.Color0 = BitConverter.ToUInt16(data, at);
					block.Color1 = BitConverter.ToUInt16(data, at + 2);
					block.Bits = BitConverter.ToUInt32(data, at + 4);
					FillDxt1Palette(block, palette);
					for (int y = 0; y < DxtBlockSizeInPixel && blockY * DxtBlockSizeInPixel + y < height; y++)
						for (int x = 0; x < DxtBlockSizeInPixel && blockX * DxtBlockSizeInPixel + x < width; x++)
						{
							int index = (int)(block.Bits >> (2 * (y * DxtBlockSizeInPixel + x))) & 3;
							int pixel = ((blockY * DxtBlockSizeInPixel + y) * width + blockX * DxtBlockSizeInPixel + x) * 4;
							for (int channel = 0; channel < 4; channel++)
								rgba[pixel + channel] = palette[index, channel];
						}
				}
		}

		private static void FillDxt1Palette(Dxt1Block block, byte[,] palette)
		{
			var color0 = UnpackBGR565(block.Color0);
			var color1 = UnpackBGR565(block.Color1);
			int[] first = { color0.R, color0.G, color0.B }, second = { color1.R, color1.G, color1.B };
			bool fourColors = block.Color0 > block.Color1;
			for (int channel = 0; channel < 3; channel++)
			{
				palette[0, channel] = (byte)first[channel];
				palette[1, channel] = (byte)second[channel];
				palette[2, channel] = (byte)(fourColors ? (2 * first[channel] + second[channel]) / 3 :
					(first[channel] + second[channel]) / 2);
				palette[3, channel] = (byte)(fourColors ? (first[channel] + 2 * second[channel]) / 3 : 0);
			}
			palette[0, 3] = palette[1, 3] = palette[2, 3] = 255;
			palette[3, 3] = (byte)(fourColors ? 255 : 0);
		}
		#endregion
	}
}
