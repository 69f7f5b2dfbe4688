// Stand-in for the C# port of Google's License Verification Library (LicenseVerificationLibrary,
// .Policy, .Obfuscator, .Util), in the modified form the project calls (callbacks get the signed
// data and signature). There is no store on this host: the licence server always refuses, so
// CheckAccess answers DontAllow(NotLicensed, null, null) and the policy records that answer.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using LicenseVerificationLibrary.Obfuscator;
using LicenseVerificationLibrary.Policy;

namespace LicenseVerificationLibrary
{
	/// <summary>
	/// Server answers, with the LVL's values.
	/// </summary>
	public enum PolicyServerResponse
	{
		Licensed = 256,
		Retry = 291,
		NotLicensed = 561,
	}

	public enum CallbackErrorCode
	{
		InvalidPackageName = 1,
		NonMatchingUid = 2,
		NotMarketManaged = 3,
		CheckInProgress = 4,
		InvalidPublicKey = 5,
		MissingPermission = 6,
	}

	public interface ILicenseCheckerCallback
	{
		void Allow(PolicyServerResponse reason, string signedData, string signature);
		void DontAllow(PolicyServerResponse reason, string signedData, string signature);
		void ApplicationError(CallbackErrorCode errorCode);
	}

	/// <summary>
	/// The fields of a server answer (none arrive here).
	/// </summary>
	public class ResponseData
	{
		public int ResponseCode;
		public int NonceId;
		public string PackageName;
		public string VersionCode;
		public string UserId;
		public long Timestamp;
		public string Extra;
	}

	public class LicenseChecker : Java.Lang.Object
	{
		readonly Context context;
		readonly IPolicy policy;
		readonly string encodedPublicKey;

		public LicenseChecker(Context context, IPolicy policy, string encodedPublicKey)
		{
			this.context = context;
			this.policy = policy;
			this.encodedPublicKey = encodedPublicKey;
		}

		/// <summary>
		/// Asks the licence server, which always refuses: the policy processes NotLicensed and
		/// the callback gets DontAllow(NotLicensed) with no signed data.
		/// </summary>
		public void CheckAccess(ILicenseCheckerCallback callback)
		{
			policy.ProcessServerResponse(PolicyServerResponse.NotLicensed, null);
			callback.DontAllow(PolicyServerResponse.NotLicensed, null, null);
		}

		public void OnDestroy()
		{
		}
	}
}

namespace LicenseVerificationLibrary.Policy
{
	public interface IPolicy
	{
		bool AllowAccess();
		void ProcessServerResponse(PolicyServerResponse response, ResponseData rawData);
	}

	/// <summary>
	/// Keeps the last server answer, obfuscated as the LVL stores it, and allows access only
	/// after a Licensed answer.
	/// </summary>
	public class ApkExpansionPolicy : IPolicy
	{
		const string LastResponseKey = "lastResponse";

		readonly IObfuscator obfuscator;
		readonly Dictionary<string, string> preferences = new Dictionary<string, string>();

		public ApkExpansionPolicy(Context context, IObfuscator obfuscator)
		{
			this.obfuscator = obfuscator;
		}

		public PolicyServerResponse LastResponse
		{
			get
			{
				string stored;
				if (!preferences.TryGetValue(LastResponseKey, out stored))
				{
					return PolicyServerResponse.Retry;
				}
				return (PolicyServerResponse)int.Parse(obfuscator.Unobfuscate(stored, LastResponseKey));
			}
		}

		/// <summary>
		/// Forgets the stored answer, so the next check asks the server.
		/// </summary>
		public void ResetPolicy()
		{
			preferences.Clear();
		}

		public void ProcessServerResponse(PolicyServerResponse response, ResponseData rawData)
		{
			preferences[LastResponseKey] = obfuscator.Obfuscate(((int)response).ToString(), LastResponseKey);
		}

		public bool AllowAccess()
		{
			return LastResponse == PolicyServerResponse.Licensed;
		}

		public int ExpansionUrlCount
		{
			get { return 0; }
		}
	}
}

namespace LicenseVerificationLibrary.Obfuscator
{
	public interface IObfuscator
	{
		string Obfuscate(string original, string key);
		string Unobfuscate(string obfuscated, string key);
	}

	public class ValidationException : Exception
	{
		public ValidationException(string message) : base(message) { }
	}

	/// <summary>
	/// AES/CBC with a key made (PBKDF2) from the app id, device id and salt, as the LVL's
	/// AESObfuscator; the stored text carries a header and the key, checked when read back.
	/// </summary>
	public class AesObfuscator : IObfuscator
	{
		const string Header = "com.android.vending.licensing.AESObfuscator-1|";
		static readonly byte[] Iv = { 16, 74, 71, 176, 32, 101, 209, 72, 117, 242, 0, 227, 70, 65, 244, 74 };

		readonly byte[] key;

		public AesObfuscator(byte[] salt, string applicationId, string deviceId)
		{
			key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(applicationId + deviceId), salt, 1024,
				HashAlgorithmName.SHA1, 32);
		}

		public string Obfuscate(string original, string key)
		{
			if (original == null)
			{
				return null;
			}
			using (Aes aes = Aes.Create())
			{
				aes.Key = this.key;
				byte[] plain = Encoding.UTF8.GetBytes(Header + key + original);
				return Util.Base64.Encode(aes.EncryptCbc(plain, Iv, PaddingMode.PKCS7));
			}
		}

		public string Unobfuscate(string obfuscated, string key)
		{
			if (obfuscated == null)
			{
				return null;
			}
			string plain;
			try
			{
				using (Aes aes = Aes.Create())
				{
					aes.Key = this.key;
					plain = Encoding.UTF8.GetString(aes.DecryptCbc(Util.Base64.Decode(obfuscated), Iv, PaddingMode.PKCS7));
				}
			}
			catch (Exception e)
			{
				throw new ValidationException(e.Message + ": " + obfuscated);
			}
			if (!plain.StartsWith(Header + key, StringComparison.Ordinal))
			{
				throw new ValidationException("Header not found (invalid data or key): " + obfuscated);
			}
			return plain.Substring(Header.Length + key.Length);
		}
	}
}

namespace LicenseVerificationLibrary.Util
{
	public static class Base64
	{
		public static string Encode(byte[] data)
		{
			return Convert.ToBase64String(data);
		}

		public static byte[] Decode(string text)
		{
			return Convert.FromBase64String(text);
		}
	}
}
