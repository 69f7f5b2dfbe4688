/*
 * Wraps a Java payment-request class so managed code can call it through JNI, and so Java can call
 * back into managed overrides. Managed calls to ToIntent and B look up their Java method IDs on
 * first use, then call Java virtually or non-virtually depending on the instance's runtime type.
 * Java-to-managed calls go through delegates built lazily by the handler methods named in the
 * Register attributes. Those delegates run the n_ methods, which wrap the raw handles and dispatch
 * to the virtual members. All lookups share the class handle cached by class_ref.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Delta.Platforms.MonoDroid.Fortumo {
	[global::Android.Runtime.Register ("com/fortumo/android/PaymentRequest", DoNotGenerateAcw = true)]
	public class PaymentRequest : global::Java.Lang.Object {
		/// <summary>
		/// Filled by FindClass on the first read of class_ref and reused afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		static Delegate cb_B;
		/// <summary>
		/// Stays IntPtr.Zero until B first runs, then holds the cached method ID.
		/// </summary>
		static IntPtr id_b;
		static Delegate cb_toIntent_Landroid_content_Context_;
		static IntPtr id_toIntent_Landroid_content_Context_;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/fortumo/android/PaymentRequest", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (PaymentRequest); }
		}

		/// <summary>
		/// Wraps an existing Java reference; transfer states who owns that handle afterwards.
		/// </summary>
		protected PaymentRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		
		[global::Android.Runtime.Register ("toIntent", "(Landroid/content/Context;)Landroid/content/Intent;", "GetToIntent_Landroid_content_Context_Handler")]
		public virtual unsafe Android.Content.Intent ToIntent (Android.Content.Context p0)
		{
			if (id_toIntent_Landroid_content_Context_ == IntPtr.Zero)
				id_toIntent_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "toIntent", "(Landroid/content/Context;)Landroid/content/Intent;");
			try {
				// An exact PaymentRequest uses normal Java dispatch. A managed subclass calls the
				// Java implementation non-virtually, so a subclass override that calls base cannot
				// bounce back through Java into itself.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<Android.Content.Intent> (JNIEnv.CallObjectMethod  (Handle, id_toIntent_Landroid_content_Context_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);				else
					return global::Java.Lang.Object.GetObject<Android.Content.Intent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_toIntent_Landroid_content_Context_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);			} finally {
			}
		}
		
		[global::Android.Runtime.Register ("b", "()Ljava/lang/String;", "GetBHandler")]
		protected virtual string B ()
		{
			// Uses the same lookup and dispatch as ToIntent, then converts the returned Java
			// string and releases its local reference.
			if (id_b == IntPtr.Zero)
				id_b = JNIEnv.GetMethodID (class_ref, "b", "()Ljava/lang/String;");
			if (GetType () == ThresholdType)
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_b), JniHandleOwnership.TransferLocalRef);
			else
				return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_b), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate GetBHandler ()
		{
			// Built once and cached, so Java registration reuses a single delegate.
			if (cb_B == null)
				cb_B = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_B);
			return cb_B;
		}

		static IntPtr n_B (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer, because the Java caller still owns native__this.
			global::Delta.Platforms.MonoDroid.Fortumo.PaymentRequest __this = global::Java.Lang.Object.GetObject<global::Delta.Platforms.MonoDroid.Fortumo.PaymentRequest> (native__this, JniHandleOwnership.DoNotTransfer);
			// Returns a new Java string as a local reference to the caller.
			return JNIEnv.NewString (__this.B ());
		}

		static Delegate GetToIntent_Landroid_content_Context_Handler ()
		{
			if (cb_toIntent_Landroid_content_Context_ == null)
				cb_toIntent_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_ToIntent_Landroid_content_Context_);
			return cb_toIntent_Landroid_content_Context_;
		}

		static IntPtr n_ToIntent_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Delta.Platforms.MonoDroid.Fortumo.PaymentRequest __this = global::Java.Lang.Object.GetObject<global::Delta.Platforms.MonoDroid.Fortumo.PaymentRequest> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed Intent is handed back as a local JNI handle for the Java caller.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.ToIntent (p0));
			return __ret;
		}
		
	}
}
