// Stand-in for Android.Nfc of Mono.Android: NDEF messages and records and the NFC adapter with
// its push (Android Beam) callbacks and foreground dispatch.
//
// Host side (what Android does when another device is held close):
// - NfcAdapter.GetDefaultAdapter(context) gives the device's adapter.
// - adapter.PerformPush(activity) is a push from the activity: it asks the activity's
//   ICreateNdefMessageCallback for the message, and once pushed tells its
//   IOnNdefPushCompleteCallback. It returns the message pushed (null when none was).
// - adapter.PerformDiscover(activity, message) is a message arriving: when the activity's
//   foreground dispatch has a filter for NDEF_DISCOVERED and the MIME type of the message's first
//   record, it returns the intent Android delivers to the activity; null otherwise.
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Nfc
{
	public class NdefRecord : Java.Lang.Object
	{
		public const short TnfMimeMedia = 2;

		readonly byte[] type;
		readonly byte[] id;
		readonly byte[] payload;

		public NdefRecord(short tnf, byte[] type, byte[] id, byte[] payload)
		{
			Tnf = tnf;
			this.type = type;
			this.id = id;
			this.payload = payload;
		}

		public short Tnf { get; private set; }

		public byte[] GetPayload()
		{
			return payload;
		}

		/// <summary>
		/// The MIME type of a MIME record, null for other records.
		/// </summary>
		public string ToMimeType()
		{
			return Tnf == TnfMimeMedia ? Encoding.ASCII.GetString(type).ToLowerInvariant() : null;
		}
	}

	public class NdefMessage : Java.Lang.Object, IParcelable
	{
		readonly NdefRecord[] records;

		public NdefMessage(NdefRecord[] records)
		{
			if (records == null || records.Length == 0)
			{
				throw new Java.Lang.IllegalArgumentException("must have at least one record");
			}
			this.records = records;
		}

		public NdefRecord[] GetRecords()
		{
			return records;
		}
	}

	public class NfcEvent : Java.Lang.Object
	{
		internal NfcEvent(NfcAdapter adapter)
		{
			NfcAdapter = adapter;
		}

		public NfcAdapter NfcAdapter { get; private set; }
	}

	public class NfcAdapter : Java.Lang.Object
	{
		public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
		public const string ExtraNdefMessages = "android.nfc.extra.NDEF_MESSAGES";

		static readonly NfcAdapter defaultAdapter = new NfcAdapter();

		readonly Dictionary<Activity, ICreateNdefMessageCallback> messageCallbacks =
			new Dictionary<Activity, ICreateNdefMessageCallback>();
		readonly Dictionary<Activity, IOnNdefPushCompleteCallback> completeCallbacks =
			new Dictionary<Activity, IOnNdefPushCompleteCallback>();
		readonly Dictionary<Activity, PendingIntent> dispatchIntents = new Dictionary<Activity, PendingIntent>();
		readonly Dictionary<Activity, IntentFilter[]> dispatchFilters = new Dictionary<Activity, IntentFilter[]>();

		NfcAdapter() { }

		public static NfcAdapter GetDefaultAdapter(Context context)
		{
			return defaultAdapter;
		}

		/// <summary>
		/// Sets (null: removes) the callback that makes the message to push from activity.
		/// </summary>
		public void SetNdefPushMessageCallback(ICreateNdefMessageCallback callback, Activity activity, params Activity[] activities)
		{
			Set(messageCallbacks, callback, activity);
		}

		public void SetOnNdefPushCompleteCallback(IOnNdefPushCompleteCallback callback, Activity activity, params Activity[] activities)
		{
			Set(completeCallbacks, callback, activity);
		}

		static void Set<T>(Dictionary<Activity, T> callbacks, T callback, Activity activity) where T : class
		{
			lock (callbacks)
			{
				if (callback == null)
				{
					callbacks.Remove(activity);
				}
				else
				{
					callbacks[activity] = callback;
				}
			}
		}

		public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists)
		{
			lock (dispatchIntents)
			{
				dispatchIntents[activity] = intent;
				dispatchFilters[activity] = filters;
			}
		}

		public void DisableForegroundDispatch(Activity activity)
		{
			lock (dispatchIntents)
			{
				dispatchIntents.Remove(activity);
				dispatchFilters.Remove(activity);
			}
		}

		/// <summary>
		/// Host side: a push from activity to a device held close (see the file comment).
		/// </summary>
		public NdefMessage PerformPush(Activity activity)
		{
			ICreateNdefMessageCallback create;
			IOnNdefPushCompleteCallback complete;
			lock (messageCallbacks)
			{
				messageCallbacks.TryGetValue(activity, out create);
			}
			lock (completeCallbacks)
			{
				completeCallbacks.TryGetValue(activity, out complete);
			}
			NdefMessage message = create == null ? null : create.CreateNdefMessage(new NfcEvent(this));
			if (message != null && complete != null)
			{
				complete.OnNdefPushComplete(new NfcEvent(this));
			}
			return message;
		}

		/// <summary>
		/// Host side: message arrives while activity is in front (see the file comment).
		/// </summary>
		public Intent PerformDiscover(Activity activity, NdefMessage message)
		{
			PendingIntent pendingIntent;
			IntentFilter[] filters;
			lock (dispatchIntents)
			{
				if (!dispatchIntents.TryGetValue(activity, out pendingIntent))
				{
					return null;
				}
				filters = dispatchFilters[activity];
			}
			string mimeType = message.GetRecords()[0].ToMimeType();
			foreach (IntentFilter filter in filters ?? new IntentFilter[0])
			{
				if (filter.HasAction(ActionNdefDiscovered) && filter.HasDataType(mimeType))
				{
					Intent intent = new Intent(ActionNdefDiscovered);
					intent.Component = pendingIntent.Intent.Component;
					intent.Type = mimeType;
					intent.PutExtra(ExtraNdefMessages, new IParcelable[] { message });
					return intent;
				}
			}
			return null;
		}

		public interface ICreateNdefMessageCallback : IJavaObject
		{
			NdefMessage CreateNdefMessage(NfcEvent e);
		}

		public interface IOnNdefPushCompleteCallback : IJavaObject
		{
			void OnNdefPushComplete(NfcEvent e);
		}
	}
}

namespace Android.Nfc.Tech
{
	/// <summary>
	/// The NDEF technology of a tag (android.nfc.tech.Ndef), named in tech lists.
	/// </summary>
	public sealed class Ndef : Java.Lang.Object
	{
		Ndef() { }
	}
}

namespace Android.Nfc.CardEmulators
{
	/// <summary>
	/// Card emulation of the adapter; this device emulates no card.
	/// </summary>
	public sealed class CardEmulation : Java.Lang.Object
	{
		CardEmulation() { }
	}
}
