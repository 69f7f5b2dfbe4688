// Stand-in for Android.Provider of Mono.Android: Settings and its Secure table, held by the
// ContentResolver. ANDROID_ID is made from the host's machine and user name, so it is stable for
// one host and differs between hosts.
using System;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
	public class Settings : Java.Lang.Object
	{
		public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
		public const string ActionSettings = "android.settings.SETTINGS";

		public class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";

			/// <summary>
			/// The value stored under name, null when there is none.
			/// </summary>
			public static string GetString(ContentResolver resolver, string name)
			{
				lock (resolver.SecureSettings)
				{
					string value;
					if (resolver.SecureSettings.TryGetValue(name, out value))
					{
						return value;
					}
				}
				return name == AndroidId ? HostAndroidId() : null;
			}

			public static bool PutString(ContentResolver resolver, string name, string value)
			{
				lock (resolver.SecureSettings)
				{
					resolver.SecureSettings[name] = value;
				}
				return true;
			}

			/// <summary>
			/// 64 bits as 16 hex digits, from a hash of the machine and user name.
			/// </summary>
			static string HostAndroidId()
			{
				using (SHA256 sha = SHA256.Create())
				{
					byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(
						System.Environment.MachineName + "/" + System.Environment.UserName));
					StringBuilder id = new StringBuilder();
					for (int i = 0; i < 8; i++)
					{
						id.Append(hash[i].ToString("x2"));
					}
					return id.ToString();
				}
			}
		}
	}
}
