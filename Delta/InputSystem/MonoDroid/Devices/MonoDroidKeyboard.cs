/*
 * Turns Android key events from keyboard-source devices into KeyboardData queued under lockObject,
 * and Update applies the queue through ChangeState. Each key handler first filters the device and
 * checks the raw key code with ContainsKeyboardButton. It then converts the code with
 * GetKeyboardButton and stores in LastInputFromRemote whether the key came from a Dpad device with
 * a non-alphabetic keyboard.
 */
using System.Collections.Generic;
using Android.Views;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Helpers;
using Delta.InputSystem.Devices;

namespace Delta.InputSystem.MonoDroid.Devices
{
	public class MonoDroidKeyboard : BaseKeyboard
	{
		private const string specialKeyboardPrefix = "Amazon";
		/// <summary>
		/// Pending key changes; the handlers add to it and Update drains it, both under lockObject.
		/// </summary>
		private List<KeyboardData>  nativeEvents;
		private bool hasData;
		private object lockObject;

		#region Constructor
		public MonoDroidKeyboard()
		{
			// Register events
			nativeEvents = new List<KeyboardData >();
			lockObject = new object();
			
			MonoDroidWindow.KeyDownEvent += HandleKeyDown;
			MonoDroidWindow.KeyUpEvent += HandleKeyUp;
		}
		#endregion
		#region Event recievers, fire up at each key and motion event
		public bool HandleKeyDown(Keycode keyCode, KeyEvent e)
		{	
			// True for a device that has a Dpad source and reports a non-alphabetic keyboard type.
			bool isPhysicalKeyboards = ((e.Device.Sources & InputSourceType.Dpad) == InputSourceType.Dpad && e.Device.KeyboardType == InputKeyboardType.NonAlphabetic);
			
			// Only accept keyboards, gamepads only when they are dpad devices
			if((e.Device.Sources & InputSourceType.Keyboard) != InputSourceType.Keyboard ||
				((e.Device.Sources & InputSourceType.Gamepad) == InputSourceType.Gamepad && !isPhysicalKeyboards ))
			{
				// Filtered events still return true, as does every other path of this handler.
				return true;
			}

			// Is a key we know of
			if(ContainsKeyboardButton((int)keyCode))
			{
				lock(lockObject)
				{
					hasData = true;
					LastInputFromRemote = isPhysicalKeyboards;

					KeyboardButton keyBoardButton = GetKeyboardButton(keyCode);
					nativeEvents.Add(new KeyboardData(keyBoardButton, InputState.PRESSED));
				}
			}

			return true;
		}

		public bool HandleKeyUp(Keycode keyCode, KeyEvent e)
		{
			bool isPhysicalKeyboards = ((e.Device.Sources & InputSourceType.Dpad) == InputSourceType.Dpad && e.Device.KeyboardType == InputKeyboardType.NonAlphabetic);

			// Only accept keyboards, gamepads only when they are dpad devices
			if((e.Device.Sources & InputSourceType.Keyboard) != InputSourceType.Keyboard ||
				((e.Device.Sources & InputSourceType.Gamepad) == InputSourceType.Gamepad && !isPhysicalKeyboards ))
			{
				return true;
			}
			
			if(ContainsKeyboardButton((int)keyCode))
			{
				lock(lockObject)
				{
					hasData = true;
					LastInputFromRemote = isPhysicalKeyboards;

					KeyboardButton keyBoardButton = GetKeyboardButton(keyCode);
					nativeEvents.Add(new KeyboardData(keyBoardButton, InputState.RELEASED));
				}
			}
			return true;
		}

		#endregion
		#region Method
		protected override void Update ()
		{
			base.Update ();
			
			// The lock keeps the handlers from adding while the list is drained
			lock(lockObject)
			{
				// Returning inside the lock releases it. hasData is false only when nothing has
				// been queued since the last drain, so no event is skipped.
				if(hasData == false)
					return;
				
				for(int i = 0; i < nativeEvents.Count; i++)
				{
					ChangeState(nativeEvents[i]);
				}
				nativeEvents.Clear();
				
				hasData = false;
			}
		}

		
		#endregion
		
		
		#region Conversion

		/// <summary>
		/// Contiguous ranges are mapped by offset, e.g. Keycode.C is two past Keycode.A and yields
		/// KeyboardButton.A + 2, which depends on KeyboardButton keeping the same order. Top-row
		/// digits and numpad digits both land on NUMPAD0 to NUMPAD9, so Num5 and Numpad5 both give
		/// NUMPAD0 + 5.
		/// </summary>
		private KeyboardButton GetKeyboardButton(Keycode keyCode)
		{
			// Keycode.A to Z => KeyboardButton.A to Z
			// Keycode.Num0 to Keycode.Num9 and Keycode.Numpad0 to Keycode.Numpad9 => KeyboardButton.NUMPAD0 to KeyboardButton.NUMPAD9
			// Keycode.F1 to Keycode.F12 => KeyboardButton.F1 to KeyboardButton.F12
			int keyCodeAsInt = (int)keyCode;
			if(keyCodeAsInt >= (int)Keycode.A && keyCodeAsInt <= (int)Keycode.Z)
			{
				return (KeyboardButton)(keyCodeAsInt - (int)Keycode.A + (int)KeyboardButton.A);
			}
			else if(keyCodeAsInt >= (int)Keycode.Num0 && keyCodeAsInt <= (int)Keycode.Num9)
			{
				return (KeyboardButton)(keyCodeAsInt - (int)Keycode.Num0 + (int)KeyboardButton.NUMPAD0);
			}
			else if(keyCodeAsInt >= (int)Keycode.Numpad0 && keyCodeAsInt <= (int)Keycode.Numpad9)
			{
				return (KeyboardButton)(keyCodeAsInt - (int)Keycode.Numpad0 + (int)KeyboardButton.NUMPAD0);
			}
			else if(keyCodeAsInt >= (int)Keycode.F1 && keyCodeAsInt <= (int)Keycode.F12)
			{
				return (KeyboardButton)(keyCodeAsInt - (int)Keycode.F1 + (int)KeyboardButton.F1);
			}

			// Left and right Shift both give LEFT_SHIFT, and both Ctrl keys give LEFT_CONTROL, so
			// the two sides cannot be told apart afterwards.
			switch(keyCode)
			{
				// Zero
				case Keycode.Unknown: 			return KeyboardButton.ZERO;

				// Special cases
				case Keycode.Del: 				return KeyboardButton.BACK_SPACE;	// Backspace
				case Keycode.NumpadAdd: 		return KeyboardButton.PLUS;			// Numpad +
				case Keycode.NumpadEnter: 		return KeyboardButton.ENTER;		// Numpad enter
				case Keycode.NumpadComma: 		return KeyboardButton.COMMA;		// Numpad comma
				case Keycode.AltLeft: 			return KeyboardButton.LEFT_ALT;		// Alt left
				case Keycode.AltRight: 			return KeyboardButton.RIGHT_ALT;	// Alt right
				case Keycode.ShiftLeft:
				case Keycode.ShiftRight: 		return KeyboardButton.LEFT_SHIFT;	// Both shift keys
				case Keycode.LeftBracket: 		return KeyboardButton.OPEN_BRACKET;	// [
				case Keycode.RightBracket: 		return KeyboardButton.CLOSE_BRACKET;// ]
				case Keycode.Backslash: 		return KeyboardButton.BACK_SLASH;	// \
				case Keycode.Slash:
				case Keycode.NumpadDivide: 		return KeyboardButton.SLASH;		// Slash / and numpad / => Slash
				case Keycode.DpadLeft: 			return KeyboardButton.LEFT;			// Dpad left => Left
				case Keycode.DpadDown: 			return KeyboardButton.DOWN;			// Dpad down => Down
				case Keycode.DpadRight: 		return KeyboardButton.RIGHT;		// Dpad right => Right
				case Keycode.DpadUp: 			return KeyboardButton.UP;			// Dpad up => Up
				case Keycode.CtrlLeft:
				case Keycode.CtrlRight: 		return KeyboardButton.LEFT_CONTROL;	// Both control keys

				// Resolved by name
				case Keycode.Home:
				case Keycode.Comma:
				case Keycode.Period:
				case Keycode.Tab:
				case Keycode.Space:
				case Keycode.Enter:
				case Keycode.Minus:
				case Keycode.Semicolon:
				case Keycode.Plus:
				case Keycode.PageUp:
				case Keycode.PageDown:
				case Keycode.Escape:
				case Keycode.CapsLock:
				case Keycode.Insert:
				case Keycode.NumLock:
					return EnumHelper.ToEnum<KeyboardButton>(keyCode.ToString());
			}

			// Any other code is cast numerically, so it reaches the intended button only where
			// both enums share the value.
			return (KeyboardButton)keyCodeAsInt;
		}

		#endregion
	}
}
