using System;
using System.Collections.Generic;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;

namespace Delta.InputSystem.Devices
{
	/// <summary>
	/// The keyboard, and remotes with arrow keys. The platform class queues key changes for
	/// ChangeState in its Update, after this class's Update moved the keys on from the last tick.
	/// </summary>
	public abstract class BaseKeyboard
	{
		#region Variables
		private readonly ButtonStates<KeyboardButton> keys = new ButtonStates<KeyboardButton>();

		/// <summary>
		/// Key codes with no member of their own that a keyboard class maps onto one: the digits
		/// of the top row (7 to 16, the NUMPAD keys), right control (114), numpad divide (154),
		/// numpad plus (157), numpad comma (159) and numpad enter (160).
		/// </summary>
		private static readonly HashSet<int> sharedKeyCodes =
			new HashSet<int> { 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 114, 154, 157, 159, 160 };
		#endregion

		#region Properties
		/// <summary>
		/// True when the last key came from a remote (arrow keys and no letters).
		/// </summary>
		public bool LastInputFromRemote { get; set; }
		#endregion

		#region Methods
		public InputState GetState(KeyboardButton button)
		{
			return keys.Get(button);
		}

		/// <summary>
		/// True when a key with this Android key code is a KeyboardButton.
		/// </summary>
		public bool ContainsKeyboardButton(int keyCode)
		{
			return Enum.IsDefined(typeof(KeyboardButton), keyCode) || sharedKeyCodes.Contains(keyCode);
		}

		/// <summary>
		/// A key was pressed or released.
		/// </summary>
		protected void ChangeState(KeyboardData data)
		{
			keys.Change(data.Button, data.InputState);
		}

		/// <summary>
		/// Starts the tick: keys move on from their last state.
		/// </summary>
		protected virtual void Update()
		{
			keys.Advance();
		}

		/// <summary>
		/// Run by Input once per tick.
		/// </summary>
		internal void UpdateDevice()
		{
			Update();
		}
		#endregion
	}
}
