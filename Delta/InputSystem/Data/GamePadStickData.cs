using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.Data
{
	/// <summary>
	/// Where a gamepad stick is: -1 to 1 on each axis, up and right positive, zero at rest.
	/// </summary>
	public struct GamePadStickData
	{
		public Point Position;
	}
}
