using Delta.InputSystem;
using Delta.Utilities.Datatypes;
using Delta.UserInterface.Base;
using Delta.UserInterface.Controls;

namespace Delta.UserInterface.Commands
{
	/// <summary>
	/// Device to define the action by the control.
	/// </summary>
	public enum InputDevice
	{
		/// <summary>
		/// None is the default value when no device has been set.
		/// </summary>
		None,
		Mouse,
		Keyboard,
		Touch,
		Gamepad
	}
	/// <summary>
	/// The state of the operation of the control.
	/// </summary>
	public enum InputState
	{
		/// <summary>
		/// Pointer moved over control.
		/// </summary>
		Move,
		/// <summary>
		/// Pointer pressed on control.
		/// </summary>
		Pressed,
		/// <summary>
		/// Pointer is released on the control.
		/// </summary>
		Released,
		/// <summary>
		/// During drag.
		/// </summary>
		Drag,
		/// <summary>
		/// Release dragged control on target control.
		/// </summary>
		DragReleased,
		/// <summary>
		/// On start of dragging.
		/// </summary>
		DragStart,
		/// <summary>
		/// Use gamepad to release.
		/// </summary>
		GamePadReleased,
		/// <summary>
		/// Use gamepad to press.
		/// </summary>
		GamePadPressed,
		/// <summary>
		/// The hover state: the pointer moves without a press, as Move.
		/// </summary>
		None = Move
	}
}
