/*
 * Adapts a PushComplete delegate to Android's NFC push-complete callback, calling it when a push
 * finishes and doing nothing when the delegate is null.
 */
using System;

using Android.Nfc;
using Android.Nfc.CardEmulators;

namespace Delta.Platforms.MonoDroid.Nfc
{
	public class NdefPushCompleteCallback : Java.Lang.Object, NfcAdapter.IOnNdefPushCompleteCallback
	{
		PushComplete pushCompleteCallback;
		
		public NdefPushCompleteCallback(PushComplete pushCompleteCallback)
		{
			this.pushCompleteCallback = pushCompleteCallback;
		}
		
		public void OnNdefPushComplete(NfcEvent e)
		{
			if (pushCompleteCallback!= null)
			{
				pushCompleteCallback();
			}
		}
	}
}
