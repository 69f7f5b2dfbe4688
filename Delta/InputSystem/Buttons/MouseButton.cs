namespace Delta.InputSystem.Buttons
{
	/// <summary>
	/// Mouse buttons; Left and Right are the same buttons as LEFT and RIGHT.
	/// </summary>
	public enum MouseButton
	{
		LEFT,
		RIGHT,
		MIDDLE,
		/// <summary>
		/// The back button on the side of the mouse.
		/// </summary>
		BUTTON_4,
		/// <summary>
		/// The forward button on the side of the mouse.
		/// </summary>
		BUTTON_5,
		Left = LEFT,
		Right = RIGHT,
	}
}
