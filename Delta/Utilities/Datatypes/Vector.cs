using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Delta.Utilities.Datatypes.TypeConverters;
using Delta.Utilities.Helpers;

namespace Delta.Utilities.Datatypes
{
	/// <summary>
	/// A 3D position or direction of three floats, X at byte 0, Y at 4 and Z at 8, which is also
	/// the order Save writes them. Transform and TransformNormal treat the vector as a row
	/// vector multiplied from the left, the same way Point.Transform does.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	[TypeConverter(typeof(VectorConverter))]
	[DebuggerDisplay("Vector=({X}, {Y}, {Z})")]
	public struct Vector : ISaveBinary, IEquatable<Vector>
	{
		#region Fields
		[FieldOffset(0)] public float X;
		[FieldOffset(4)] public float Y;
		[FieldOffset(8)] public float Z;

		public static readonly Vector Zero = new Vector(0, 0, 0);
		public static readonly Vector One = new Vector(1, 1, 1);
		public static readonly Vector UnitX = new Vector(1, 0, 0);
		public static readonly Vector UnitY = new Vector(0, 1, 0);
		public static readonly Vector UnitZ = new Vector(0, 0, 1);
		#endregion

		#region Properties
		/// <summary>
		/// The property wrappers exist for property-grid editing; VectorConverter rebuilds the
		/// vector from them by these exact names.
		/// </summary>
		[DisplayName("X")]
		[Browsable(true)]
		public float XValue
		{
			get { return X; }
			set { X = value; }
		}

		[DisplayName("Y")]
		[Browsable(true)]
		public float YValue
		{
			get { return Y; }
			set { Y = value; }
		}

		[DisplayName("Z")]
		[Browsable(true)]
		public float ZValue
		{
			get { return Z; }
			set { Z = value; }
		}

		[Browsable(false)]
		public float Length
		{
			get { return MathHelper.Sqrt(LengthSquared); }
		}

		[Browsable(false)]
		public float LengthSquared
		{
			get { return X * X + Y * Y + Z * Z; }
		}
		#endregion

		#region Constructors
		public Vector(float setX, float setY, float setZ)
			: this()
		{
			X = setX;
			Y = setY;
			Z = setZ;
		}

		public Vector(BinaryReader reader)
			: this()
		{
			Load(reader);
		}
		#endregion

		#region Static methods
		/// <summary>
		/// The right-handed cross product: Cross(UnitX, UnitY) is UnitZ.
		/// </summary>
		public static Vector Cross(Vector value1, Vector value2)
		{
			return new Vector(value1.Y * value2.Z - value1.Z * value2.Y,
				value1.Z * value2.X - value1.X * value2.Z,
				value1.X * value2.Y - value1.Y * value2.X);
		}

		private static float Dot(Vector value1, Vector value2)
		{
			return value1.X * value2.X + value1.Y * value2.Y + value1.Z * value2.Z;
		}

		public static float Distance(Vector value1, Vector value2)
		{
			return (value1 - value2).Length;
		}

		/// <summary>
		/// The angle between two directions in DEGREES, 0 to 180; their lengths do not matter.
		/// If either is zero the angle is 0.
		/// </summary>
		public static float AngleBetweenVectors(Vector value1, Vector value2)
		{
			float lengths = value1.Length * value2.Length;
			if (lengths == 0)
				return 0;
			// Rounding can push the cosine just past 1, where Acos would give NaN.
			double cosine = Math.Max(-1.0, Math.Min(1.0, Dot(value1, value2) / lengths));
			return (float)(Math.Acos(cosine) * 180.0 / Math.PI);
		}

		/// <summary>
		/// A zero vector is returned unchanged instead of dividing by zero, as Point.Normalize
		/// does.
		/// </summary>
		public static Vector Normalize(Vector anyVector)
		{
			anyVector.Normalize();
			return anyVector;
		}

		/// <summary>
		/// The position is treated as (x, y, z, 1), so the row-4 translation M41..M43 is added.
		/// The projective column (M14..M44) is ignored; no division by w happens.
		/// </summary>
		public static Vector Transform(Vector position, Matrix matrix)
		{
			return new Vector(
				position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31 + matrix.M41,
				position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32 + matrix.M42,
				position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33 + matrix.M43);
		}

		/// <summary>
		/// Direction only: there is no translation term, so moving a matrix never moves a normal.
		/// </summary>
		public static Vector TransformNormal(Vector normal, Matrix matrix)
		{
			return new Vector(
				normal.X * matrix.M11 + normal.Y * matrix.M21 + normal.Z * matrix.M31,
				normal.X * matrix.M12 + normal.Y * matrix.M22 + normal.Z * matrix.M32,
				normal.X * matrix.M13 + normal.Y * matrix.M23 + normal.Z * matrix.M33);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Scales this vector to length 1. A zero vector stays zero.
		/// </summary>
		public void Normalize()
		{
			float lengthSquared = LengthSquared;
			if (lengthSquared == 0)
				return;
			float factor = 1 / MathHelper.Sqrt(lengthSquared);
			X *= factor;
			Y *= factor;
			Z *= factor;
		}

		/// <summary>
		/// X and Y as a point; Z is dropped.
		/// </summary>
		public Point ToPoint()
		{
			return new Point(X, Y);
		}

		public override string ToString()
		{
			return "(" + X.ToString(CultureInfo.InvariantCulture) + ", " +
				Y.ToString(CultureInfo.InvariantCulture) + ", " +
				Z.ToString(CultureInfo.InvariantCulture) + ")";
		}
		#endregion

		#region Operators
		public static Vector operator +(Vector value1, Vector value2)
		{
			return new Vector(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
		}

		public static Vector operator -(Vector value1, Vector value2)
		{
			return new Vector(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
		}

		public static Vector operator -(Vector value)
		{
			return new Vector(-value.X, -value.Y, -value.Z);
		}

		public static Vector operator *(Vector value, float scaleFactor)
		{
			return new Vector(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor);
		}

		public static Vector operator *(float scaleFactor, Vector value)
		{
			return value * scaleFactor;
		}

		public static Vector operator /(Vector value, float divisor)
		{
			return new Vector(value.X / divisor, value.Y / divisor, value.Z / divisor);
		}

		/// <summary>
		/// These compare exactly, unlike Equals, which uses a 0.0001 tolerance as Point does.
		/// </summary>
		public static bool operator ==(Vector value1, Vector value2)
		{
			return value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z;
		}

		public static bool operator !=(Vector value1, Vector value2)
		{
			return (value1 == value2) == false;
		}

		/// <summary>
		/// Each component may differ by up to 0.0001 inclusive, the same tolerance as Point.
		/// </summary>
		public bool Equals(Vector other)
		{
			return Math.Abs(X - other.X) <= 0.0001f && Math.Abs(Y - other.Y) <= 0.0001f &&
				Math.Abs(Z - other.Z) <= 0.0001f;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector && Equals((Vector)obj);
		}

		/// <summary>
		/// Built from the exact bits, so vectors that are Equal within tolerance may hash
		/// differently, as with Point.
		/// </summary>
		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() << 2) ^ (Z.GetHashCode() >> 2);
		}
		#endregion

		#region ISaveBinary Implementation
		/// <summary>
		/// Writes X, Y, Z: 12 bytes. Load reads in the same order.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write(X);
			writer.Write(Y);
			writer.Write(Z);
		}

		public void Load(BinaryReader reader)
		{
			X = reader.ReadSingle();
			Y = reader.ReadSingle();
			Z = reader.ReadSingle();
		}
		#endregion
	}
}
