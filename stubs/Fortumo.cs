// Stand-in for the Fortumo Android SDK (carrier billing): the Java classes
// com.fortumo.android.Fortumo, PaymentRequest and PaymentResponse, reached through JNIEnv by the
// project's binding. There is no mobile operator here: no operator is supported and nothing is
// paid, so payment status is MESSAGE_STATUS_NOT_SENT, unless a test's own call records a payment.
//
// Host side:
// - Fortumo.SetPaid(serviceId, productName) records a billed payment (a test's own call only).
// - PaymentRequest.New(serviceId, appSecret, productName, displayString, consumable) makes a
//   payment request, as the SDK's PaymentRequestBuilder does, and gives its JNI handle.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Com.Fortumo.Android
{
	[Register("com/fortumo/android/Fortumo")]
	public static class Fortumo
	{
		public const int MessageStatusNotSent = 0;
		public const int MessageStatusBilled = 2;

		static readonly List<PaymentResponse> payments = new List<PaymentResponse>();
		static string broadcastPermission;

		public static bool LoggingEnabled { get; private set; }
		public static string ResourcePath { get; private set; }

		/// <summary>
		/// Host side: records a billed payment of the product.
		/// </summary>
		public static void SetPaid(string serviceId, string productName)
		{
			lock (payments)
			{
				payments.Add(new PaymentResponse(serviceId, productName, payments.Count + 1));
			}
		}

		[Register("enablePaymentBroadcast", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static void EnablePaymentBroadcast(Context context, string permission)
		{
			broadcastPermission = permission;
		}

		[Register("disablePaymentBroadcast", "(Landroid/content/Context;)V", "")]
		public static void DisablePaymentBroadcast(Context context)
		{
			broadcastPermission = null;
		}

		[Register("isPaymentBroadcastEnabled", "(Landroid/content/Context;)Z", "")]
		public static bool IsPaymentBroadcastEnabled(Context context)
		{
			return broadcastPermission != null;
		}

		[Register("getNonConsumablePaymentStatus", "(Landroid/content/Context;Ljava/lang/String;)I", "")]
		public static int GetNonConsumablePaymentStatus(Context context, string productName)
		{
			return Find(null, productName, 0) != null ? MessageStatusBilled : MessageStatusNotSent;
		}

		[Register("getNonConsumablePaymentStatus", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)I", "")]
		public static int GetNonConsumablePaymentStatus(Context context, string serviceId, string appSecret, string productName)
		{
			return Find(serviceId, productName, 0) != null ? MessageStatusBilled : MessageStatusNotSent;
		}

		[Register("getPaymentResponse", "(Landroid/content/Context;J)Lcom/fortumo/android/PaymentResponse;", "")]
		public static PaymentResponse GetPaymentResponse(Context context, long messageId)
		{
			return Find(null, null, messageId);
		}

		[Register("getPurchaseHistory", "(Landroid/content/Context;)Ljava/util/List;", "")]
		public static JavaList GetPurchaseHistory(Context context)
		{
			return History(null, int.MaxValue);
		}

		[Register("getPurchaseHistory", "(Landroid/content/Context;I)Ljava/util/List;", "")]
		public static JavaList GetPurchaseHistory(Context context, int maxRecords)
		{
			return History(null, maxRecords);
		}

		[Register("getPurchaseHistory", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;I)Ljava/util/List;", "")]
		public static JavaList GetPurchaseHistory(Context context, string serviceId, string appSecret, int maxRecords)
		{
			return History(serviceId, maxRecords);
		}

		/// <summary>
		/// Whether the SIM's operator bills through Fortumo: there is no SIM here.
		/// </summary>
		[Register("isSupportedOperator", "(Landroid/content/Context;)Z", "")]
		public static bool IsSupportedOperator(Context context)
		{
			return false;
		}

		[Register("isSupportedOperator", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)Z", "")]
		public static bool IsSupportedOperator(Context context, string serviceId, string appSecret)
		{
			return IsSupportedOperator(context);
		}

		[Register("isSupportedOperator", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;J)Z", "")]
		public static bool IsSupportedOperator(Context context, string serviceId, string appSecret, long timeout)
		{
			return IsSupportedOperator(context);
		}

		[Register("setLoggingEnabled", "(Z)V", "")]
		public static void SetLoggingEnabled(bool enabled)
		{
			LoggingEnabled = enabled;
		}

		[Register("setResourcePath", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static void SetResourcePath(Context context, string path)
		{
			ResourcePath = path;
		}

		/// <summary>
		/// The payment matching the service (null: any), product (null: any) and message id (0:
		/// any), null when there is none.
		/// </summary>
		static PaymentResponse Find(string serviceId, string productName, long messageId)
		{
			lock (payments)
			{
				return payments.Find(payment => (serviceId == null || payment.ServiceId == serviceId) &&
					(productName == null || payment.ProductName == productName) &&
					(messageId == 0 || payment.MessageId == messageId));
			}
		}

		static JavaList History(string serviceId, int maxRecords)
		{
			JavaList history = new JavaList();
			lock (payments)
			{
				foreach (PaymentResponse payment in payments)
				{
					if (history.Count < maxRecords && (serviceId == null || payment.ServiceId == serviceId))
					{
						history.Add(payment);
					}
				}
			}
			return history;
		}
	}

	[Register("com/fortumo/android/PaymentResponse")]
	public sealed class PaymentResponse
	{
		internal PaymentResponse(string serviceId, string productName, long messageId)
		{
			ServiceId = serviceId;
			ProductName = productName;
			MessageId = messageId;
		}

		public string ServiceId { get; private set; }
		public string ProductName { get; private set; }
		public long MessageId { get; private set; }
	}

	[Register("com/fortumo/android/PaymentRequest")]
	public sealed class PaymentRequest
	{
		PaymentRequest(string serviceId, string appSecret, string productName, string displayString, bool consumable)
		{
			ServiceId = serviceId;
			AppSecret = appSecret;
			ProductName = productName;
			DisplayString = displayString;
			Consumable = consumable;
		}

		public string ServiceId { get; private set; }
		public string AppSecret { get; private set; }
		public string ProductName { get; private set; }
		public string DisplayString { get; private set; }
		public bool Consumable { get; private set; }

		/// <summary>
		/// Host side: a new payment request, as its JNI handle.
		/// </summary>
		public static IntPtr New(string serviceId, string appSecret, string productName, string displayString, bool consumable)
		{
			return JNIEnv.NewJavaObject(new PaymentRequest(serviceId, appSecret, productName, displayString, consumable));
		}

		/// <summary>
		/// The intent that opens Fortumo's payment screen for this request.
		/// </summary>
		[Register("toIntent", "(Landroid/content/Context;)Landroid/content/Intent;", "")]
		public Intent ToIntent(Context context)
		{
			return new Intent(context, typeof(FortumoActivity))
				.PutExtra("serviceId", ServiceId)
				.PutExtra("appSecret", AppSecret)
				.PutExtra("productName", ProductName)
				.PutExtra("displayString", DisplayString)
				.PutExtra("consumable", Consumable);
		}
	}

	/// <summary>
	/// Fortumo's payment screen.
	/// </summary>
	public class FortumoActivity : global::Android.App.Activity
	{
	}
}
