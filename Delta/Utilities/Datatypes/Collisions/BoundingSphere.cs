using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Delta.Utilities.Datatypes.Collisions
{
	/// <summary>
	/// A sphere around a mesh, for quick distance-based culling.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[DebuggerDisplay("BoundingSphere(Center={Center}, Radius={Radius})")]
	public struct BoundingSphere
	{
		#region Fields
		public Vector Center;
		public float Radius;
		#endregion

		#region Constructors
		public BoundingSphere(Vector setCenter, float setRadius)
		{
			Center = setCenter;
			Radius = setRadius;
		}
		#endregion
	}
}
