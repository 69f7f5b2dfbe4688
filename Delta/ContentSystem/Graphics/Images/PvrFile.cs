/*
 * Reads PowerVR-style texture files and returns the bytes of one mip level or a run of mip levels,
 * starting at a requested level. GetCompressedData reads the header, picks a format from the file
 * extension or the bits per pixel, sizes each level, skips the bytes of the unwanted levels with a
 * seek and reads the rest. Uncompressed RGBA4444 data is sized through GetMipmapOffset;
 * block-compressed data is sized inside GetCompressedData from per-format block dimensions.
 */
using System;
using System.Linq;
using System.IO;
using Delta.Utilities.Helpers;
using Helpers = Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.Images
{
	public partial class PvrFile
	{
		/// <summary>
		/// Raw header fields as read by LoadPvrHeader; only bpp, width, height, flags and
		/// numMipmaps are used here.
		/// </summary>
		internal struct PvrHeader
		{
			internal PvrHeader(UInt32 setHeaderLength, UInt32 setHeight, UInt32 setWidth, UInt32 setNumMipmaps, UInt32 setFlags,
			                  UInt32 setDataLength, UInt32 setBpp, UInt32 setBitmaskRed, UInt32 setBitmaskGreen, UInt32 setBitmaskBlue,
			                  UInt32 setBitmaskAlpha, UInt32 setPvrTag, UInt32 setNumSurfs)
			{
				headerLength = setHeaderLength;
				height = setHeight;
				width = setWidth;
				numMipmaps = setNumMipmaps;
				flags = setFlags;
				dataLength = setDataLength;
				bpp = setBpp;
				bitmaskRed = setBitmaskRed;
				bitmaskGreen = setBitmaskGreen;
				bitmaskBlue = setBitmaskBlue;
				bitmaskAlpha = setBitmaskAlpha;
				pvrTag = setPvrTag;
				numSurfs = setNumSurfs;
			}

			public UInt32 headerLength,
			height,
			width,
			numMipmaps,
			flags,
			dataLength,
			bpp,
			bitmaskRed,
			bitmaskGreen,
			bitmaskBlue,
			bitmaskAlpha,
			pvrTag,
			numSurfs;
		}

		/// <summary>
		/// Describes the loaded data: after GetCompressedData, Width, Height and DataLength refer
		/// to the first loaded level, not to the full-size image.
		/// </summary>
		public struct PvrInfo
		{
			public int Width, Height;
			public PvrCompressionType CompressionType;
			public int DataLength, NumberOfMipmaps,
			BlockWidthInPixel, BlockHeightInPixel,
			MinBlockWidth, MinBlockHeight;
			public Boolean HasAlpha;

			public int BlockSizeInByte;
			public int Bpp;
		}

		//skips over mipLevels smaller than the given level
		//returns the byte offset of the requested level, totalSize holds the size of the loaded levels
		//returns mip_width and mip_height for requested Mip level
		public static int GetMipmapOffset(int w, int h, int bytesPerPixel, int wantedLevel, bool withLowerMipmaps, out int totalSize, out int mipWidth,
			out int mipHeight, out int loadedMipLevels)
		{
			int offset = 0;
			int width = w;
			int height = h;
			int curMipLevel = 0;
			totalSize = 0;
			loadedMipLevels = 0;
			mipWidth = 0;
			mipHeight = 0;

			// For an uncompressed image, each level is width * height * bytesPerPixel bytes and
			// levels are stored largest first, halving each time.
			int size = width*height*bytesPerPixel;

			// Levels smaller than 2 pixels on a side are never visited; for example, with w = h =
			// 8, bytesPerPixel = 2 and wantedLevel 1, level 0 adds 128 to the offset, then 4x4
			// gives totalSize 32 and the method returns 128.
			while (width >= 2 && height >= 2)
			{
				size = width*height*bytesPerPixel;

				if(curMipLevel < wantedLevel) {
					offset += size;
				} else {
					if(loadedMipLevels == 0) {
						mipWidth = width;
						mipHeight = height;
					}

					totalSize += size;
					loadedMipLevels++;

					if(!withLowerMipmaps)
						return offset;
				}

				width >>= 1; height >>= 1; curMipLevel++;
			}

			// If wantedLevel lies beyond the visited levels, one level is reported using the size
			// computed last and the dimensions left after the final halving, e.g. 4x4 at 2 bytes
			// with wantedLevel 5 gives offset 40, totalSize 8 and 1x1.
			if(loadedMipLevels == 0) {
				totalSize = size;
				mipWidth = width;
				mipHeight = height;
				loadedMipLevels = 1;
			}

			return offset;
		}

		// reads the image data from a PowerVR (VR) file, starting at the requested mip level
		// see http://www.imgtec.com/PowerVR/insider/powervr-pvrtc-extensions/ for some info about the format of version3
		public static void GetCompressedData(String relativeContentPath, out PvrInfo imageInfo, out Byte[] data, int skipMipLevels, bool loadMipmaps)
		{
			imageInfo = new PvrInfo();
			using (Stream fileStream = Helpers.FileHelper.OpenFileAsStream(relativeContentPath, true)) {
				PvrHeader psi = LoadPvrHeader(fileStream);
				imageInfo.Bpp = (int)psi.bpp;
				imageInfo.Width = (int)psi.width;
				imageInfo.Height = (int)psi.height;
				// Bit 0x8000 of the header flags marks alpha; RGBA4444 later forces it to true.
				imageInfo.HasAlpha = (psi.flags & 0x8000) == 0x8000;

				// The extension decides first, so a ".etc" file is ETC1 whatever its bpp;
				// otherwise 4 bpp means PVRTC4 and any other value PVRTC2.
				imageInfo.CompressionType = relativeContentPath.EndsWith (".etc") ? PvrCompressionType.ETC1 :
					relativeContentPath.EndsWith (".rgba4") ? PvrCompressionType.RGBA4444 :
					imageInfo.Bpp == 4 ? PvrCompressionType.PVRTC4 : PvrCompressionType.PVRTC2;
				// Block sizes drive the level sizes below: PVRTC4 64x64 is 16 * 16 * 8 = 2048
				// bytes, PVRTC2 64x64 is 8 * 16 * 8 = 1024, and the minimum block counts keep
				// PVRTC levels at least 2x2 blocks (32 bytes) and ETC1 levels at least one block.
				switch (imageInfo.CompressionType)
				{
				case PvrCompressionType.PVRTC4:
					imageInfo.BlockSizeInByte = 8;
					imageInfo.BlockWidthInPixel = 4;
					imageInfo.BlockHeightInPixel = 4;
					imageInfo.MinBlockWidth = 2;
					imageInfo.MinBlockHeight = 2;
					break;
				case PvrCompressionType.PVRTC2:
					imageInfo.BlockSizeInByte = 8;
					imageInfo.BlockWidthInPixel = 8;
					imageInfo.BlockHeightInPixel = 4;
					imageInfo.MinBlockWidth = 2;
					imageInfo.MinBlockHeight = 2;
					break;
				case PvrCompressionType.RGBA4444:
					imageInfo.Bpp = 16;
					imageInfo.NumberOfMipmaps = 1;
					imageInfo.HasAlpha = true;
					break;
				case PvrCompressionType.ETC1:
					imageInfo.BlockSizeInByte = 8;
					imageInfo.BlockWidthInPixel = 4;
					imageInfo.BlockHeightInPixel = 4;
					imageInfo.MinBlockWidth = 1;
					imageInfo.MinBlockHeight = 1;
					break;
				case PvrCompressionType.ETC2:
					Console.WriteLine ("ETC2 not supported");
					break;
				}

				if (imageInfo.CompressionType == PvrCompressionType.RGBA4444) {
					int mipSize;
					int mw, mh, mipLevels;

					// RGBA4444 uses 2 bytes per pixel; mipSize covers every level read, while
					// DataLength below covers only the first.
					int offset = GetMipmapOffset(imageInfo.Width, imageInfo.Height, 2, skipMipLevels, loadMipmaps, out mipSize, out mw, out mh, out mipLevels);

					if (mipLevels > 1)
						Console.WriteLine ("Warning: Mipmaps currently not supported for RGBA4: " + relativeContentPath);

					imageInfo.DataLength = mw * mh * 2;
					imageInfo.Width = mw;
					imageInfo.Height = mh;
					imageInfo.NumberOfMipmaps = mipLevels;
					data = new Byte[mipSize];

					// Seeks relative to where header reading left the stream, so it relies on
					// LoadPvrHeader stopping at the start of the image data.
					fileStream.Seek(offset, SeekOrigin.Current);
					fileStream.Read(data, 0, mipSize);
				} else {
					imageInfo.NumberOfMipmaps = (int)(psi.numMipmaps + 1);
					int width = imageInfo.Width, 
					height = imageInfo.Height,
					mipLevelWidth = width, mipLevelHeight = height,
					mipLevelBlocksInWitdh = Helpers.MathHelper.Max (imageInfo.MinBlockWidth, width / imageInfo.BlockWidthInPixel),
					mipLevelBlocksInHeight = Helpers.MathHelper.Max (imageInfo.MinBlockHeight, height / imageInfo.BlockHeightInPixel),
					firstMipLevelSize = 0,
					totalMipLevelSize = 0,
					mipLevelSize = 0,
					loadedMipLevels = 0,
					mipMapOffset = 0;

					// Asked to skip every level, the smallest level is loaded instead, with its own
					// size.
					skipMipLevels = Math.Min (skipMipLevels, (int)psi.numMipmaps);
					// skipMipLevels was clamped to numMipmaps just above, so at least the smallest
					// level is always loaded; with 3 levels and skipMipLevels 5, levels 0 and 1
					// only add to mipMapOffset and level 2 is read.
					for (int i = 0; i < (psi.numMipmaps + 1); i++) {
						mipLevelSize = mipLevelBlocksInWitdh * mipLevelBlocksInHeight * imageInfo.BlockSizeInByte;

						if(i < skipMipLevels) {
							mipMapOffset += mipLevelSize;
						} else {
							if(loadedMipLevels == 0) {
								mipLevelWidth = width;
								mipLevelHeight = height;
								firstMipLevelSize = mipLevelSize;
							}

							totalMipLevelSize = totalMipLevelSize + mipLevelSize;
							loadedMipLevels++;

							// Without loadMipmaps only the first wanted level is read; with it,
							// every following level is added on and read in one block.
							if(!loadMipmaps) {
								break;
							}
						}

						width = Helpers.MathHelper.Max (1, width / 2);
						height = Helpers.MathHelper.Max (1, height / 2);

						mipLevelBlocksInWitdh = Helpers.MathHelper.Max (imageInfo.MinBlockWidth, width / imageInfo.BlockWidthInPixel);
						mipLevelBlocksInHeight = Helpers.MathHelper.Max (imageInfo.MinBlockHeight, height / imageInfo.BlockHeightInPixel);
					}

					imageInfo.DataLength = firstMipLevelSize;
					imageInfo.NumberOfMipmaps = loadedMipLevels;
					imageInfo.Width = mipLevelWidth;
					imageInfo.Height = mipLevelHeight;
					data = new Byte[totalMipLevelSize];

					fileStream.Seek(mipMapOffset, SeekOrigin.Current);
					var r = fileStream.Read(data, 0, totalMipLevelSize);
					// A short read is only logged, and the end of data stays zero-filled.
					if(r < totalMipLevelSize) {
						Console.WriteLine(FileHelper.GetFilename(relativeContentPath) + ": insufficient data in image/mipmap");
					}
				}
			}
		}

		#region Life Time

		public PvrFile ()
		{

		}

		#endregion
	}
}
