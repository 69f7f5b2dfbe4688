using System;
using System.Text;

using Android.Nfc;
using Android.Nfc.CardEmulators;
using Android.Util;

namespace Delta.Platforms.MonoDroid.Nfc
{
	/// <summary>
	/// Builds the outgoing NDEF message each time Android asks for one to push.
	/// </summary>
	public class NdefMessageCallback : Java.Lang.Object, NfcAdapter.ICreateNdefMessageCallback
	{
		string mimeType;
		GetNdefString getStringCallback;
		
		public NdefMessageCallback(string mimeType, GetNdefString getStringCallback)
		{
			this.mimeType = mimeType;
			this.getStringCallback = getStringCallback;
		}
		
		public NdefMessage CreateNdefMessage(NfcEvent e)
		{
			// Ask the sending object what should the message be.
			var text = "";
			if (getStringCallback != null)
			{
				// Without a callback the message carries an empty payload.
				text = getStringCallback();
			}
			
			Log.Info("NFC", "#### CreateNdefMessage: " + text);
			
			// One MIME record with an empty ID; the type is ASCII and the text payload UTF-8.
			var msg = new NdefMessage(new[] {
				// A record containing the text to be sent over.
				new NdefRecord(NdefRecord.TnfMimeMedia, Encoding.ASCII.GetBytes(mimeType), new byte[] { }, Encoding.UTF8.GetBytes(text)) 
			});
			
			return msg;
		}
	}
}
