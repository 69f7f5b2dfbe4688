namespace Delta.InputSystem.Buttons
{
	/// <summary>
	/// The two analog triggers of a gamepad.
	/// </summary>
	public enum GamePadTrigger
	{
		Left,
		Right,
	}
}
