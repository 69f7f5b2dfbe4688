using Delta.InputSystem;
using Delta.UserInterface.Base;
using Delta.UserInterface.Commands;
using Delta.UserInterface.Hooks;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.UserInterface.Scenes;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;

namespace Delta.UserInterface.Controls
{
	/// <summary>
	/// Current state of control.
	/// </summary>
	public enum ControlState
	{
		/// <summary>
		/// Hover, press and leave phases of a control, with None as the default value.
		/// </summary>
		None,
		Entered,
		Hovered,
		Pressed,
		Released,
		Leaved,
		PressLeaved,
		ReleasedOutside,
	}
	/// <summary>
	/// Eventhandler that inform about user interaction.
	/// </summary>
	/// <param name="sender">Control that raised the event.</param>
	public delegate void ControlEvent(BaseControl sender);
	/// <summary>
	/// Eventhandler that inform about new value for CheckBox.
	/// </summary>
	/// <param name="sender">Control that raised the event.</param>
	public delegate void CheckBoxChangedEvent(BaseControl sender, bool value);
	/// <summary>
	/// Eventhandler that inform about new value for Slider.
	/// </summary>
	/// <param name="sender">Control that raised the event.</param>
	/// <param name="newValue">New value of the slider.</param>
	/// <param name="oldValue">Old value of the slider.</param>
	public delegate void SliderChangedEvent(BaseControl sender, float newValue, float oldValue);
	/// <summary>
	/// Reports the newly active control and the one it replaced. changedOnAdding is true when the
	/// change came from adding a control.
	/// </summary>
	public delegate void ControlChangedEvent(BaseControl active,BaseControl wasActive, bool changedOnAdding);
}
