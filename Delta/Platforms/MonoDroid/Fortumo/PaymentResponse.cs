using System;
using Android.Runtime;

namespace Delta.Platforms.MonoDroid.Fortumo
{
	/// <summary>
	/// The answer to a payment, a Java object of the Fortumo library that the runtime wraps when
	/// Fortumo.GetPaymentResponse returns it.
	/// </summary>
	[global::Android.Runtime.Register ("com/fortumo/android/PaymentResponse", DoNotGenerateAcw = true)]
	public class PaymentResponse : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/fortumo/android/PaymentResponse", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (PaymentResponse); }
		}

		protected PaymentResponse (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
