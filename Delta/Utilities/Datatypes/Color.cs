using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Delta.Utilities.Helpers;

namespace Delta.Utilities.Datatypes
{
	/// <summary>
	/// A colour of four floats, red, green, blue and alpha, each 0 (none) to 1 (full). R is at
	/// byte 0, G at 4, B at 8 and A at 12, the order GL.Uniform4 takes them (and Save writes
	/// them, as bytes).
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	[DebuggerDisplay("Color=({R}, {G}, {B}, {A})")]
	public struct Color : ISaveBinary, IEquatable<Color>
	{
		#region Fields
		[FieldOffset(0)] public float R;
		[FieldOffset(4)] public float G;
		[FieldOffset(8)] public float B;
		[FieldOffset(12)] public float A;

		public static readonly Color White = new Color(1, 1, 1);
		public static readonly Color Red = new Color(1, 0, 0);
		public static readonly Color Green = new Color(0, 1, 0);
		public static readonly Color Blue = new Color(0, 0, 1);
		public static readonly Color Yellow = new Color(1, 1, 0);
		public static readonly Color Orange = new Color(1, 0.5f, 0);
		public static readonly Color Purple = new Color(0.5f, 0, 0.5f);
		public static readonly Color Brown = new Color(0.6f, 0.4f, 0.2f);
		public static readonly Color Teal = new Color(0, 0.5f, 0.5f);
		public static readonly Color LightBlue = new Color(0.68f, 0.85f, 0.9f);
		#endregion

		#region Properties
		/// <summary>
		/// Alpha as a byte, 0 to 255, rounded and clamped: 0.5 gives 128, 2 gives 255.
		/// </summary>
		public byte AlphaByte
		{
			get { return (byte)Math.Round(MathHelper.Clamp(A) * 255); }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// An opaque colour (alpha 1).
		/// </summary>
		public Color(float setR, float setG, float setB)
			: this(setR, setG, setB, 1)
		{
		}

		public Color(float setR, float setG, float setB, float setA)
			: this()
		{
			R = setR;
			G = setG;
			B = setB;
			A = setA;
		}
		#endregion

		#region FromString and ToString
		/// <summary>
		/// "(R, G, B, A)" with invariant-culture floats, for example "(1, 0.5, 0, 1)". FromString
		/// reads it back exactly.
		/// </summary>
		public override string ToString()
		{
			return "(" + R.ToString(CultureInfo.InvariantCulture) + ", " +
				G.ToString(CultureInfo.InvariantCulture) + ", " +
				B.ToString(CultureInfo.InvariantCulture) + ", " +
				A.ToString(CultureInfo.InvariantCulture) + ")";
		}

		/// <summary>
		/// Reads what ToString writes. Brackets are optional and the values may be separated by
		/// commas or spaces: "(1, 0.5, 0, 1)", "1 0.5 0 1" and, with alpha 1, "1, 0.5, 0" all
		/// parse. A null or empty string, or one with another number of values, gives White,
		/// the colour a material has when nothing was saved. A value that is no number throws
		/// FormatException.
		/// </summary>
		public static Color FromString(string colorString)
		{
			if (string.IsNullOrEmpty(colorString))
				return White;

			string[] values = colorString.Replace("(", "").Replace(")", "").Split(
				new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (values.Length != 3 && values.Length != 4)
				return White;

			return new Color(
				Convert.ToSingle(values[0], CultureInfo.InvariantCulture),
				Convert.ToSingle(values[1], CultureInfo.InvariantCulture),
				Convert.ToSingle(values[2], CultureInfo.InvariantCulture),
				values.Length == 4 ? Convert.ToSingle(values[3], CultureInfo.InvariantCulture) : 1);
		}
		#endregion

		#region Operators
		/// <summary>
		/// Exact comparison of all four components.
		/// </summary>
		public static bool operator ==(Color value1, Color value2)
		{
			return value1.R == value2.R && value1.G == value2.G && value1.B == value2.B &&
				value1.A == value2.A;
		}

		public static bool operator !=(Color value1, Color value2)
		{
			return (value1 == value2) == false;
		}

		public bool Equals(Color other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Color && Equals((Color)obj);
		}

		public override int GetHashCode()
		{
			return R.GetHashCode() ^ (G.GetHashCode() << 1) ^ (B.GetHashCode() << 2) ^
				(A.GetHashCode() << 3);
		}
		#endregion

		#region ISaveBinary Implementation
		/// <summary>
		/// Writes R, G, B, A as one byte each (0 to 1 as 0 to 255, rounded and clamped): 4 bytes,
		/// the size of a colour in vertex data, where the material quads write it. Load reads in
		/// the same order.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write(ToByte(R));
			writer.Write(ToByte(G));
			writer.Write(ToByte(B));
			writer.Write(ToByte(A));
		}

		public void Load(BinaryReader reader)
		{
			R = reader.ReadByte() / 255f;
			G = reader.ReadByte() / 255f;
			B = reader.ReadByte() / 255f;
			A = reader.ReadByte() / 255f;
		}

		private static byte ToByte(float channel)
		{
			return (byte)Math.Round(MathHelper.Clamp(channel) * 255);
		}
		#endregion
	}
}
