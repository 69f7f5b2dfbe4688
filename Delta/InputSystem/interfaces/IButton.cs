namespace Delta.InputSystem.interfaces
{
	/// <summary>
	/// Something on the screen the player can press like a button.
	/// </summary>
	public interface IButton
	{
		/// <summary>
		/// True while it is pressed.
		/// </summary>
		bool IsPressed { get; }
	}
}
