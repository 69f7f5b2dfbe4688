using Delta.InputSystem.Buttons;

namespace Delta.InputSystem.Data
{
	/// <summary>
	/// A mouse button that was pressed or released.
	/// </summary>
	public class MouseData
	{
		#region Properties
		public MouseButton Button { get; private set; }

		public InputState InputState { get; private set; }
		#endregion

		#region Constructor
		public MouseData(MouseButton setButton, InputState setState)
		{
			Button = setButton;
			InputState = setState;
		}
		#endregion
	}
}
