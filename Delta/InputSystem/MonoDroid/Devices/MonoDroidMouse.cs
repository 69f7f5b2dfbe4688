/*
 * Tracks mouse buttons, pointer position and scroll wheel from Android motion events whose source
 * is a mouse and is neither a touchpad nor a touchscreen. The touch and generic-motion handlers
 * turn each event's button-state bits into press and release MouseData, queued in nativeInputs
 * under lockObject. They set Position directly. Update applies the queue through ChangeState and
 * empties it.
 */
using Android.Views;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using System.Collections.Generic;
using Delta.InputSystem.Devices;

namespace Delta.InputSystem.MonoDroid.Devices
{
	public class MonoDroidMouse : BaseMouse
	{
		private List<MouseData>  nativeInputs;
		private object lockObject = new object();

		#region Constructor
		public MonoDroidMouse()
			: base()
		{
			nativeInputs = new List<MouseData >();

			MonoDroidWindow.GenericMotionEvent +=OnGenericMotion;
			MonoDroidWindow.TouchEvent +=OnTouch;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Detects changes for one button. It queues PRESSED only when the bit is set and GetState
		/// shows NONE or RELEASED, and RELEASED only when the bit is clear and the state is PRESSED
		/// or HELD. Example: Tertiary set while MIDDLE is NONE queues a MIDDLE press, and a later
		/// event without Tertiary while MIDDLE is HELD queues its release.
		/// </summary>
		private void HandleNativeFlagEvent(MotionEventButtonState buttonState, MotionEventButtonState hasFlag)
		{
			MouseButton mouseFlag = MouseButton.LEFT;
			bool considerDown = false;
			
			switch(hasFlag)
			{
				case MotionEventButtonState.Primary:
					mouseFlag = MouseButton.LEFT;
					break;
				case MotionEventButtonState.Secondary:
				case MotionEventButtonState.StylusPrimary:
					mouseFlag = MouseButton.RIGHT;
					// The right button counts as down when either the Secondary bit or the stylus
					// primary bit is set.
					considerDown = buttonState.HasFlag(MotionEventButtonState.Secondary) || buttonState.HasFlag(MotionEventButtonState.StylusPrimary);
					break;
				case MotionEventButtonState.Tertiary:
					mouseFlag = MouseButton.MIDDLE;
					break;
				case MotionEventButtonState.Back: // Back is more like a backslash in pc terms 
					mouseFlag = MouseButton.BUTTON_4;
					break;
				case MotionEventButtonState.Forward: // Forward is more like a forward slash in pc terms 
					mouseFlag = MouseButton.BUTTON_5;
					break;
			}
			
			if(considerDown || buttonState.HasFlag(hasFlag))
			{
				if(GetState(mouseFlag) == InputState.NONE || GetState(mouseFlag) == InputState.RELEASED)
				{
					nativeInputs.Add(new MouseData(mouseFlag, InputState.PRESSED));
				}
			}
			else
			{
				if(GetState(mouseFlag) == InputState.PRESSED || GetState(mouseFlag) == InputState.HELD)
				{
					nativeInputs.Add(new MouseData(mouseFlag, InputState.RELEASED));
				}
			}

		}

		#endregion
		#region Event recievers, fire up at each mouse event
		public bool OnTouch(MotionEvent e)
		{
			// Only handle mouse devices
			if((e.Device.Sources & InputSourceType.Mouse) != InputSourceType.Mouse || 
				(e.Device.Sources & InputSourceType.Touchpad) == InputSourceType.Touchpad  || 
				 (e.Device.Sources & InputSourceType.Touchscreen) == InputSourceType.Touchscreen )
			{
				return true;
			}

			lock(lockObject)
			{
				MotionEventButtonState buttonState = e.ButtonState;

				// Run through all the mouse buttons
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Primary);
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Secondary);
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Tertiary);
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Back);
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Forward);
				
				// Position is passed through BralaVan.Screen.ToQuadraticSpace before it is stored.
				Position = BralaVan.Screen.ToQuadraticSpace(new Point(e.GetX(), e.GetY()));
			}

			return true;
		}
		
		public bool OnGenericMotion(MotionEvent e)
		{
			// Only handle mouse devices
			if((e.Device.Sources & InputSourceType.Mouse) != InputSourceType.Mouse || 
					(e.Device.Sources & InputSourceType.Touchpad) == InputSourceType.Touchpad  || 
					 (e.Device.Sources & InputSourceType.Touchscreen) == InputSourceType.Touchscreen )
			{
				return true;
			}
			
			lock(lockObject)
			{
				MotionEventButtonState buttonState = e.ButtonState;
				
				// Run through all the mouse buttons
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Secondary);
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Tertiary);
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Back);
				HandleNativeFlagEvent(buttonState, MotionEventButtonState.Forward);
				
				Position = BralaVan.Screen.ToQuadraticSpace(new Point(e.GetX(), e.GetY()));
				// On Scroll
				TotalScrollWheelData += e.GetAxisValue(Axis.Vscroll);
			}

			return true;
		}
		#endregion
		#region Method
		protected override void Update ()
		{
			base.Update ();
			
			// There is no hasData flag here, so the queue is drained on every update, even when it
			// is empty.
			lock(lockObject)
			{
				// Native events 
				for(int i = 0; i < nativeInputs.Count; i++)
				{
					ChangeState(nativeInputs[i]);
				}
				nativeInputs.Clear();
			}
		}


		#endregion

	}
}
