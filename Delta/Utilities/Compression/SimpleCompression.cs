using System;
using System.IO;
using System.IO.Compression;

namespace Delta.Utilities.Compression
{
    /// <summary>
    /// Simple GZip Compression and Decompression.
    /// </summary>
    public class SimpleCompression
    {
        /// <summary>
        /// Records the magic bytes ZIPD in the first four bytes.
        /// Appends a signed 32-bit int after that of the uncompressed size.
        /// Finally, appends the complete GZip compressed bytes.
        /// </summary>
        /// <param name="uncompressedBytes">Uncompressed bytes.</param>
        public static byte[] Compress(byte[] uncompressedBytes)
        {
            int uncompressedSize = uncompressedBytes.Length;
            byte[] compressedBytes = null;

            MemoryStream outStream = new MemoryStream();
            using (GZipStream compressionStream = new
                   GZipStream(outStream,
                              CompressionMode.Compress, false))
            {
                compressionStream.Write(uncompressedBytes,
                                        0, uncompressedBytes.Length);
                // Closing the GZip stream flushes the final block and footer before
                // outStream.ToArray reads it; leaveOpen is false, but MemoryStream.ToArray still
                // works after the stream is closed.
                compressionStream.Close();
            }

            byte[] zip = outStream.ToArray();
            int zipSize = zip.Length;
            compressedBytes = new byte[zipSize + 8];

            compressedBytes[0] = 90; // 'Z'
            compressedBytes[1] = 73; // 'I'
            compressedBytes[2] = 80; // 'P'
            compressedBytes[3] = 68; // 'D'
        
            // Length is stored least significant byte first, e.g. 300 (0x12C) becomes 2C 01 00 00.
            compressedBytes[4] = (byte)(uncompressedSize & 0xff);
            compressedBytes[5] = (byte)((uncompressedSize >> 8) & 0xff);
            compressedBytes[6] = (byte)((uncompressedSize >> 16) & 0xff);
            compressedBytes[7] = (byte)((uncompressedSize >> 24) & 0xff);
        
            System.Buffer.BlockCopy(zip, 0, compressedBytes, 8, zipSize);

            return compressedBytes;
        }

        /// <summary>
        /// This methods checks for the presence of the magic bytes ZIPD
        /// appears, then decompresses the remainder, using the length set in the
        /// low-endian 32 bit int that follows the magic bytes as its target.
        /// When decompressing, it reads the GZip bytes until the target length
        /// is reached or the compressed data ends.
        /// </summary>
        /// <param name="compressedBytes">Compressed data.</param>
        /// <exception cref="Exception"> Thrown if the compressed bytes header is missing, too short or holds an invalid size.</exception>
        public static byte[] DeCompress(byte[] compressedBytes)
        {
            byte[] uncompressedBytes = null;
            int maxLength = compressedBytes.Length;
        
            // Input shorter than 8 bytes or without the marker throws, so an empty array is
            // rejected rather than returned empty.
            if (maxLength >= 8 &&
                compressedBytes[0] == 90 && // 'Z'
                compressedBytes[1] == 73 && // 'I'
                compressedBytes[2] == 80 && // 'P'
                compressedBytes[3] == 68) // 'D'
            {
                // Byte 7 shifted by 24 fills the sign bit, so a header value of 0x80 or more there
                // yields a negative size.
                int uncompressedSize =
                    (compressedBytes[4]) |
                    (compressedBytes[5] << 8) |
                    (compressedBytes[6] << 16) |
                    (compressedBytes[7] << 24);

                if (uncompressedSize < 0)
                {
                    throw new Exception(
                        "Compressed bytes header has an invalid size: " +
                        uncompressedSize);
                }
            
                using(MemoryStream inStream =
                      new MemoryStream(compressedBytes))
                {
                    // Skips the 8-byte header so GZip decoding starts at the compressed data.
                    inStream.Seek(8, SeekOrigin.Begin);
                    using(GZipStream decompressionStream =
                          new GZipStream(inStream,
                                         CompressionMode.Decompress, false))
                    {
                        using(MemoryStream outStream = new MemoryStream())
                        {
                            // Buffer is capped at 4096 bytes; a stored size of 0 gives an empty
                            // buffer and the loop never runs, returning an empty array.
                            byte[] buffer =
                                new byte[Math.Min(uncompressedSize, 4096)];
                            int total = 0;
                            // The stored size is only an upper bound: reading stops at that count,
                            // so extra decompressed data is dropped.
                            while(total < uncompressedSize)
                            {
                                int read =
                                    decompressionStream.Read(
                                        buffer, 0,
                                        Math.Min(buffer.Length,
                                                 uncompressedSize-total));
                                // When the GZip data ends early, the result is shorter than the
                                // stored size and no error is raised.
                                if (read <= 0)
                                {
                                    break;
                                }
                                outStream.Write(buffer, 0, read);
                                total += read;
                            }
                            uncompressedBytes = outStream.ToArray();
                        }
                    }
                }
            }
            else
            {
                throw new Exception(
                    "Compressed bytes header missing, or too short: " +
                    maxLength);
            }
            return uncompressedBytes;
        }
    }
}
