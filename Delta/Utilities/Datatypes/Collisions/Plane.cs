using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Delta.Utilities.Datatypes.Collisions
{
	/// <summary>
	/// The plane of all points p with Normal · p + Distance = 0. The fields are public so a view
	/// frustum can fill them one component at a time. The normal need not have length 1; then
	/// DotCoordinate is scaled by its length, and only its sign tells the side.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[DebuggerDisplay("Plane(Normal={Normal}, Distance={Distance})")]
	public struct Plane
	{
		#region Fields
		public Vector Normal;
		public float Distance;
		#endregion

		#region Methods
		/// <summary>
		/// Normal · position + Distance: positive on the side the normal points to, zero on the
		/// plane, negative behind it.
		/// </summary>
		public float DotCoordinate(Vector position)
		{
			return Normal.X * position.X + Normal.Y * position.Y + Normal.Z * position.Z + Distance;
		}
		#endregion
	}
}
