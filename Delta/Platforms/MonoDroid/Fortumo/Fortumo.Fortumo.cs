/*
 * Exposes the static methods of a Java class to managed code by calling them through JNI. Each
 * wrapper follows the same path. On first use it resolves the Java class through class_ref and
 * looks up the method ID by name and JNI descriptor, caching that ID in its own static field. It
 * then turns string arguments into Java local references, makes the static call, deletes those
 * references and converts the result. Object results are wrapped in managed types that take over
 * the returned local reference. There is no public constructor, so callers use the static methods.
 */
using System;
using Android.Runtime;

namespace Delta.Platforms.MonoDroid.Fortumo
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']"
	[global::Android.Runtime.Register ("com/fortumo/android/Fortumo", DoNotGenerateAcw=true)]
	public sealed class Fortumo : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/field[@name='MESSAGE_STATUS_BILLED']"
		[global::Android.Runtime.Register ("MESSAGE_STATUS_BILLED")]
		public const /*Int32*/ int MessageStatusBilled =  2;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/field[@name='MESSAGE_STATUS_FAILED']"
		[global::Android.Runtime.Register ("MESSAGE_STATUS_FAILED")]
		public const /*Int32*/ int MessageStatusFailed =  3;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/field[@name='MESSAGE_STATUS_NOT_SENT']"
		[global::Android.Runtime.Register ("MESSAGE_STATUS_NOT_SENT")]
		public const /*Int32*/ int MessageStatusNotSent =  0;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/field[@name='MESSAGE_STATUS_PENDING']"
		[global::Android.Runtime.Register ("MESSAGE_STATUS_PENDING")]
		public const /*Int32*/ int MessageStatusPending =  1;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/field[@name='MESSAGE_STATUS_USE_ALTERNATIVE_METHOD']"
		[global::Android.Runtime.Register ("MESSAGE_STATUS_USE_ALTERNATIVE_METHOD")]
		public const /*Int32*/ int MessageStatusUseAlternativeMethod =  4;
/// <summary>
/// Holds the Java class handle once it has been looked up; it stays IntPtr.Zero until class_ref is
/// first read. The new modifier hides a member of the same name on the base type.
/// </summary>
internal static new IntPtr java_class_handle;
internal static IntPtr class_ref {
	get {
		// The field is passed by reference so the lookup can store its result there for later
		// reads. Every wrapper below goes through this property before its call. The class name
		// uses slashes, as JNI class names do.
		return JNIEnv.FindClass ("com/fortumo/android/Fortumo", ref java_class_handle);
	}
}

/// <summary>
/// Tells the base Java.Lang.Object which Java class this binding stands for; it must agree with
/// ThresholdType below.
/// </summary>
protected override IntPtr ThresholdClass {
	get { return class_ref; }
}

/// <summary>
/// The managed counterpart of ThresholdClass; typeof keeps it in step if the class is renamed.
/// </summary>
protected override global::System.Type ThresholdType {
	get { return typeof (Fortumo); }
}

/// <summary>
/// Wraps a Java object that already exists; transfer says whether the wrapper takes over the given
/// reference or leaves it to the caller. As the only constructor, and internal, it keeps outside
/// code from creating instances.
/// </summary>
internal Fortumo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

/// <summary>
/// Method IDs are cached one per overload because a JNI ID belongs to one exact descriptor. Sharing
/// a field between overloads of the same name would call whichever one was looked up first.
/// </summary>
static IntPtr id_disablePaymentBroadcast_Landroid_content_Context_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='disablePaymentBroadcast' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
	[global::Android.Runtime.Register ("disablePaymentBroadcast", "(Landroid/content/Context;)V", "")]
	public static void DisablePaymentBroadcast (global::Android.Content.Context p0)
	{
		// IntPtr.Zero marks a method that has not been looked up yet, so GetStaticMethodID runs
		// only while the field is still zero. The descriptor (Landroid/content/Context;)V reads as
		// one Context argument and a void result.
		if (id_disablePaymentBroadcast_Landroid_content_Context_ == IntPtr.Zero)
			id_disablePaymentBroadcast_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "disablePaymentBroadcast", "(Landroid/content/Context;)V");
		// The Context is passed as a Java object reference through JValue; nothing comes back, so
		// nothing is converted.
		JNIEnv.CallStaticVoidMethod (class_ref, id_disablePaymentBroadcast_Landroid_content_Context_, new JValue (p0));
	}

	/// <summary>
	/// ID for the two-argument overload taking a Context and a String.
	/// </summary>
	static IntPtr id_enablePaymentBroadcast_Landroid_content_Context_Ljava_lang_String_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='enablePaymentBroadcast' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
	[global::Android.Runtime.Register ("enablePaymentBroadcast", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
	public static void EnablePaymentBroadcast (global::Android.Content.Context p0, string p1)
	{
		// In (Landroid/content/Context;Ljava/lang/String;)V there are two arguments, Context then
		// String, and a void result. The name and descriptor must match the Java method exactly or
		// the lookup fails.
		if (id_enablePaymentBroadcast_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
			id_enablePaymentBroadcast_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "enablePaymentBroadcast", "(Landroid/content/Context;Ljava/lang/String;)V");
		// A managed string cannot be handed to Java directly, so a new Java string is created as a
		// local reference for the call.
		IntPtr native_p1 = JNIEnv.NewString (p1);
		// Arguments are passed in descriptor order; swapping the two JValues would no longer match
		// the signature.
		JNIEnv.CallStaticVoidMethod (class_ref, id_enablePaymentBroadcast_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1));
		// Deleted only after the call returns, because Java reads the string during the call.
		// Without the delete, local references would build up until the native frame ends.
		JNIEnv.DeleteLocalRef (native_p1);
	}

	/// <summary>
	/// Cached ID for the Context, String overload returning int; the four-argument overload below
	/// keeps its own field.
	/// </summary>
	static IntPtr id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='getNonConsumablePaymentStatus' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
	[global::Android.Runtime.Register ("getNonConsumablePaymentStatus", "(Landroid/content/Context;Ljava/lang/String;)I", "")]
	public static int GetNonConsumablePaymentStatus (global::Android.Content.Context p0, string p1)
	{
		if (id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
			id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getNonConsumablePaymentStatus", "(Landroid/content/Context;Ljava/lang/String;)I");
		IntPtr native_p1 = JNIEnv.NewString (p1);
		// The int comes back exactly as Java returned it; no mapping or range check is done here.
		int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1));
		// The primitive result is already held in __ret, so the string reference can be released
		// before returning.
		JNIEnv.DeleteLocalRef (native_p1);
		return __ret;
	}

	/// <summary>
	/// Separate ID for the four-argument form, whose descriptor adds two more String parameters.
	/// </summary>
	static IntPtr id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='getNonConsumablePaymentStatus' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String']]"
	[global::Android.Runtime.Register ("getNonConsumablePaymentStatus", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)I", "")]
	public static int GetNonConsumablePaymentStatus (global::Android.Content.Context p0, string p1, string p2, string p3)
	{
		if (id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
			id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getNonConsumablePaymentStatus", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)I");
		// One Java string is created per managed string argument, in argument order, and each one
		// is deleted after the call.
		IntPtr native_p1 = JNIEnv.NewString (p1);
		IntPtr native_p2 = JNIEnv.NewString (p2);
		IntPtr native_p3 = JNIEnv.NewString (p3);
		// JValue order follows the descriptor: the Context, then the three strings.
		int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_getNonConsumablePaymentStatus_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_, new JValue (p0), new JValue (native_p1), new JValue (native_p2), new JValue (native_p3));
		// All three argument references are released, although only the int result survives the
		// call.
		JNIEnv.DeleteLocalRef (native_p1);
		JNIEnv.DeleteLocalRef (native_p2);
		JNIEnv.DeleteLocalRef (native_p3);
		return __ret;
	}

	/// <summary>
	/// ID for the overload taking a Context and a long; J is the JNI code for long.
	/// </summary>
	static IntPtr id_getPaymentResponse_Landroid_content_Context_J;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='getPaymentResponse' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='long']]"
	[global::Android.Runtime.Register ("getPaymentResponse", "(Landroid/content/Context;J)Lcom/fortumo/android/PaymentResponse;", "")]
	public static global::Delta.Platforms.MonoDroid.Fortumo.PaymentResponse GetPaymentResponse (global::Android.Content.Context p0, long p1)
	{
		// The descriptor ends in an object type rather than a primitive, so the call returns a
		// Java reference that must be wrapped.
		if (id_getPaymentResponse_Landroid_content_Context_J == IntPtr.Zero)
			id_getPaymentResponse_Landroid_content_Context_J = JNIEnv.GetStaticMethodID (class_ref, "getPaymentResponse", "(Landroid/content/Context;J)Lcom/fortumo/android/PaymentResponse;");
		// The long is passed as a JNI long through JValue. GetObject wraps the returned reference
		// in the managed PaymentResponse type, and TransferLocalRef hands the local reference to
		// that wrapper, so no DeleteLocalRef follows for the result.
		global::Delta.Platforms.MonoDroid.Fortumo.PaymentResponse __ret = global::Java.Lang.Object.GetObject<global::Delta.Platforms.MonoDroid.Fortumo.PaymentResponse> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getPaymentResponse_Landroid_content_Context_J, new JValue (p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
		return __ret;
	}

	/// <summary>
	/// ID for the one-argument history overload, whose descriptor returns a java.util.List.
	/// </summary>
	static IntPtr id_getPurchaseHistory_Landroid_content_Context_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='getPurchaseHistory' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
	[global::Android.Runtime.Register ("getPurchaseHistory", "(Landroid/content/Context;)Ljava/util/List;", "")]
	public static global::System.Collections.IList GetPurchaseHistory (global::Android.Content.Context p0)
	{
		// All three GetPurchaseHistory overloads share a Java name but differ in descriptor, so
		// each looks up and caches its own ID.
		if (id_getPurchaseHistory_Landroid_content_Context_ == IntPtr.Zero)
			id_getPurchaseHistory_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "getPurchaseHistory", "(Landroid/content/Context;)Ljava/util/List;");
		// JavaList.FromJniHandle presents the returned Java list as a non-generic IList.
		// TransferLocalRef gives that wrapper ownership of the returned local reference.
		global::System.Collections.IList __ret = global::Android.Runtime.JavaList.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_getPurchaseHistory_Landroid_content_Context_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
		return __ret;
	}

	static IntPtr id_getPurchaseHistory_Landroid_content_Context_I;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='getPurchaseHistory' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int']]"
	[global::Android.Runtime.Register ("getPurchaseHistory", "(Landroid/content/Context;I)Ljava/util/List;", "")]
	public static global::System.Collections.IList GetPurchaseHistory (global::Android.Content.Context p0, int p1)
	{
		if (id_getPurchaseHistory_Landroid_content_Context_I == IntPtr.Zero)
			id_getPurchaseHistory_Landroid_content_Context_I = JNIEnv.GetStaticMethodID (class_ref, "getPurchaseHistory", "(Landroid/content/Context;I)Ljava/util/List;");
		// The int goes straight into a JValue as a JNI int. No strings are converted, so nothing
		// needs deleting afterwards.
		global::System.Collections.IList __ret = global::Android.Runtime.JavaList.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_getPurchaseHistory_Landroid_content_Context_I, new JValue (p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
		return __ret;
	}

	/// <summary>
	/// ID for the four-argument history overload: a Context, two strings, then an int.
	/// </summary>
	static IntPtr id_getPurchaseHistory_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_I;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='getPurchaseHistory' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='int']]"
	[global::Android.Runtime.Register ("getPurchaseHistory", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;I)Ljava/util/List;", "")]
	public static global::System.Collections.IList GetPurchaseHistory (global::Android.Content.Context p0, string p1, string p2, int p3)
	{
		if (id_getPurchaseHistory_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_I == IntPtr.Zero)
			id_getPurchaseHistory_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_I = JNIEnv.GetStaticMethodID (class_ref, "getPurchaseHistory", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;I)Ljava/util/List;");
		// Only the two string arguments need Java copies. The Context is already a Java object,
		// and the int is a primitive.
		IntPtr native_p1 = JNIEnv.NewString (p1);
		IntPtr native_p2 = JNIEnv.NewString (p2);
		// The list wrapper is built from the returned reference before the argument strings are
		// deleted below.
		global::System.Collections.IList __ret = global::Android.Runtime.JavaList.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_getPurchaseHistory_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_I, new JValue (p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
		// Only the two strings created above are released; the result reference now belongs to the
		// list wrapper.
		JNIEnv.DeleteLocalRef (native_p1);
		JNIEnv.DeleteLocalRef (native_p2);
		return __ret;
	}

	/// <summary>
	/// ID for the query returning a boolean, marked Z in the descriptor.
	/// </summary>
	static IntPtr id_isPaymentBroadcastEnabled_Landroid_content_Context_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='isPaymentBroadcastEnabled' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
	[global::Android.Runtime.Register ("isPaymentBroadcastEnabled", "(Landroid/content/Context;)Z", "")]
	public static bool IsPaymentBroadcastEnabled (global::Android.Content.Context p0)
	{
		if (id_isPaymentBroadcastEnabled_Landroid_content_Context_ == IntPtr.Zero)
			id_isPaymentBroadcastEnabled_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "isPaymentBroadcastEnabled", "(Landroid/content/Context;)Z");
		// CallStaticBooleanMethod matches the Z return type, and the value is returned unchanged.
		bool __ret = JNIEnv.CallStaticBooleanMethod (class_ref, id_isPaymentBroadcastEnabled_Landroid_content_Context_, new JValue (p0));
		return __ret;
	}

	/// <summary>
	/// ID for the one-argument isSupportedOperator overload.
	/// </summary>
	static IntPtr id_isSupportedOperator_Landroid_content_Context_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='isSupportedOperator' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
	[global::Android.Runtime.Register ("isSupportedOperator", "(Landroid/content/Context;)Z", "")]
	public static bool IsSupportedOperator (global::Android.Content.Context p0)
	{
		// Each of the three isSupportedOperator overloads keeps its own cached ID, since their
		// descriptors differ in their parameters.
		if (id_isSupportedOperator_Landroid_content_Context_ == IntPtr.Zero)
			id_isSupportedOperator_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "isSupportedOperator", "(Landroid/content/Context;)Z");
		bool __ret = JNIEnv.CallStaticBooleanMethod (class_ref, id_isSupportedOperator_Landroid_content_Context_, new JValue (p0));
		return __ret;
	}

	/// <summary>
	/// ID for the overload taking a Context and two strings.
	/// </summary>
	static IntPtr id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='isSupportedOperator' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
	[global::Android.Runtime.Register ("isSupportedOperator", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)Z", "")]
	public static bool IsSupportedOperator (global::Android.Content.Context p0, string p1, string p2)
	{
		if (id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
			id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "isSupportedOperator", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)Z");
		// Java copies of the two strings are made here, and both are deleted once the boolean has
		// been read.
		IntPtr native_p1 = JNIEnv.NewString (p1);
		IntPtr native_p2 = JNIEnv.NewString (p2);
		// The boolean is held in __ret before the string references are released below.
		bool __ret = JNIEnv.CallStaticBooleanMethod (class_ref, id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_, new JValue (p0), new JValue (native_p1), new JValue (native_p2));
		JNIEnv.DeleteLocalRef (native_p1);
		JNIEnv.DeleteLocalRef (native_p2);
		return __ret;
	}

	/// <summary>
	/// ID for the overload that adds a long, marked J after the two strings.
	/// </summary>
	static IntPtr id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_J;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='isSupportedOperator' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='long']]"
	[global::Android.Runtime.Register ("isSupportedOperator", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;J)Z", "")]
	public static bool IsSupportedOperator (global::Android.Content.Context p0, string p1, string p2, long p3)
	{
		if (id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_J == IntPtr.Zero)
			id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_J = JNIEnv.GetStaticMethodID (class_ref, "isSupportedOperator", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;J)Z");
		// Only the two strings need Java copies; the long is passed as a primitive.
		IntPtr native_p1 = JNIEnv.NewString (p1);
		IntPtr native_p2 = JNIEnv.NewString (p2);
		// The long travels as a fourth JValue, matching the J at the end of the parameter list.
		bool __ret = JNIEnv.CallStaticBooleanMethod (class_ref, id_isSupportedOperator_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_J, new JValue (p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3));
		JNIEnv.DeleteLocalRef (native_p1);
		JNIEnv.DeleteLocalRef (native_p2);
		return __ret;
	}

	/// <summary>
	/// ID for the only wrapper here without a Context parameter; Z is the JNI boolean.
	/// </summary>
	static IntPtr id_setLoggingEnabled_Z;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='setLoggingEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
	[global::Android.Runtime.Register ("setLoggingEnabled", "(Z)V", "")]
	public static void SetLoggingEnabled (bool p0)
	{
		if (id_setLoggingEnabled_Z == IntPtr.Zero)
			id_setLoggingEnabled_Z = JNIEnv.GetStaticMethodID (class_ref, "setLoggingEnabled", "(Z)V");
		// The managed bool is passed as a JNI boolean through JValue. class_ref is still resolved
		// first, since static calls are made on the class.
		JNIEnv.CallStaticVoidMethod (class_ref, id_setLoggingEnabled_Z, new JValue (p0));
	}

	/// <summary>
	/// ID for the setter taking a Context and a String.
	/// </summary>
	static IntPtr id_setResourcePath_Landroid_content_Context_Ljava_lang_String_;
	// Metadata.xml XPath method reference: path="/api/package[@name='com.fortumo.android']/class[@name='Fortumo']/method[@name='setResourcePath' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
	[global::Android.Runtime.Register ("setResourcePath", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
	public static void SetResourcePath (global::Android.Content.Context p0, string p1)
	{
		if (id_setResourcePath_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
			id_setResourcePath_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "setResourcePath", "(Landroid/content/Context;Ljava/lang/String;)V");
		// The path string becomes a Java local reference for the duration of the call.
		IntPtr native_p1 = JNIEnv.NewString (p1);
		JNIEnv.CallStaticVoidMethod (class_ref, id_setResourcePath_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1));
		// Released after the call, as in the other wrappers that take strings, so local references
		// do not build up.
		JNIEnv.DeleteLocalRef (native_p1);
	}

}
}
