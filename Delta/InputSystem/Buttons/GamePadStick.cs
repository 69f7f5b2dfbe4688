namespace Delta.InputSystem.Buttons
{
	/// <summary>
	/// The two analog sticks of a gamepad.
	/// </summary>
	public enum GamePadStick
	{
		Left,
		Right,
	}
}
