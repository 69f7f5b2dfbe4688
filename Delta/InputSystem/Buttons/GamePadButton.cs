namespace Delta.InputSystem.Buttons
{
	/// <summary>
	/// Gamepad buttons. The second spellings are the same buttons: Dpad_Left is DPadLeft, LS and
	/// RS the shoulder buttons, StickLeft the click of the left stick, L2 and R2 the triggers, and
	/// Select is the Back button (Select on some pads, Back on others).
	/// </summary>
	public enum GamePadButton
	{
		/// <summary>
		/// A key that is no gamepad button.
		/// </summary>
		UNKNOWN,
		A,
		B,
		X,
		Y,
		LeftShoulder,
		RightShoulder,
		LeftTrigger,
		RightTrigger,
		LeftStick,
		RightStick,
		Start,
		Back,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,

		Dpad_Up = DPadUp,
		Dpad_Down = DPadDown,
		Dpad_Left = DPadLeft,
		Dpad_Right = DPadRight,
		LS = LeftShoulder,
		StickLeft = LeftStick,
		RS = RightShoulder,
		StickRight = RightStick,
		L2 = LeftTrigger,
		R2 = RightTrigger,
		Select = Back,
	}
}
