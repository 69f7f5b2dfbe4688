namespace Delta.UserInterface.Base
{
	/// <summary>
	/// Delegate with the BaseElement as parameter.
	/// </summary>
	/// <param name="element">Element to act with.</param>
	/// <returns>True for further process, false for stop.</returns>
	public delegate bool ElementDelegate(BaseElement element);

	/// <summary>
	/// Explicit values, so the numbers stay fixed if members are reordered.
	/// </summary>
	public enum DrawState
	{
		Default = 0,
		Hovered = 1,
		Pressed = 2,
	}
}
