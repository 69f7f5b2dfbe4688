namespace Delta.InputSystem
{
	/// <summary>
	/// The kinds of device the player points or plays with; Input.ActiveDevice tells which one was
	/// used last. Pointer is a pointing device that is no mouse (a pen or a remote's pointer).
	/// </summary>
	public enum DeviceType
	{
		Touch,
		Mouse,
		GamePad,
		Pointer,
	}
}
