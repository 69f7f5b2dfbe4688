/*
 * Reporting on this platform writes only the message, prefixed with SendReport, to the log through
 * Log.Info.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Delta.Utilities.Helpers;
using Delta.Utilities.Helpers.Networking;
using Android.Content;
using Android.Net;
using Android.Provider;

namespace Delta.Platforms.MonoDroid
{
	public partial class MonoDroidActivity
	{
		public void SendReport(string msg, NetworkErrorData errorData, string[] attachementFilePath)
		{
			Log.Info("SendReport " + msg);
        }
    }
}
