/*
 * Wraps a Java delta/input/helper/NativeTouchData object through its JNI handle and reads its
 * public fields (pointer id, x and y position, event time, history size and action) from the Java
 * object on every property get. Each field ID is looked up on first access and cached in a static
 * field shared by all instances, so later reads need one JNI field call. Dispose does nothing; the
 * handle is released through NativeHelper.FreeNativeResource.
 */
using System;

using Android.Runtime;

namespace Delta.Platforms.MonoDroid
{
	[Register("delta/input/helper/NativeTouchData")]
	public sealed class NativeTouchData : IJavaObject, IDisposable
	{
		static IntPtr pointerIdFieldId;
		
		// instance fields
		[Register("PointerId")]
		public int PointerId
		{
			get
			{
				if (pointerIdFieldId == IntPtr.Zero)
					pointerIdFieldId = JNIEnv.GetFieldID(class_ref, "PointerId", "I");

				// The JNI type signature "I" is a Java int; "F" below is float and "J" is long.
				return JNIEnv.GetIntField(Handle, pointerIdFieldId);
			}
		}

		static IntPtr xPosFieldId;

		[Register("XPos")]
		public float XPos
		{
			get
			{
				if (xPosFieldId == IntPtr.Zero)
					xPosFieldId = JNIEnv.GetFieldID(class_ref, "XPos", "F");

				return JNIEnv.GetFloatField(Handle, xPosFieldId);
			}
		}

		static IntPtr yPosFieldId;

		[Register("YPos")]
		public float YPos
		{
			get
			{
				if (yPosFieldId == IntPtr.Zero)
					yPosFieldId = JNIEnv.GetFieldID(class_ref, "YPos", "F");

				return JNIEnv.GetFloatField(Handle, yPosFieldId);
			}
		}

		static IntPtr eventTimeFieldId;

		[Register("EventTime")]
		public long EventTime
		{
			get
			{
				if (eventTimeFieldId == IntPtr.Zero)
					eventTimeFieldId = JNIEnv.GetFieldID(class_ref, "EventTime", "J");

				return JNIEnv.GetLongField(Handle, eventTimeFieldId);
			}
		}

		static IntPtr historySizeFieldId;

		[Register("HistorySize")]
		public int HistorySize
		{
			get
			{
				if (historySizeFieldId == IntPtr.Zero)
					historySizeFieldId = JNIEnv.GetFieldID(class_ref, "HistorySize", "I");

				return JNIEnv.GetIntField(Handle, historySizeFieldId);
			}
		}

		static IntPtr motionEventActionFieldId;
		[Register("MotionEventAction")]
		public int MotionEventAction
		{
			get
			{
				if (motionEventActionFieldId == IntPtr.Zero)
					motionEventActionFieldId = JNIEnv.GetFieldID(class_ref, "MotionEventAction", "I");

				return JNIEnv.GetIntField(Handle, motionEventActionFieldId);
			}
		}

		public NativeTouchData(IntPtr doNotUse)
		{
			this.Handle = doNotUse;
		}
		
		public IntPtr Handle 
		{ 
			get; 
			set; 
		}
		
		public void Dispose()
		{
			
		}

		/// <summary>
		/// Resolved once when the type is initialized; every field ID lookup above depends on it.
		/// </summary>
		internal static IntPtr class_ref = JNIEnv.FindClass("delta/input/helper/NativeTouchData"); 
	}
}
