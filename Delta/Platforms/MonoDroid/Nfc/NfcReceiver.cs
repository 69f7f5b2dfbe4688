using System;
using System.Text;

using Android.App;
using Android.OS;
using Android.Util;
using Android.Nfc;
using Android.Nfc.Tech;
using Android.Content;

namespace Delta.Platforms.MonoDroid.Nfc
{
	/// <summary>
	/// Receives NDEF messages of one MIME type through foreground dispatch on the given activity.
	/// </summary>
	public class NfcReceiver
	{
		private bool isEnabled;
		public bool AllowStateChange = true;
		public bool StateWanted;
		
		Activity activity;
		
		PendingIntent pendingIntent;
		IntentFilter[] intentFiltersArray;
		string[][] techListsArray;
		
		MessageReveived messageReceivedCallback;
		
		public NfcReceiver(Activity activity, string intentMimeType, MessageReveived messageReceivedCallback)
		{
			this.activity = activity;
			this.messageReceivedCallback = messageReceivedCallback;
			
			// Relaunches this same activity class so the tag intent is delivered back to it.
			pendingIntent = PendingIntent.GetActivity(activity, 0, 
			                                          new Intent(activity, activity.GetType()).AddFlags(ActivityFlags.NewTask), 0);
			
			// Intent filters for exiting applications
			var ndefIntentFilter = new IntentFilter(NfcAdapter.ActionNdefDiscovered);
			// Only NDEF messages of this MIME type are dispatched to the activity.
			ndefIntentFilter.AddDataType(intentMimeType);
			
			intentFiltersArray = new[] { ndefIntentFilter };
			
			techListsArray = new[] { new[] { "android.nfc.tech.Ndef" } };
		}
		
		public void Enable(NfcAdapter nfcAdapter, bool force)
		{
			// Enabling twice or without an adapter does nothing, so StateWanted is not updated
			// either.
			if ((isEnabled) || (nfcAdapter == null))
			{
				return;
			}
			
			// Only unforced calls record the wanted state, so a forced change can later be undone
			// back to it.
			if (!force)
			{
				// not forced so save the state we wanted 
				StateWanted = true;
			}
			
			// if we're allowed to, or unless forced to, change the state
            if (AllowStateChange || force)
			{
				if (nfcAdapter != null)
				{
					nfcAdapter.EnableForegroundDispatch(activity, pendingIntent, intentFiltersArray, techListsArray);
					isEnabled = true;
					Log.Info("NFC", "#### Receiver enabled");
				}
			}
			else
			{
				// we won't bother to store the state not forced, we should have stored it earlier
            	// and whatever we last set to AllowStateChange should know what do do as well
			}
		}
		
		public void Disable(NfcAdapter nfcAdapter, bool force)
		{
			// Disabling when already off does nothing, including leaving StateWanted unchanged.
			if ((!isEnabled) || (nfcAdapter == null))
			{
				return;
			}
			
			if (!force)
			{
				// not forced so save the state we wanted 
				StateWanted = false;
			}
			
			// if we're allowed to, or unless forced to, change the state
			if (AllowStateChange || force)
			{
				if (nfcAdapter != null)
				{
					nfcAdapter.DisableForegroundDispatch(activity);
					isEnabled = false;
					Log.Info("NFC", "#### Receiver disabled");
				}
			}
			else
			{
				// we won't bother to store the state not forced, we should have stored it earlier
            	// and whatever we last set to AllowStateChange should know what do do as well
			}
		}
		
		
		public void CheckAndProcess(Intent intent)
		{
			// Any other intent action is ignored.
			if (!NfcAdapter.ActionNdefDiscovered.Equals(intent.Action))
			{
				return;
			}
			
			IParcelable[] rawMsgs = intent.GetParcelableArrayExtra(NfcAdapter.ExtraNdefMessages);
			if ((rawMsgs == null) || (rawMsgs.Length <= 0))
			{
				Log.Info("NFCTest", "#### PROCESS INTENT: No extra Ndef messages?");
				return;
			}
			
			
			// Only the first message and its first record are read; further ones are ignored.
			var message = (NdefMessage)rawMsgs[0];
			
			var records = message.GetRecords();
			
			string text = "";
			// A message with no records still fires the callback, with an empty string.
			if (records.Length >= 1)
			{
				text = Encoding.UTF8.GetString(records[0].GetPayload());
				
				Log.Info("NFCTest", "#### NFC Message: " + text);
			}
			
			if (messageReceivedCallback != null)
			{
				messageReceivedCallback(text);
			}
			
		}
	}
}
