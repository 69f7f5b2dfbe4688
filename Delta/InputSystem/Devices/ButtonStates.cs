using System.Collections.Generic;

namespace Delta.InputSystem.Devices
{
	/// <summary>
	/// The states of a device's buttons. A press makes a button Pressed, and a press of a button
	/// already held (a repeated key) keeps it held; a release makes it Released, also when no
	/// press came (the activity keeps the Back key's press for itself). Advance, at the start of
	/// each tick, turns Pressed into Down and Released into NONE, so Pressed and Released last
	/// one tick.
	/// </summary>
	internal class ButtonStates<T>
	{
		#region Variables
		private readonly Dictionary<T, InputState> states = new Dictionary<T, InputState>();
		#endregion

		#region Properties
		/// <summary>
		/// True when a button was pressed or released in this tick.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				lock (states)
				{
					foreach (InputState state in states.Values)
						if (state == InputState.Pressed || state == InputState.Released)
							return true;
					return false;
				}
			}
		}
		#endregion

		#region Methods
		public InputState Get(T button)
		{
			lock (states)
			{
				InputState state;
				return states.TryGetValue(button, out state) ? state : InputState.NONE;
			}
		}

		public void Change(T button, InputState newState)
		{
			InputState state = Get(button);
			bool isDown = state == InputState.Pressed || state == InputState.Down;
			if (newState == InputState.Pressed && !isDown || newState == InputState.Released)
				lock (states)
					states[button] = newState;
		}

		public void Advance()
		{
			lock (states)
				foreach (T button in new List<T>(states.Keys))
					if (states[button] == InputState.Pressed)
						states[button] = InputState.Down;
					else if (states[button] == InputState.Released)
						states.Remove(button);
		}

		/// <summary>
		/// Every button is let go at once, without a Released tick.
		/// </summary>
		public void Clear()
		{
			lock (states)
				states.Clear();
		}
		#endregion
	}
}
