/*
 * Polls a Java helper class through JNI for a 14-entry button array and a 6-entry axis array, and
 * turns them into gamepad data for MonoDroidGamePad. Initialize has to succeed before polling is
 * useful. After that, GetNativeEvents compares each button array with the one kept from the
 * previous poll and emits a press or release for every entry that changed. GetNaiveAxisData
 * overwrites the caller's stick and trigger data with dead-zoned values on every call. All Java
 * access goes through the one class handle looked up when the type is first used.
 */
using System;
using Delta.Utilities.Datatypes;
using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Android.Views;
using System.Collections.Generic;
using Android.Runtime;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Helpers;

namespace Delta.InputSystem.MonoDroid.Devices
{
	#region Native methods and handle events
	
	public class MogaGamePad
	{
		/// <summary>
		/// Dead zone shared by sticks and triggers: a stick axis inside (-0.2, 0.2) or a trigger
		/// below 0.2 becomes 0, and larger values pass through unscaled, e.g. 0.25 stays 0.25.
		/// </summary>
		const float SticksThreshold = 0.2f;
		/// <summary>
		/// Encoding of each entry in the Java button array: 0 is down and 1 is up; any value other
		/// than 0 is reported as RELEASED when it changes.
		/// </summary>
		const int GamePadButtonDown = 0;
		const int GamePadButtonUp = 1;
		const int NumGamepadButtons = 14;
		const int NumGamepadAxis = 6;
		
		private int[] lastGamePadButtonStates;
		private float[] lastGamePadAxisStates;
		/// <summary>
		/// Entry i of the Java button array maps to entry i here, so the Java side must fill the
		/// array in this order, e.g. index 4 is A and index 13 is Back.
		/// </summary>
		private GamePadButton[] GamePadIndexMapping = new GamePadButton[]
		{
			GamePadButton.DPadUp,
			GamePadButton.DPadDown,
			GamePadButton.DPadLeft,
			GamePadButton.DPadRight,
			GamePadButton.A,
			GamePadButton.B,
			GamePadButton.X,
			GamePadButton.Y,
			GamePadButton.LeftShoulder,
			GamePadButton.RightShoulder,
			GamePadButton.LeftTrigger,
			GamePadButton.RightTrigger,
			GamePadButton.Start,
			GamePadButton.Back,
		};
		
		static IntPtr mogaNativePtr = JNIEnv.FindClass ("delta/input/moga/MogaGamepadHelper");
		
				
		/// <summary>
		/// Every button starts as up and every axis at 0, so the first poll that reports a held
		/// button emits PRESSED for it.
		/// </summary>
		public MogaGamePad()
		{
			lastGamePadButtonStates = new int[NumGamepadButtons];
			for(int i = 0; i < NumGamepadButtons; i++)
			{
				lastGamePadButtonStates[i] = GamePadButtonUp;
			}
			
			lastGamePadAxisStates = new float[NumGamepadAxis];
			for(int i = 0; i < NumGamepadAxis; i++)
			{
				lastGamePadAxisStates[i] = 0;
			}
		}
		
		#region Public methods
		
		/// <summary>
		/// The short-circuit &amp;&amp; calls the native IsConnected only after the native
		/// Initialize returned true; the result is true only when both succeed.
		/// </summary>
		public bool Initialize()
		{
			bool couldInit = InitalizeNative() && IsConnectedNative();
			
			if(couldInit)
			{
				Log.Info("Moga pad connected!");
			}
			else
			{
				Log.Info("No Moga pad connected, using fallback");
			}
			
			return couldInit;
		}
		
		/// <summary>
		/// Adds one GamePadData for each button whose state differs from the last poll and sets
		/// hasData when it does, e.g. last[4] = 1 and current[4] = 0 give A PRESSED. A null array
		/// leaves the list, hasData and the stored states untouched.
		/// </summary>
		public void GetNativeEvents(ref List<GamePadData> nativeEvents, ref bool hasData)
		{
			int[] currentGamePadButtonStates = GetNativeKeyStates();
			if(currentGamePadButtonStates == null)
				return;
			
			for(int i = 0; i < NumGamepadButtons; i++)
			{
				if(lastGamePadButtonStates[i] != currentGamePadButtonStates[i])
				{
					hasData = true;
					nativeEvents.Add(new GamePadData(GamePadIndexMapping[i], currentGamePadButtonStates[i] == GamePadButtonDown ? InputState.PRESSED : InputState.RELEASED));
				}
			}
	
			// Keeps the native array as the previous state. If the Java call returned null, the
			// method has already returned before this line.
			lastGamePadButtonStates = currentGamePadButtonStates;
		}
		
		/// <summary>
		/// The Java array is read as left X, left Y, right X, right Y, left trigger, right trigger,
		/// and the Y values are negated as in MonoDroidGamePad.OnGenericMotion.
		/// </summary>
		public void GetNaiveAxisData(ref GamePadStickData leftStickData, ref GamePadStickData rightStickData, ref GamePadTriggerData leftTriggerData, ref GamePadTriggerData rightTriggerData)
		{
			// Get the values from Java
			float[] gamePadAxisValues = GetNativeAxisValues();
			// A missing array becomes six zeros, so the sticks centre and the triggers read 0
			// instead of keeping stale values.
			if(gamePadAxisValues == null)
				gamePadAxisValues = new float[NumGamepadAxis];
			float leftStickX = gamePadAxisValues[0];
			float leftStickY = -gamePadAxisValues[1];
			float rightStickX = gamePadAxisValues[2];
			float rightStickY = -gamePadAxisValues[3];
			float leftTrigger = gamePadAxisValues[4];
			float rightTrigger = gamePadAxisValues[5];
			
			// Apply thresholds
			if(leftStickX < SticksThreshold && leftStickX > -SticksThreshold)
				leftStickX = 0;
			if(leftStickY < SticksThreshold && leftStickY > -SticksThreshold)
				leftStickY = 0;
			if(rightStickX < SticksThreshold && rightStickX > -SticksThreshold)
				rightStickX = 0;
			if(rightStickY < SticksThreshold && rightStickY > -SticksThreshold)
				rightStickY = 0;
			if(leftTrigger < SticksThreshold)
				leftTrigger = 0;
			if(rightTrigger < SticksThreshold)
				rightTrigger = 0;
			
			// Set the data
			leftStickData.Position = new Point(leftStickX, leftStickY);
			rightStickData.Position = new Point(rightStickX, rightStickY);
			leftTriggerData.Value = leftTrigger;
			rightTriggerData.Value = rightTrigger;
		}

		#endregion
		
		
		#region Native methods

		private bool InitalizeNative()
		{
			IntPtr mID = JNIEnv.GetStaticMethodID(mogaNativePtr, "Initialize", "(Landroid/content/Context;)Z");
			JValue[] Params = new JValue[]{ new JValue(MonoDroidActivity.CurrentContext) };
			
			return JNIEnv.CallStaticBooleanMethod(mogaNativePtr, mID, Params);
		}
		
		private bool IsConnectedNative()
		{
			IntPtr mID = JNIEnv.GetStaticMethodID(mogaNativePtr, "IsConnected", "()Z");
			return JNIEnv.CallStaticBooleanMethod(mogaNativePtr, mID);
		}
		
		private int[] GetNativeKeyStates()
		{
			IntPtr mID = JNIEnv.GetStaticMethodID(mogaNativePtr, "GetAllControllerStates", "()Ljava/lang/Object;");
			
			var obj = JNIEnv.CallStaticObjectMethod(mogaNativePtr, mID);
			if(obj != IntPtr.Zero)
			{
				// The array is read into a managed array before DeleteLocalRef releases the Java
				// local reference, so the returned result outlives that reference.
				var result = JNIEnv.GetArray<int>(obj);
				
				JNIEnv.DeleteLocalRef(obj);
				
				return result;
			}
			
			return null;
		}
		
		private float[] GetNativeAxisValues()
		{
			IntPtr mID = JNIEnv.GetStaticMethodID(mogaNativePtr, "GetAllAxisValues", "()Ljava/lang/Object;");
			
			var obj = JNIEnv.CallStaticObjectMethod(mogaNativePtr, mID);
			if(obj != IntPtr.Zero)
			{
				var result = JNIEnv.GetArray<float>(obj);
				
				JNIEnv.DeleteLocalRef(obj);
				
				return result;
			}
			
			return null;
		}
		
		#endregion
	}
	#endregion
}
