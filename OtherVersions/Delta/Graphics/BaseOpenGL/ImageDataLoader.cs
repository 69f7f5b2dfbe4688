using System;
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.BaseOpenGL
{
   public static partial class ImageDataLoader
   {
      #region PvrImage loading

      /// <summary>
      /// These fields mirror the 13 UInt32 header values in file order.
      /// </summary>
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

         internal PvrHeader(UInt32 setHeaderLength, UInt32 setHeight, UInt32 setWidth, UInt32 setNumMipmaps,
                            UInt32 setFlags, UInt32 setDataLength, UInt32 setBpp, UInt32 setBitmaskRed,
                            UInt32 setBitmaskGreen, UInt32 setBitmaskBlue, UInt32 setBitmaskAlpha, UInt32 setPvrTag,
                            UInt32 setNumSurfs)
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
      }

      /// <summary>
      /// This method loads a PVR uncompressed or compressed image:
      /// - RGBA4 Mode:
      ///   (Uncompressed) Reads the raw image data, mipmaps are ignored.
      /// - 2BPP / 4BPP Mode:
      ///   (Compressed) Reads all mipmap levels one after another.
      /// </summary>
      /// <param name="relativeContentPath">The (valid!) content path</param>
      /// <param name="loadRgba4">True if the uncompressed RGBA4 data should be loaded</param>
      /// <param name="loadPvr2Bpp">True if the minimized, mipmaped 2BPP file shuld be used</param>
      /// <param name="imageSize">The images' resolution</param>
      /// <param name="data">The actual byte array image data</param>
      /// <param name="numMipmaps">mipmap image count</param>
      /// <param name="firstMipmapByteLength">Byte length og the first mipmap</param>
      public static void LoadPvrImage(string relativeContentPath, Boolean loadRgba4, Boolean loadPvr2Bpp,
                                      out Size imageSize, out Byte[] data, out Int32 numMipmaps,
                                      out Int32 firstMipmapByteLength)
      {
         using (Stream infoStream = FileHelper.OpenFileAsStream(relativeContentPath, true))
         {
            PvrHeader header = LoadPvrHeader(infoStream);
            var width = (Int32)header.width;
            var height = (Int32)header.height;
            imageSize = new Size(width, height);

            if (loadRgba4)
            {
               // Ignores pvr mipmaps! - Manual Rgba4 loading
               numMipmaps = 0;
               // RGBA4 uses 2 bytes per pixel, so 256x256 needs 256*256*4/2 = 131072 bytes.
               data = new Byte[(width * height * 4) / 2];
               // Read may return fewer bytes than asked for; the count is not checked.
               infoStream.Read(data, 0, data.Length);
               firstMipmapByteLength = data.Length;
            }
            else
            {
               // The header does not count the base level, so one is added: 8 stored mipmaps give
               // 9 levels.
               numMipmaps = (Int32)header.numMipmaps + 1;
               Console.WriteLine(FileHelper.GetFilename(relativeContentPath) + ": numMipmaps=" + numMipmaps);
               List<Byte> mipmappedData = new List<Byte>();
               
               // Iphone: PVRTC4 compression - 4x4 smallest mipmap block (4x4 pixel => 16 Bits (1 bit is sufficient to represent a pixel)
               Int32 chunkSize = loadPvr2Bpp ? 2 : 4;
               Int32 smallestMipmapWidth = width / chunkSize;
               Int32 smallestMipmapHeight = height / chunkSize;
               // Size is (w/c)*(h/c)*c^3/8 bytes. A 4bpp 256x256 image gives 64*64*8 = 32768
               // bytes; a 2bpp one gives 128*128*1 = 16384.
               Int32 currentMipmapByteSize =
                  smallestMipmapWidth * smallestMipmapHeight * ((chunkSize * chunkSize * chunkSize) / 8);

               // First mipmap byte length
               firstMipmapByteLength =  currentMipmapByteSize;

               for (Int32 i = 0; i < numMipmaps; i++)
               {
                  Byte[] imageData = new Byte[currentMipmapByteSize];
                  infoStream.Read(imageData, 0, currentMipmapByteSize);
                  mipmappedData.AddRange(imageData);

                  // Each level is a quarter of the one before; integer division reaches 0 for very
                  // small levels, and those read nothing.
                  currentMipmapByteSize /= 4;
                  // Next mipmap is four times smaller in byte length! (1x128/1x32/1x8 Byte)
               }

               data = mipmappedData.ToArray();
            }
         }
      }
      #endregion
   }
}
