using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.Devices
{
	/// <summary>
	/// The accelerometer: the acceleration the device measures, gravity included, in m/s² on the
	/// device's axes.
	/// </summary>
	public abstract class BaseAccelerometer
	{
		#region Properties
		public abstract bool IsConnected { get; }

		public abstract Vector Acceleration { get; }

		/// <summary>
		/// Rotation of the device relative to the ground.
		/// </summary>
		public abstract float Rotation { get; }
		#endregion
	}
}
