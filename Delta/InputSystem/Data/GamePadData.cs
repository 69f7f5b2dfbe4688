using Delta.InputSystem.Buttons;

namespace Delta.InputSystem.Data
{
	/// <summary>
	/// A gamepad button that was pressed or released.
	/// </summary>
	public class GamePadData
	{
		#region Properties
		public GamePadButton Button { get; private set; }

		public InputState InputState { get; private set; }
		#endregion

		#region Constructor
		public GamePadData(GamePadButton setButton, InputState setState)
		{
			Button = setButton;
			InputState = setState;
		}
		#endregion
	}
}
