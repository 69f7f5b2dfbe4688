/*
 * Tracks a Google sign-in session for a MonoDroidActivity, copying token and profile data from the
 * activity's signed-in account and reporting outcomes through the ConnectionResult delegate. Open
 * reports an already valid session, hands off to the activity's sign-in, or refreshes an expired
 * token. OnActivityResult and OnSignInSucceeded feed sign-in outcomes back in. A session counts as
 * open only when the activity is signed in and tokenAvailable is set; OnTokenRequestSucceeded sets
 * that flag, and Close or a failure clears it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;

namespace Delta.Platforms.MonoDroid.PlayServices
{
    public delegate void SessionConnectionResultDelegate(GoogleSignInAccount account);

    public class GoogleSession : Java.Lang.Object
    {
        public const int UserNotGrantedAccess = 2001;
        public const int UnexpectedError = 2002;
        public static readonly int CLIENT_GAMES = 1;
        public GoogleSignInAccount Client
        {
            get { return this.parentActivity.ApiClient; }
        }

        public bool IsOpened
        {
            get { return this.parentActivity.IsSignedIn && this.tokenAvailable; }
        }

        /// <summary>
        /// ExpirationDate starts at the current time, so a new session reads as expired at once
        /// until GetTokenStuff moves it seven days ahead.
        /// </summary>
        public bool IsTokenExpired
        {
            get { return DateTime.UtcNow > this.ExpirationDate; }
        }

        public string Token { get; private set; }

        public DateTime ExpirationDate { get; private set; }

        public string FirstName { get; set; }

        public string DisplayName { get; private set; }

        public string UserId { get; private set; }

        public int ActivityResponseCode { get; private set; }

        public int ConnectionResultCode { get; private set; }

        /// <summary>
        /// Invoked with the activity's current account on success, on failure (after a possible
        /// sign-out), and when Open finds the session already valid.
        /// </summary>
        public SessionConnectionResultDelegate ConnectionResult;

        private MonoDroidActivity parentActivity;
        private bool tokenAvailable;
        private bool tokenRequested;

        private static readonly string Permissions = "oauth2:profile";
        private const int RequestCodeSignIn = 3434;

        public GoogleSession(MonoDroidActivity parentActivity)
        {
            this.parentActivity = parentActivity;

            this.Token = string.Empty;
            this.ExpirationDate = DateTime.UtcNow;
            this.tokenAvailable = false;
            this.DisplayName = string.Empty;
            this.FirstName = string.Empty;
            this.tokenRequested = false;

            this.ActivityResponseCode = -1;
            this.ConnectionResultCode = -1;
        }

        internal void Open()
        {
            this.ActivityResponseCode = -1;
            this.ConnectionResultCode = -1;

            if (this.IsOpened && !this.IsTokenExpired)
            {
                if (ConnectionResult != null)
                {
                    ConnectionResult(this.parentActivity.ApiClient);
                }
            }
            else
            {
                // No ConnectionResult call happens on this path.
                if (!this.parentActivity.IsSignedIn)
                {
                    this.parentActivity.BeginUserInitiatedSignIn();
                }
                else
                {
                    // Signed in but expired: refresh the fields from the current account and
                    // report success.
                    if (this.IsTokenExpired && !this.tokenRequested)
                    {
                        this.GetTokenStuff();

                        this.OnTokenRequestSucceeded();
                    }
                }
            }
        }

        internal void Close()
        {
            if (this.IsOpened)
            {
                this.parentActivity.SignOut(null);
                this.Token = string.Empty;
                this.ExpirationDate = DateTime.UtcNow;
                this.tokenAvailable = false;
                this.tokenRequested = false;
                this.DisplayName = string.Empty;
                this.FirstName = string.Empty;
            }
        }

        public void OnStart()
        {
        }

        public void OnStop()
        {
        }

        internal void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Fields are refreshed before the result is checked. Success needs Result.Ok and a
            // non-null account; otherwise failure is handled only for request code 3434, so a
            // cancelled result for another request code changes nothing beyond the refresh.
            GoogleSignInAccount account = this.GetTokenStuff();

            if (resultCode == Result.Ok && account != null)
            {
                OnTokenRequestSucceeded();
            }
            else
            {
                if (requestCode == RequestCodeSignIn)
                {
                    OnTokenRequestFailed();
                }
            }
        }

        /// <summary>
        /// Copies the id token, names and id from the activity's account and sets expiry seven days
        /// from now; with a null account nothing changes and null is returned.
        /// </summary>
        private GoogleSignInAccount GetTokenStuff()
        {
            GoogleSignInAccount account = this.parentActivity.ApiClient; 
            if (account != null)
            {
                this.Token = account.IdToken;
                this.ExpirationDate = DateTime.UtcNow.AddDays(7);
                this.DisplayName = account.DisplayName;
                this.FirstName = account.GivenName;
                this.UserId    = account.Id;
            }

            return account;
        }

        public void OnSignInSucceeded()
        {
            this.GetTokenStuff();

            this.OnTokenRequestSucceeded();
        }

        /// <summary>
        /// Resets all token and profile fields, signs the activity out if it is still signed in,
        /// then notifies listeners so they see the failed state.
        /// </summary>
        void OnTokenRequestFailed()
        {
            this.Token = string.Empty;
            this.DisplayName = string.Empty;
            this.FirstName = string.Empty;
            this.ExpirationDate = DateTime.UtcNow;
            this.tokenAvailable = false;
            this.tokenRequested = false;

            if (this.parentActivity.IsSignedIn)
            {
                this.parentActivity.SignOut(null);
            }

            if (this.ConnectionResult != null)
            {
                this.ConnectionResult(this.parentActivity.ApiClient);
            }
        }

        private void OnTokenRequestSucceeded()
        {
            // Setting tokenAvailable here is what lets IsOpened become true.
            this.ConnectionResultCode = -1;
            this.ActivityResponseCode = -1;
            this.tokenAvailable = true;
            this.tokenRequested = false;

            if (this.ConnectionResult != null)
            {
                this.ConnectionResult(this.parentActivity.ApiClient);
            }
        }
    }
}
