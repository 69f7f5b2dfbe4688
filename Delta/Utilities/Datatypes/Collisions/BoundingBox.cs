using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Delta.Utilities.Datatypes.Collisions
{
	/// <summary>
	/// An axis-aligned box from Min to Max, where Min holds the smallest and Max the largest
	/// coordinate on every axis.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[DebuggerDisplay("BoundingBox(Min={Min}, Max={Max})")]
	public struct BoundingBox
	{
		#region Fields
		public Vector Min;
		public Vector Max;
		#endregion

		#region Constructors
		public BoundingBox(Vector setMin, Vector setMax)
		{
			Min = setMin;
			Max = setMax;
		}
		#endregion

		#region Static methods
		/// <summary>
		/// The smallest box holding every point. No points (or null) give the box (0, 0, 0) to
		/// (0, 0, 0).
		/// </summary>
		public static BoundingBox Create(Vector[] points)
		{
			if (points == null || points.Length == 0)
				return new BoundingBox(Vector.Zero, Vector.Zero);

			Vector min = points[0];
			Vector max = points[0];
			for (int index = 1; index < points.Length; index++)
			{
				Vector point = points[index];
				if (point.X < min.X) min.X = point.X;
				if (point.Y < min.Y) min.Y = point.Y;
				if (point.Z < min.Z) min.Z = point.Z;
				if (point.X > max.X) max.X = point.X;
				if (point.Y > max.Y) max.Y = point.Y;
				if (point.Z > max.Z) max.Z = point.Z;
			}
			return new BoundingBox(min, max);
		}
		#endregion

		#region Methods
		/// <summary>
		/// The sphere through the box corners: centered in the box, with half the diagonal as
		/// radius, so the whole box is inside it.
		/// </summary>
		public BoundingSphere ToBoundingSphere()
		{
			return new BoundingSphere((Min + Max) * 0.5f, Vector.Distance(Min, Max) * 0.5f);
		}
		#endregion
	}
}
