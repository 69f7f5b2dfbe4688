/*
 * Gathers gamepad input from Android key and motion events, and from a MogaGamePad when one
 * initializes, and hands it to the BaseGamePad state handling. A static four-slot table maps pad
 * slots to Android device ids. The first instance's constructor fills it and Reload refills it,
 * with true gamepads taking slots before Dpad-only non-alphabetic devices. Key handlers queue
 * button changes into nativeEvents under lockObject, while motion events write stick and trigger
 * data directly. Update polls the MogaGamePad list, applies the queued events through ChangeState
 * and clears the queue.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.OS;
using Android.Content;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using Delta.InputSystem.Devices;

namespace Delta.InputSystem.MonoDroid.Devices
{
	public class MonoDroidGamePad : BaseGamePad
	{
	    #region Variables
		/// <summary>
		/// Button changes waiting for the next Update; the key handlers and MogaGamePad polling add
		/// to it, and it is drained only inside lock(lockObject).
		/// </summary>
		private List<GamePadData> nativeEvents;
		/// <summary>
		/// Set whenever a key handler accepts an event or a poll finds a change, even for keys that
		/// map to UNKNOWN; Update skips draining while it is false.
		/// </summary>
		private bool hasData;
		private object lockObject;
		private Vibrator gamePadVibrator;
		private List<MogaGamePad> additionalGamepadDevices;
		
		
		
		/// <summary>
		/// Slot index to Android device id, shared by all instances. When MergeGamePadInput is off,
		/// it is indexed with this pad's Id. Slots that were never filled hold 0.
		/// </summary>
		private static int[] gamePadDeviceIdMapping;
		private int gamepadReportedByAndroid;
		
		public override int NumberOfConnectedGamepads
		{
			get
			{
				return gamepadReportedByAndroid;
			}
		}

		#endregion				
	    #region Constructor
		
		public MonoDroidGamePad () 
		{
			// Only the first instance scans devices, and later ones reuse the static table.
			// Example: ids 3 (gamepad), 7 (Dpad remote with a non-alphabetic keyboard) and 9
			// (gamepad) give slots [3, 9, 7, 0] and a count of 3, because Dpad devices are
			// appended only after the true gamepads.
			if(gamePadDeviceIdMapping == null)
			{
				// Four slots: devices past the fourth are not mapped.
				gamePadDeviceIdMapping = new int[4];
				int[] deviceIds = InputDevice.GetDeviceIds();
	
				List<int> hardwareKeyboard = new List<int>();
				int setIndex = 0;
				
				// The scan stops once all four slots are taken, so later devices are neither
				// mapped nor collected as Dpad devices.
				for(int i = 0; i < deviceIds.Length && setIndex < gamePadDeviceIdMapping.Length; i++)
				{
					InputDevice device = InputDevice.GetDevice(deviceIds[i]);
					
					if((device.Sources & InputSourceType.Joystick) == InputSourceType.Joystick || 
						(device.Sources & InputSourceType.Gamepad) == InputSourceType.Gamepad )
					{
						if((device.Sources & InputSourceType.Dpad) == InputSourceType.Dpad && device.KeyboardType == InputKeyboardType.NonAlphabetic)
						{
							hardwareKeyboard.Add(deviceIds[i]);
						}
						else
						{
							gamePadDeviceIdMapping[setIndex++] = deviceIds[i];
						}
					}
					else if((device.Sources & InputSourceType.Dpad) == InputSourceType.Dpad && device.KeyboardType == InputKeyboardType.NonAlphabetic)
					{
						hardwareKeyboard.Add(deviceIds[i]);
					}
				}
				
				foreach(int keyboardDeviceId in hardwareKeyboard)
				{
					if(setIndex == gamePadDeviceIdMapping.Length)
						break;
					Android.Util.Log.Info("Delta", "Adding dpad device " + keyboardDeviceId + " to gamepad " + setIndex);
					gamePadDeviceIdMapping[setIndex++] = keyboardDeviceId;
				}
				gamepadReportedByAndroid = setIndex;
			}
			Android.Util.Log.Info("Delta", "We are having " + NumberOfConnectedGamepads + " connected gamepads ");
			
			// Register events
			nativeEvents = new List<GamePadData>();
			lockObject = new object();

			MonoDroidWindow.GenericMotionEvent += OnGenericMotion;
			MonoDroidWindow.KeyDownEvent += HandleKeyDown;
			MonoDroidWindow.KeyUpEvent += HandleKeyUp;
				
			additionalGamepadDevices = new List<MogaGamePad>();  // Add Extra support for other gamepads. Moga support
			{				
				// The bare block only scopes gamePad. The pad is polled only if Initialize returns
				// true. Any exception from Initialize is caught and ignored, which leaves input to
				// Android events alone.
				MogaGamePad gamePad = new MogaGamePad();
				
				// Try and init Moga
				try
				{
					bool initSucceed = gamePad.Initialize();
					if(initSucceed)
					{
						additionalGamepadDevices.Add(gamePad);
					}
				}
				catch(Exception)
				{
					
				}
			}
		}

		#region Gamedevice

		/// <summary>
		/// Repeats the constructor's scan into the existing static table; slots past the new count
		/// keep their earlier ids.
		/// </summary>
		public override void Reload()
		{
			base.Reload();
			int[] deviceIds = InputDevice.GetDeviceIds();
			Android.Util.Log.Info("Delta", "Recieved " +deviceIds.Length +" devices from System");

			List<int> hardwareKeyboard = new List<int>();
			int setIndex = 0;
			for(int i = 0; i < deviceIds.Length && setIndex < gamePadDeviceIdMapping.Length; i++)
			{
				InputDevice device = InputDevice.GetDevice(deviceIds[i]);
				
				if((device.Sources & InputSourceType.Joystick) == InputSourceType.Joystick || 
					 (device.Sources & InputSourceType.Gamepad) == InputSourceType.Gamepad )
				{
					if((device.Sources & InputSourceType.Dpad) == InputSourceType.Dpad && device.KeyboardType == InputKeyboardType.NonAlphabetic)
					{
						hardwareKeyboard.Add(deviceIds[i]);
					}
					else
					{
						gamePadDeviceIdMapping[setIndex++] = deviceIds[i];
					}
				}
				else if((device.Sources & InputSourceType.Dpad) == InputSourceType.Dpad && device.KeyboardType == InputKeyboardType.NonAlphabetic)
				{
					hardwareKeyboard.Add(deviceIds[i]);
				}
			}
			
			foreach(int keyboardDeviceId in hardwareKeyboard)
			{
				if(setIndex == gamePadDeviceIdMapping.Length)
					break;
				Android.Util.Log.Info("Delta", "Adding dpad device " + keyboardDeviceId + " to gamepad " + setIndex);
				gamePadDeviceIdMapping[setIndex++] = keyboardDeviceId;
			}
			gamepadReportedByAndroid = setIndex;
		}
		
		#region Rumble
		public override void Rumble(float setLeftRumble, float setRightRumble)
		{
		}
		#endregion
	
	    #endregion
		
		#endregion
		

		
		
		
	    #region Methods

		#region Regular input update methods
		/// <summary>
		/// The MogaGamePad polls run inside the same lock as the key handlers, so their events join
		/// the same queue. Each poll also overwrites all stick and trigger data, which replaces
		/// whatever OnGenericMotion wrote since the last Update. This happens even when hasData
		/// stays false.
		/// </summary>
		protected override void Update ()
		{
			base.Update ();
			// The lock keeps the handlers from adding while the list is filled and drained
			lock(lockObject)
			{
				foreach(MogaGamePad additionalGamepad in additionalGamepadDevices)
				{
					additionalGamepad.GetNativeEvents(ref nativeEvents, ref hasData);
			
					additionalGamepad.GetNaiveAxisData(ref leftStickData, ref rightStickData, ref leftTriggerData, ref rightTriggerData);
				}
			
				// If we don't have data we don't need to update the rest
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
		

		#region Event recievers, fire up at each key and motion event
		
		public bool HandleKeyDown(Keycode keyCode, KeyEvent e)
		{
			// Rejects events from devices with neither a Gamepad nor a Joystick source. Unless
			// Input.MergeGamePadInput is set, it also rejects events from any device other than
			// the one in this pad's slot. Rejected key events return false and accepted ones
			// return true.
			if((((e.Device.Sources & InputSourceType.Gamepad) != InputSourceType.Gamepad && 
			(e.Device.Sources & InputSourceType.Joystick) != InputSourceType.Joystick )
				|| (!Input.MergeGamePadInput && e.DeviceId != gamePadDeviceIdMapping[Id])))
			{
				return false;
			}
			lock(lockObject)
			{
				hasData = true;
				GamePadButton gamePadButton = GetGamePadbutton(keyCode);
				// Keys that GetGamePadbutton does not know map to UNKNOWN and are not queued,
				// although hasData has already been set.
				if(gamePadButton != GamePadButton.UNKNOWN)
					nativeEvents.Add(new GamePadData(gamePadButton, InputState.PRESSED));
			}

			return true;
		}

		public bool HandleKeyUp(Keycode keyCode, KeyEvent e)
		{
			if((((e.Device.Sources & InputSourceType.Gamepad) != InputSourceType.Gamepad && 
			(e.Device.Sources & InputSourceType.Joystick) != InputSourceType.Joystick )
				|| (!Input.MergeGamePadInput && e.DeviceId != gamePadDeviceIdMapping[Id])))
			{
				return false;
			}
			lock(lockObject)
			{
				hasData = true;
				GamePadButton gamePadButton = GetGamePadbutton(keyCode);
				if(gamePadButton != GamePadButton.UNKNOWN)
					nativeEvents.Add(new GamePadData(gamePadButton, InputState.RELEASED));
			}

			return true;
		}

		public bool OnGenericMotion(MotionEvent e)
		{
			// Same device filter as the key handlers, but a rejected motion event still returns
			// true.
			if((((e.Device.Sources & InputSourceType.Gamepad) != InputSourceType.Gamepad && 
			    (e.Device.Sources & InputSourceType.Joystick) != InputSourceType.Joystick )
				|| (!Input.MergeGamePadInput && e.DeviceId != gamePadDeviceIdMapping[Id])))
			{
				return true;
			}

			float stickX = e.GetAxisValue(Axis.X);								//AXIS_X			0
			// Android reports a stick pushed up as negative Y, so negating it makes up positive.
			float stickY = -e.GetAxisValue(Axis.Y);								//AXIS_Y			1
			float rightStickX = e.GetAxisValue(Axis.Z);							//AXIS_Z			11
			float rightStickY = -e.GetAxisValue(Axis.Rz);						//AXIS_RZ			14
			// Each trigger adds the dedicated trigger axis to the brake or gas axis, so a pad that
			// reports either one drives the trigger.
			float leftTrigger = e.GetAxisValue(Axis.Ltrigger) + e.GetAxisValue(Axis.Brake); 	//AXIS_LTRIGGER		17	//AXIS_BRAKE			23
			float rightTrigger = e.GetAxisValue(Axis.Rtrigger) + e.GetAxisValue(Axis.Gas); 	//AXIS_RTRIGGER		18	//AXIS_GAS			22

			// Apply thresholds
			if(stickX < 0.2f && stickX > -0.2f)
				stickX = 0;
			if(stickY < 0.2f && stickY > -0.2f)
				stickY = 0;
			if(rightStickX < 0.2f && rightStickX > -0.2f)
				rightStickX = 0;
			if(rightStickY < 0.2f && rightStickY > -0.2f)
				rightStickY = 0;
			if(leftTrigger < 0.2f)
				leftTrigger = 0;
			if(rightTrigger <  0.2f)
				rightTrigger = 0;

			// Set the data
			leftStickData.Position = new Point(stickX, stickY);
			rightStickData.Position = new Point(rightStickX, rightStickY);
			leftTriggerData.Value = leftTrigger;
			rightTriggerData.Value = rightTrigger;
			
			return true;
		}
		#endregion		
		
		#region Get
		/// <summary>
		/// Menu and Start both give Start, and Select and Back both give Back. Codes not listed
		/// give UNKNOWN, so triggers reach this class only as axes in OnGenericMotion.
		/// </summary>
		private GamePadButton GetGamePadbutton(Keycode keycode)
		{			
			GamePadButton foundGamePadButton = GamePadButton.UNKNOWN;
			switch(keycode)
			{
				// Buttons
				case Keycode.ButtonA :
					foundGamePadButton = GamePadButton.A;
					break;
				case Keycode.ButtonB :	
					foundGamePadButton = GamePadButton.B;
					break;
				case Keycode.ButtonX :	
					foundGamePadButton = GamePadButton.X;
					break;
				case Keycode.ButtonY :
					foundGamePadButton = GamePadButton.Y;
					break;
				case Keycode.ButtonR1 :	
					foundGamePadButton = GamePadButton.RightShoulder;
					break;
				case Keycode.ButtonL1 :	
					foundGamePadButton = GamePadButton.LeftShoulder;
					break;
				case Keycode.ButtonMenu :
				case Keycode.ButtonStart :	
					foundGamePadButton = GamePadButton.Start;
					break;
				// DPads
				case Keycode.DpadLeft :	
					foundGamePadButton = GamePadButton.DPadLeft;
					break;
				case Keycode.DpadRight :	
					foundGamePadButton = GamePadButton.DPadRight;
					break;
				case Keycode.DpadUp :	
					foundGamePadButton = GamePadButton.DPadUp;
					break;
				case Keycode.DpadDown:	
					foundGamePadButton = GamePadButton.DPadDown;
					break;
				// Special buttons
				case Keycode.ButtonThumbl :	
					foundGamePadButton = GamePadButton.LeftStick;
					break;	
				case Keycode.ButtonThumbr :
					foundGamePadButton = GamePadButton.RightStick;
					break;		
				case Keycode.ButtonSelect :
				case Keycode.Back :
					foundGamePadButton = GamePadButton.Back;
					break;		
			}
			
			return foundGamePadButton;

		}
		#endregion
		#endregion

		
	}
}
