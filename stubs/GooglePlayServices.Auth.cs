// Stand-in for Xamarin.GooglePlayServices.Auth (Android.Gms.Auth.Api.SignIn). Sign-in signs
// nobody in: SilentSignIn fails (SIGN_IN_REQUIRED) and GetSignedInAccountFromIntent fails, unless
// a test has set GoogleSignIn.TestAccount, the account the user signs in with, which both then
// give back.
using System;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;

namespace Android.Gms.Auth.Api.SignIn
{
	public class GoogleSignIn : Java.Lang.Object
	{
		/// <summary>
		/// Set only by tests: the account a user signs in with (on the sign-in screen, or silently
		/// as one signed in before). Null (the default) means nobody signs in.
		/// </summary>
		public static GoogleSignInAccount TestAccount { get; set; }

		public static GoogleSignInClient GetClient(Activity activity, GoogleSignInOptions options)
		{
			return new GoogleSignInClient(activity, options);
		}

		public static GoogleSignInClient GetClient(Context context, GoogleSignInOptions options)
		{
			return new GoogleSignInClient(context, options);
		}

		/// <summary>
		/// The account from the sign-in screen's result: TestAccount when a test set one, else a
		/// failed task (the user did not sign in).
		/// </summary>
		public static Task GetSignedInAccountFromIntent(Intent data)
		{
			GoogleSignInAccount account = TestAccount;
			if (data != null && account != null)
			{
				return Task.FromResult(account);
			}
			return Task.FromException(new ApiException(GoogleSignInStatusCodes.SignInCancelled, "Sign in cancelled"));
		}

		public static GoogleSignInAccount GetLastSignedInAccount(Context context)
		{
			return null;
		}
	}

	public static class GoogleSignInStatusCodes
	{
		public const int SignInFailed = 12500;
		public const int SignInCancelled = 12501;
		public const int SignInCurrentlyInProgress = 12502;
	}

	public class GoogleSignInAccount : Java.Lang.Object
	{
		public GoogleSignInAccount(string id, string idToken, string displayName, string givenName, string email)
		{
			Id = id;
			IdToken = idToken;
			DisplayName = displayName;
			GivenName = givenName;
			Email = email;
		}

		public string Id { get; private set; }
		public string IdToken { get; private set; }
		public string DisplayName { get; private set; }
		public string GivenName { get; private set; }
		public string Email { get; private set; }
	}

	public class GoogleSignInClient : Java.Lang.Object
	{
		public const string SignInAction = "com.google.android.gms.auth.GOOGLE_SIGN_IN";

		internal GoogleSignInClient(Context context, GoogleSignInOptions options)
		{
			Context = context;
			Options = options;
		}

		public Context Context { get; private set; }
		public GoogleSignInOptions Options { get; private set; }

		/// <summary>
		/// The intent that opens the sign-in screen.
		/// </summary>
		public Intent SignInIntent
		{
			get
			{
				Intent intent = new Intent(SignInAction);
				if (Options != null && Options.ServerClientId != null)
				{
					intent.PutExtra("serverClientId", Options.ServerClientId);
				}
				return intent;
			}
		}

		/// <summary>
		/// The account of GoogleSignIn.TestAccount; without one this fails with SIGN_IN_REQUIRED.
		/// </summary>
		public Task SilentSignIn()
		{
			GoogleSignInAccount account = GoogleSignIn.TestAccount;
			if (account != null)
			{
				return Task.FromResult(account);
			}
			return Task.FromException(new ApiException(CommonStatusCodes.SignInRequired, "Sign in required"));
		}

		public Task SignOut()
		{
			return Task.FromResult(null);
		}
	}

	public class GoogleSignInOptions : Java.Lang.Object
	{
		GoogleSignInOptions() { }

		GoogleSignInOptions(GoogleSignInOptions other)
		{
			ServerClientId = other.ServerClientId;
			IdRequested = other.IdRequested;
			EmailRequested = other.EmailRequested;
			ProfileRequested = other.ProfileRequested;
		}

		public static GoogleSignInOptions DefaultSignIn
		{
			get { return new GoogleSignInOptions { IdRequested = true, ProfileRequested = true }; }
		}

		public static GoogleSignInOptions DefaultGamesSignIn
		{
			get { return new GoogleSignInOptions(); }
		}

		/// <summary>
		/// The OAuth client an id token is asked for, null when none is.
		/// </summary>
		public string ServerClientId { get; private set; }
		public bool IdRequested { get; private set; }
		public bool EmailRequested { get; private set; }
		public bool ProfileRequested { get; private set; }

		public class Builder : Java.Lang.Object
		{
			readonly GoogleSignInOptions options;

			public Builder()
			{
				options = new GoogleSignInOptions();
			}

			public Builder(GoogleSignInOptions options)
			{
				this.options = new GoogleSignInOptions(options);
			}

			public Builder RequestIdToken(string serverClientId)
			{
				if (string.IsNullOrEmpty(serverClientId))
				{
					throw new Java.Lang.IllegalArgumentException("serverClientId must not be empty");
				}
				options.ServerClientId = serverClientId;
				return this;
			}

			public Builder RequestId()
			{
				options.IdRequested = true;
				return this;
			}

			public Builder RequestEmail()
			{
				options.EmailRequested = true;
				return this;
			}

			public Builder RequestProfile()
			{
				options.ProfileRequested = true;
				return this;
			}

			public GoogleSignInOptions Build()
			{
				return new GoogleSignInOptions(options);
			}
		}
	}
}
