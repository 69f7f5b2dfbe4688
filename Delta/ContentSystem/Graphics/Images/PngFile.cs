/*
 * Decodes an image file through Android's BitmapFactory and repacks its pixels into a byte array
 * with no row padding: 3 bytes per pixel (RGB) or 4 (RGBA) when the bitmap reports alpha. The size
 * and alpha flag go back through out parameters, and the bytes replace data only on success.
 */
using System;
using Android.Graphics;
using System.IO;
using Delta;
using Helpers = Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.Images
{
	public class PngFile
	{
		public static void GetUnCompressedData(String relativeContentPath, out Delta.Utilities.Datatypes.Size size, out Boolean hasAlpha, ref Byte[] data, int skipMipLevels, bool absolutePath, Boolean resize)
		{
			// Relative paths are turned into an SD card path before the existence check, while the
			// error message shows the path as the caller gave it.
			var fullPath = absolutePath ? relativeContentPath : Helpers.FileHelper.GetSdCardPath(relativeContentPath);
			if (!Helpers.FileHelper.Exists(fullPath, !absolutePath))
            {
                throw new FileNotFoundException("Unable to get RGBA image data because image " + relativeContentPath + " does not exist!");
			}
			Bitmap btm;
			using (Stream stream = Helpers.FileHelper.Open(fullPath, FileMode.Open, !absolutePath))
				btm = BitmapFactory.DecodeStream(stream);
			// Scaling ignores the aspect ratio, so a 300x150 image becomes 128x128.
			if(resize) {
				btm = Bitmap.CreateScaledBitmap (btm, 128, 128, true);
			}
			hasAlpha = btm.HasAlpha;
			var width = btm.Width;
			var height = btm.Height;
			size = new Delta.Utilities.Datatypes.Size (width, height);
			// For example, a 10x10 bitmap needs 400 bytes with alpha and 300 without.
			var bytesPerPixel = hasAlpha ? 4 : 3;
            var uncompressedData = new Byte[width * height * bytesPerPixel];
            var pixels = new int[width * height];

			// If GetPixels throws, only a warning is logged and data keeps whatever the caller
			// passed in.
			try
			{
            	btm.GetPixels(pixels, 0, width, 0, 0, width, height);
			}
			catch(Java.Lang.Exception exc)
			{
				Helpers.Log.Warning(exc.Message);
				return;
			}

			// Each pixel is a packed ARGB int and is written out in R, G, B (then A) order, so
			// pixel (x, y) starts at byte (y * width + x) * bytesPerPixel.
			for (int y = 0; y < height; y++)
			{
				if (bytesPerPixel == 3)
				{
					for (int x = 0; x < width; x++)
					{
						int index = (y * width + x) * 3;
						int color = pixels[y * width + x];
						uncompressedData[index] = (byte)Color.GetRedComponent(color);
						uncompressedData[index + 1] = (byte)Color.GetGreenComponent(color);
						uncompressedData[index + 2] = (byte)Color.GetBlueComponent(color);
					}
				}
				else
				{
					for (int x = 0; x < width; x++)
					{
						int index = (y * width + x) * 4;
						int color = pixels[y * width + x];
						uncompressedData[index] = (byte)Color.GetRedComponent(color);
						uncompressedData[index + 1] = (byte)Color.GetGreenComponent(color);
						uncompressedData[index + 2] = (byte)Color.GetBlueComponent(color);
						uncompressedData[index + 3] = (byte)Color.GetAlphaComponent(color);
					}
				}
			}

			btm.Dispose ();
			data = uncompressedData;
		}
	}
}
