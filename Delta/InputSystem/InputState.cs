namespace Delta.InputSystem
{
	/// <summary>
	/// State of a button, key or touch in the current tick. A press gives Pressed for one tick and
	/// Down while it is held; letting go gives Released for one tick and then NONE. The values are
	/// ordered from not pressed to held. The upper case and the other spellings are the same states
	/// under the names the devices and callers use.
	/// </summary>
	public enum InputState
	{
		/// <summary>
		/// Not pressed.
		/// </summary>
		NONE = 0,

		/// <summary>
		/// Let go in this tick.
		/// </summary>
		Released = 1,
		RELEASED = Released,
		Release = Released,

		/// <summary>
		/// Went down in this tick.
		/// </summary>
		Pressed = 2,
		PRESSED = Pressed,

		/// <summary>
		/// Held since an earlier tick; a touch that moves is held too (Given).
		/// </summary>
		Down = 3,
		HELD = Down,
		On = Down,
		Given = Down,
	}
}
