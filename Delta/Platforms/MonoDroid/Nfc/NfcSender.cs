using Android.App;
using Android.Nfc;

namespace Delta.Platforms.MonoDroid.Nfc
{
	/// <summary>
	/// Registers push callbacks so the activity can send an NDEF text message over NFC.
	/// </summary>
	public class NfcSender
	{
		private bool isEnabled;
		public bool AllowStateChange = true;
		public bool StateWanted;
		
		Activity activity;

		string mimeType;
		GetNdefString getStringCallback;
		PushComplete pushCompleteCallback;
		
		public NfcSender(Activity activity, string mimeType, GetNdefString getStringCallback, PushComplete pushCompleteCallback)
		{
			this.activity = activity;
			this.mimeType = mimeType;
			this.getStringCallback = getStringCallback;
			this.pushCompleteCallback = pushCompleteCallback;
		}
		
		
		public void Enable(NfcAdapter nfcAdapter, bool force)
		{
			// Repeat calls and a missing adapter are ignored before any state is recorded.
			if ((isEnabled) || (nfcAdapter == null))
			{
				return;
			}
			
			// Unforced calls store the desired state even when AllowStateChange blocks the actual
			// change.
			if (!force)
			{
				// not forced so save the state we wanted 
				StateWanted = true;
			}
			
			// if we're allowed to, or unless forced to, change the state
            if (AllowStateChange || force)
			{
				// New callback wrappers are created on every enable, each bound to this activity.
				nfcAdapter.SetNdefPushMessageCallback(new NdefMessageCallback(mimeType, getStringCallback), activity);
				nfcAdapter.SetOnNdefPushCompleteCallback(new NdefPushCompleteCallback(pushCompleteCallback), activity);
				
	            isEnabled = true;
			}
			else
			{
				// we won't bother to store the state not forced, we should have stored it earlier
            	// and whatever we last set to AllowStateChange should know what do do as well
			}
		}
		
		
		public void Disable(NfcAdapter nfcAdapter, bool force)
		{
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
					// Passing null unregisters both callbacks for the activity.
					nfcAdapter.SetNdefPushMessageCallback(null, activity);
					nfcAdapter.SetOnNdefPushCompleteCallback(null, activity);
            		isEnabled = false;
				}
			}
			else
			{
				// we won't bother to store the state not forced, we should have stored it earlier
            	// and whatever we last set to AllowStateChange should know what do do as well
			}
		}
	}
}
