using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Delta.Utilities.Helpers;

namespace Delta.Utilities.Datatypes
{
	/// <summary>
	/// A rotation as a quaternion (X, Y, Z vector part, W scalar part). The animation data keeps
	/// bone rotations this way so two frames can be blended with Nlerp; Matrix.FromQuaternion
	/// (or the implicit conversion to Matrix) turns one back into a rotation matrix.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[DebuggerDisplay("Quaternion=({X}, {Y}, {Z}, {W})")]
	public struct Quaternion
	{
		#region Fields
		public float X;
		public float Y;
		public float Z;
		public float W;
		#endregion

		#region Constructors
		public Quaternion(float setX, float setY, float setZ, float setW)
		{
			X = setX;
			Y = setY;
			Z = setZ;
			W = setW;
		}
		#endregion

		#region Static methods
		/// <summary>
		/// The rotation of a matrix whose upper 3x3 part is a pure rotation (no scaling); the
		/// translation row is ignored. It is the reverse of Matrix.FromQuaternion.
		/// </summary>
		public static Quaternion CreateFromRotationMatrix(Matrix matrix)
		{
			float trace = matrix.M11 + matrix.M22 + matrix.M33;
			// The largest of W, X, Y and Z is computed first from the diagonal, so the division
			// below is never by a value close to zero.
			if (trace > 0)
			{
				float root = (float)Math.Sqrt(trace + 1);
				float half = 0.5f / root;
				return new Quaternion((matrix.M23 - matrix.M32) * half, (matrix.M31 - matrix.M13) * half,
					(matrix.M12 - matrix.M21) * half, root * 0.5f);
			}
			if (matrix.M11 >= matrix.M22 && matrix.M11 >= matrix.M33)
			{
				float root = (float)Math.Sqrt(1 + matrix.M11 - matrix.M22 - matrix.M33);
				float half = 0.5f / root;
				return new Quaternion(root * 0.5f, (matrix.M12 + matrix.M21) * half,
					(matrix.M13 + matrix.M31) * half, (matrix.M23 - matrix.M32) * half);
			}
			if (matrix.M22 > matrix.M33)
			{
				float root = (float)Math.Sqrt(1 + matrix.M22 - matrix.M11 - matrix.M33);
				float half = 0.5f / root;
				return new Quaternion((matrix.M21 + matrix.M12) * half, root * 0.5f,
					(matrix.M32 + matrix.M23) * half, (matrix.M31 - matrix.M13) * half);
			}
			float rootZ = (float)Math.Sqrt(1 + matrix.M33 - matrix.M11 - matrix.M22);
			float halfZ = 0.5f / rootZ;
			return new Quaternion((matrix.M31 + matrix.M13) * halfZ, (matrix.M32 + matrix.M23) * halfZ,
				rootZ * 0.5f, (matrix.M12 - matrix.M21) * halfZ);
		}

		/// <summary>
		/// The rotation by roll about z, then pitch about x, then yaw about y, all in DEGREES like
		/// Matrix.CreateRotationX/Y/Z.
		/// </summary>
		public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
		{
			float sinRoll = MathHelper.Sin(roll * 0.5f);
			float cosRoll = MathHelper.Cos(roll * 0.5f);
			float sinPitch = MathHelper.Sin(pitch * 0.5f);
			float cosPitch = MathHelper.Cos(pitch * 0.5f);
			float sinYaw = MathHelper.Sin(yaw * 0.5f);
			float cosYaw = MathHelper.Cos(yaw * 0.5f);
			return new Quaternion(
				cosYaw * sinPitch * cosRoll + sinYaw * cosPitch * sinRoll,
				sinYaw * cosPitch * cosRoll - cosYaw * sinPitch * sinRoll,
				cosYaw * cosPitch * sinRoll - sinYaw * sinPitch * cosRoll,
				cosYaw * cosPitch * cosRoll + sinYaw * sinPitch * sinRoll);
		}

		/// <summary>
		/// Normalized linear blend: amount 0 gives quaternion1, 1 gives quaternion2, and the
		/// result always has length 1. If the two point into opposite halves, quaternion2 is
		/// negated first (the same rotation), so the blend takes the shorter way round. result
		/// may be the same variable as either input.
		/// </summary>
		public static void Nlerp(ref Quaternion quaternion1, ref Quaternion quaternion2, float amount,
			ref Quaternion result)
		{
			float dot = quaternion1.X * quaternion2.X + quaternion1.Y * quaternion2.Y +
				quaternion1.Z * quaternion2.Z + quaternion1.W * quaternion2.W;
			float amount2 = dot < 0 ? -amount : amount;
			float amount1 = 1 - amount;
			float x = amount1 * quaternion1.X + amount2 * quaternion2.X;
			float y = amount1 * quaternion1.Y + amount2 * quaternion2.Y;
			float z = amount1 * quaternion1.Z + amount2 * quaternion2.Z;
			float w = amount1 * quaternion1.W + amount2 * quaternion2.W;
			float length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
			if (length == 0)
			{
				result = new Quaternion(0, 0, 0, 1);
				return;
			}
			result = new Quaternion(x / length, y / length, z / length, w / length);
		}
		#endregion

		#region Operators
		/// <summary>
		/// Subtracts component by component. This is no rotation difference; the animation code
		/// uses only the W of it.
		/// </summary>
		public static Quaternion operator -(Quaternion value1, Quaternion value2)
		{
			return new Quaternion(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z,
				value1.W - value2.W);
		}
		#endregion
	}
}
