// Stand-in for Android.Graphics of Mono.Android: Color, Point, Rect, Format, and Bitmap with a
// BitmapFactory that decodes PNG/JPEG through the NuGet package StbImageSharp.
using System;
using System.IO;
using StbImageSharp;

namespace Android.Graphics
{
	/// <summary>
	/// An ARGB colour of 8 bits per channel; as an int it is 0xAARRGGBB.
	/// </summary>
	public struct Color : IEquatable<Color>
	{
		public byte A;
		public byte R;
		public byte G;
		public byte B;

		public Color(int argb)
		{
			A = (byte)((argb >> 24) & 0xff);
			R = (byte)((argb >> 16) & 0xff);
			G = (byte)((argb >> 8) & 0xff);
			B = (byte)(argb & 0xff);
		}

		public Color(int r, int g, int b) : this(r, g, b, 255) { }

		public Color(int r, int g, int b, int a)
		{
			A = (byte)a;
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
		}

		public static Color Argb(int alpha, int red, int green, int blue)
		{
			return new Color(red, green, blue, alpha);
		}

		public static Color Rgb(int red, int green, int blue)
		{
			return new Color(red, green, blue, 255);
		}

		public static int GetAlphaComponent(int color) { return (color >> 24) & 0xff; }
		public static int GetRedComponent(int color) { return (color >> 16) & 0xff; }
		public static int GetGreenComponent(int color) { return (color >> 8) & 0xff; }
		public static int GetBlueComponent(int color) { return color & 0xff; }

		public int ToArgb()
		{
			return (A << 24) | (R << 16) | (G << 8) | B;
		}

		public static Color Transparent { get { return new Color(0); } }
		public static Color Black { get { return new Color(0, 0, 0); } }
		public static Color White { get { return new Color(255, 255, 255); } }

		public bool Equals(Color other) { return ToArgb() == other.ToArgb(); }
		public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
		public override int GetHashCode() { return ToArgb(); }
		public static bool operator ==(Color a, Color b) { return a.Equals(b); }
		public static bool operator !=(Color a, Color b) { return !a.Equals(b); }

		public override string ToString()
		{
			return "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]";
		}
	}

	public class Point : Java.Lang.Object
	{
		public int X;
		public int Y;

		public Point() { }

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		public void Set(int x, int y)
		{
			X = x;
			Y = y;
		}

		public override string ToString()
		{
			return "Point(" + X + ", " + Y + ")";
		}
	}

	public class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Rect() { }

		public Rect(int left, int top, int right, int bottom)
		{
			Set(left, top, right, bottom);
		}

		public void Set(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width() { return Right - Left; }
		public int Height() { return Bottom - Top; }
		public bool IsEmpty { get { return Left >= Right || Top >= Bottom; } }

		public override string ToString()
		{
			return "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
		}
	}

	/// <summary>
	/// Pixel formats of surfaces (android.graphics.PixelFormat).
	/// </summary>
	public enum Format
	{
		Translucent = -3,
		Transparent = -2,
		Opaque = -1,
		Unknown = 0,
		Rgba8888 = 1,
		Rgbx8888 = 2,
		Rgb888 = 3,
		Rgb565 = 4,
		Rgba5551 = 6,
		Rgba4444 = 7,
		A8 = 8,
		L8 = 9,
		La88 = 10,
		Rgb332 = 11,
	}

	/// <summary>
	/// A decoded image held as ARGB ints, row by row from the top.
	/// </summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		readonly int[] pixels;

		Bitmap(int width, int height, int[] pixels, bool hasAlpha)
		{
			Width = width;
			Height = height;
			this.pixels = pixels;
			HasAlpha = hasAlpha;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool HasAlpha { get; private set; }

		internal static Bitmap FromRgba(int width, int height, byte[] rgba, bool hasAlpha)
		{
			int[] argb = new int[width * height];
			for (int i = 0; i < argb.Length; i++)
			{
				argb[i] = (rgba[i * 4 + 3] << 24) | (rgba[i * 4] << 16) | (rgba[i * 4 + 1] << 8) | rgba[i * 4 + 2];
			}
			return new Bitmap(width, height, argb, hasAlpha);
		}

		public int GetPixel(int x, int y)
		{
			CheckArea(x, y, 1, 1);
			return pixels[y * Width + x];
		}

		/// <summary>
		/// Copies the area (x, y, width, height) into pixels, starting at offset, stride ints a
		/// row.
		/// </summary>
		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			// Android also throws IllegalArgumentException when the absolute stride is smaller
			// than width, and it accepts a negative stride; this stub checks neither. A pixels
			// array that is too small fails inside Array.Copy with ArgumentException here, not
			// with Android's ArrayIndexOutOfBoundsException.
			CheckArea(x, y, width, height);
			for (int row = 0; row < height; row++)
			{
				Array.Copy(this.pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
			}
		}

		void CheckArea(int x, int y, int width, int height)
		{
			if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > Width || y + height > Height)
			{
				throw new Java.Lang.IllegalArgumentException("area (" + x + ", " + y + ", " + width + ", " +
					height + ") is outside the bitmap of " + Width + "x" + Height);
			}
		}

		/// <summary>
		/// Scales to the new size, bilinear when filter is set, nearest pixel otherwise.
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (dstWidth <= 0 || dstHeight <= 0)
			{
				throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
			}
			// Android returns src itself when the requested size equals the source size; this stub
			// always allocates a new Bitmap.
			int[] result = new int[dstWidth * dstHeight];
			for (int y = 0; y < dstHeight; y++)
			{
				float sy = (y + 0.5f) * src.Height / dstHeight - 0.5f;
				for (int x = 0; x < dstWidth; x++)
				{
					float sx = (x + 0.5f) * src.Width / dstWidth - 0.5f;
					result[y * dstWidth + x] = filter ? src.Sample(sx, sy) : src.Nearest(sx, sy);
				}
			}
			return new Bitmap(dstWidth, dstHeight, result, src.HasAlpha);
		}

		int Nearest(float x, float y)
		{
			int ix = Math.Min(Width - 1, Math.Max(0, (int)Math.Round(x)));
			int iy = Math.Min(Height - 1, Math.Max(0, (int)Math.Round(y)));
			return pixels[iy * Width + ix];
		}

		int Sample(float x, float y)
		{
			x = Math.Min(Width - 1, Math.Max(0, x));
			y = Math.Min(Height - 1, Math.Max(0, y));
			int x0 = (int)x, y0 = (int)y;
			int x1 = Math.Min(Width - 1, x0 + 1), y1 = Math.Min(Height - 1, y0 + 1);
			float fx = x - x0, fy = y - y0;
			int result = 0;
			for (int shift = 0; shift < 32; shift += 8)
			{
				float top = Channel(x0, y0, shift) * (1 - fx) + Channel(x1, y0, shift) * fx;
				float bottom = Channel(x0, y1, shift) * (1 - fx) + Channel(x1, y1, shift) * fx;
				int value = (int)Math.Round(top * (1 - fy) + bottom * fy);
				result |= (value & 0xff) << shift;
			}
			return result;
		}

		int Channel(int x, int y, int shift)
		{
			return (pixels[y * Width + x] >> shift) & 0xff;
		}
	}

	public class BitmapFactory : Java.Lang.Object
	{
		/// <summary>
		/// Decodes a PNG or JPEG (or BMP, TGA, GIF) stream; null when the data is no image, as
		/// Android gives.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream)
		{
			if (stream == null)
			{
				return null;
			}
			byte[] bytes;
			using (MemoryStream memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				bytes = memory.ToArray();
			}
			return DecodeByteArray(bytes, 0, bytes.Length);
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			// Android throws ArrayIndexOutOfBoundsException for an offset or length outside data,
			// and NullPointerException for null data; here every failure, those included, is
			// caught and gives null. WebP data, which Android decodes, also gives null, since
			// StbImageSharp has no WebP decoder.
			try
			{
				byte[] bytes = data;
				if (offset != 0 || length != data.Length)
				{
					bytes = new byte[length];
					Array.Copy(data, offset, bytes, 0, length);
				}
				ColorComponents source;
				using (MemoryStream memory = new MemoryStream(bytes))
				{
					ImageInfo? info = ImageInfo.FromStream(memory);
					if (info == null)
					{
						return null;
					}
					source = info.Value.ColorComponents;
				}
				ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
				bool hasAlpha = source == ColorComponents.GreyAlpha || source == ColorComponents.RedGreenBlueAlpha;
				return Bitmap.FromRgba(image.Width, image.Height, image.Data, hasAlpha);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static Bitmap DecodeFile(string pathName)
		{
			if (!File.Exists(pathName))
			{
				return null;
			}
			using (FileStream file = File.OpenRead(pathName))
			{
				return DecodeStream(file);
			}
		}
	}
}
