using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.InputSystem.Devices;
using Delta.Utilities.Datatypes;

namespace Delta.UserInterface.Commands
{
	/// <summary>
	/// One input event for the user interface, made by the CommandManager from a device's state
	/// in this tick (or by the game for InjectCommand): where the pointer is and was in the last
	/// tick (quadratic space), what happened and which device, finger or gamepad did it.
	/// </summary>
	public class InputCommand
	{
		#region Constants
		/// <summary>
		/// DeviceId of the mouse, below every finger id, so the mouse never shares a control's
		/// focus with a finger.
		/// </summary>
		public const int MouseDeviceId = -1;
		#endregion

		#region Variables
		/// <summary>
		/// The gamepad button of a gamepad command (for sticks and triggers the one standing for
		/// them); UNKNOWN for touch and mouse commands.
		/// </summary>
		public readonly GamePadButton button;
		#endregion

		#region Properties
		/// <summary>
		/// Where the pointer is; for gamepad sticks and triggers their value, for the D-pad the
		/// direction.
		/// </summary>
		public Point Position { get; set; }

		/// <summary>
		/// Where the pointer was in the last tick.
		/// </summary>
		public Point LastPosition { get; set; }

		public InputState State { get; set; }

		public InputDevice Device { get; private set; }

		/// <summary>
		/// The finger's pointer id, MouseDeviceId or the gamepad's id.
		/// </summary>
		public int DeviceId { get; private set; }
		#endregion

		#region Constructors
		public InputCommand(TouchData touch, InputState setState)
		{
			Position = touch.Position;
			LastPosition = touch.LastFramePosition;
			State = setState;
			Device = InputDevice.Touch;
			DeviceId = touch.Id;
		}

		public InputCommand(BaseMouse mouse, InputState setState)
		{
			Position = mouse.Position;
			LastPosition = mouse.LastFramePosition;
			State = setState;
			Device = InputDevice.Mouse;
			DeviceId = MouseDeviceId;
		}

		public InputCommand(BaseGamePad gamePad, GamePadButton setButton, InputState setState)
		{
			button = setButton;
			State = setState;
			Device = InputDevice.Gamepad;
			DeviceId = gamePad.Id;
		}
		#endregion
	}
}
