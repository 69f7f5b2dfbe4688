using Delta.InputSystem.Buttons;

namespace Delta.InputSystem.Data
{
	/// <summary>
	/// A key that was pressed or released.
	/// </summary>
	public class KeyboardData
	{
		#region Properties
		public KeyboardButton Button { get; private set; }

		public InputState InputState { get; private set; }
		#endregion

		#region Constructor
		public KeyboardData(KeyboardButton setButton, InputState setState)
		{
			Button = setButton;
			InputState = setState;
		}
		#endregion
	}
}
