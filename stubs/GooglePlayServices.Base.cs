// Stand-in for Xamarin.GooglePlayServices.Base/Basement (Android.Gms.Common,
// Android.Gms.Common.Apis): status codes and ApiException. This host has no Play services.
using System;
using Android.Content;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
		public const int ServiceVersionUpdateRequired = 2;
		public const int ServiceDisabled = 3;
		public const int SignInRequired = 4;
		public const int NetworkError = 7;
		public const int InternalError = 8;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		static readonly GoogleApiAvailability instance = new GoogleApiAvailability();

		public static GoogleApiAvailability Instance { get { return instance; } }

		/// <summary>
		/// Play services are not installed on this host.
		/// </summary>
		public int IsGooglePlayServicesAvailable(Context context)
		{
			// The context is ignored and the answer is fixed here; the real method checks the
			// installed Play services app and gives Success when it is usable.
			return ConnectionResult.ServiceMissing;
		}
	}
}

namespace Android.Gms.Common.Apis
{
	public static class CommonStatusCodes
	{
		public const int Success = 0;
		public const int SignInRequired = 4;
		public const int NetworkError = 7;
		public const int InternalError = 8;
		public const int DeveloperError = 10;
		public const int Error = 13;
		public const int Interrupted = 14;
		public const int Timeout = 15;
		public const int Canceled = 16;
	}

	public class ApiException : Java.Lang.Exception
	{
		public ApiException(int statusCode, string message) : base(statusCode + ": " + message)
		{
			StatusCode = statusCode;
		}

		public int StatusCode { get; private set; }
	}
}
