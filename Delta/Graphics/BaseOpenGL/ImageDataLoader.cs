using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.BaseOpenGL
{
	public static class ImageDataLoader
	{
		/// <summary>
		/// The sequential layout matches 13 consecutive 32-bit fields, which is 52 bytes, so the
		/// header can be read with a single pointer cast.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct PvrHeader
		{
			public UInt32 headerLength;
			public UInt32 height;
			public UInt32 width;
			public UInt32 numMipmaps;
			public UInt32 flags;
			public UInt32 dataLength;
			public UInt32 bpp;
			public UInt32 bitmaskRed;
			public UInt32 bitmaskGreen;
			public UInt32 bitmaskBlue;
			public UInt32 bitmaskAlpha;
			public UInt32 pvrTag;
			public UInt32 numSurfs;
		} //ncrunch: no coverage

		internal static unsafe PvrHeader LoadPvrHeader(Stream stream)
		{
			var buffer = new byte[52];
			// The 52 bytes are reinterpreted in the machine's byte order.
			stream.Read(buffer, 0, 52);
			fixed (byte* ptr = &buffer[0])
				return *(PvrHeader*)ptr;
		}

		public static void LoadPvrImage(string relativeContentPath, bool loadRgba4, bool loadPvr2Bpp, out Size imageSize,
			out byte[] data, out int numMipmaps, out int firstMipmapByteLength)
		{
			using (var stream = FileHelper.OpenFileAsStream(relativeContentPath, true)) //ncrunch: no coverage
			{ 
				var pvrHeader = LoadPvrHeader(stream);
				var width = (int)pvrHeader.width;
				var height = (int)pvrHeader.height;
				imageSize = new Size(width, height);

				if (loadRgba4) //ncrunch: no coverage start
				{ //ncrunch: no coverage end
					numMipmaps = 0;

					//This will only work if all images are POW2, squares and not compressed!
					data = new byte[width * height * 4 / 2];
					stream.Read(data, 0, data.Length); //ncrunch: no coverage
					firstMipmapByteLength = data.Length;
					return;
				}

				// The header counts only the levels below the full-size image, so 1 is added to
				// include it.
				numMipmaps = (int)pvrHeader.numMipmaps + 1;
				Console.WriteLine(FileHelper.GetFilename(relativeContentPath) + ": numMipmaps=" + numMipmaps);

				//This will work for mipmaps but not if image is not POW2, not all POW squares and is compressed!
				var dataList = new List<byte>();
				var bitsPerPixel = loadPvr2Bpp ? 2 : 4;
				var mipmapWidth = width / bitsPerPixel;
				var mipmapHeight = height / bitsPerPixel;
				// Example: a 512x512 image at 4bpp gives 128*128*8 = 131072 bytes. At 2bpp it
				// gives 256*256*1 = 65536 bytes. Both equal width*height*bpp/8.
				var mipmapByteLength = mipmapWidth * mipmapHeight * (bitsPerPixel * bitsPerPixel * bitsPerPixel / 8);
				firstMipmapByteLength = mipmapByteLength;
				for (int i = 0; i < numMipmaps; i++)
				{
					var moreData = new byte[mipmapByteLength];
					stream.Read(moreData, 0, mipmapByteLength);
					dataList.AddRange(moreData);
					// Each level halves width and height, so each level holds a quarter of the
					// previous one's bytes.
					mipmapByteLength /= 4;
				}

				data = dataList.ToArray();
			}
		}
	}
}
