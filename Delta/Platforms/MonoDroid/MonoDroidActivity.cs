/*
 * Declares the launcher activity shared by the partial files. Its attributes make it the
 * single-task, sensor-landscape entry point for both phone and Android TV launchers, and it
 * handles keyboard, orientation and screen-size changes itself instead of being recreated. Static
 * properties expose the current activity, context, game view, ad views and display size to engine
 * code, and static delegates let that code hook lifecycle and sign-in events. Sign-in state lives
 * in apiClient: SignInSucceeded sets it, SignOut clears it and IsSignedIn reads it.
 * MonoDroidApplication starts the engine loop by running the game view that the activity created.
 */
using System;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Gms.Ads;
using Android.Provider;
using Android.Content.Res;

using OpenTK.Graphics;

using BralaVan.Dynamic;
using Delta.Utilities.Helpers;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers.Networking;

using Delta.Platforms.MonoDroid.Sensors;

using Delta.Platforms.MonoDroid.PlayServices;
using Delta.Platforms.MonoDroid.AdMob;

namespace Delta.Platforms.MonoDroid
{
	[Activity(Icon = "@drawable/icon", Theme = "@style/Base.Theme.AppCompat", MainLauncher = true, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize, LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.SensorLandscape)]
	[IntentFilter(new string[]
	{
		"android.intent.action.MAIN"
	}, Categories = new string[]
	{
		"android.intent.category.LAUNCHER",
		"android.intent.category.LEANBACK_LAUNCHER"
	})]
	
	public partial class MonoDroidActivity : AndroidX.AppCompat.App.AppCompatActivity
	{
		public static readonly int CLIENT_GAMES = GoogleSession.CLIENT_GAMES;

		public static readonly string[] googleAPiscope = new string[] { "profile", "openid" };

		public static HomeButtonPressed OnHomeButtonPressed;
		public static BackButtonPressed OnBackButtonPressed;
		public static ActivityDestroy OnActivityDestroy;
        public static ActivityDestroy OnActivityCreate;
        public static RunDelegate OnAppRestart;
        public static BralaVan.Dynamic.RunDelegate OnAppPause;
        public static ActivityResultDelegate OnHandleActivityResult;

        public static SignInDelegate SignInFailed;
        public static Action<Android.Gms.Auth.Api.SignIn.GoogleSignInAccount> SignInSuccessed;

        Android.Gms.Auth.Api.SignIn.GoogleSignInClient signInClient;
		Android.Gms.Auth.Api.SignIn.GoogleSignInAccount apiClient;

        public static Action<string> OnSignInFailed;

        GoogleSession glSession;

		static AudioManager audioManager;
		Boolean restarting = false;
        static bool storedAdmobVisible = false;

		// Starts at 0, but SetupActivity sets it to -1 before any back press; ShowBackButtonHint
		// keeps the time of the last press here.
		static Int64 lastBackButtonTime = 0;

        // Set in OnPause; it stays MinValue until the first pause.
        private DateTime homePressTime = DateTime.MinValue;

        public static bool isAndroidTV = false;
		public static MonoDroidActivity Current { get; private set; }

		public static Android.Content.Context CurrentContext { get; private set; }

		public static MonoDroidGameView OurGameView { get; private set; }

		internal static AdView AdMobView { get; private set; }
        public static LinearLayout AdMobViewLayout { get; private set; }

        public static TextView TextboxView { get; private set; }
        public static TextView SecondTextboxView { get; private set; }

        public static bool IsActive { get; private set; }

        public static bool KillOnHomePress { get; set; }

        public static Delta.Utilities.Datatypes.Size DisplaySize { get; internal set; }

        // Defaults to CLIENT_GAMES; the int constructor replaces it through SetRequestedClients.
        protected int requestedClients = CLIENT_GAMES;
		
		
		#region FROM GameHelper
		String[] additionalScopes;

		protected void SetRequestedClients(int requestedClients, String[] additionalScopes)
		{
			this.requestedClients = requestedClients;
			this.additionalScopes = additionalScopes;
		}

		// Properties

		public Android.Gms.Auth.Api.SignIn.GoogleSignInAccount ApiClient
		{
			get { return this.apiClient; }
		}

		protected string debugTag = "GameHelper";
		protected bool debugLog = false;
		
		private int numberOfHomes = 0;
		// Being signed in means only that an account object is held; nothing else is checked.
		public bool IsSignedIn { get { return apiClient != null; } }

		// Request code for the interactive sign-in intent; OnActivityResult also accepts 1010.
		private const int RC_SIGN_IN = 9001;

		// True while a gamepad back wait worker sleeps; OnKeyDown queues no new worker meanwhile.
		bool isInWaitThread = false;

		// Starts the interactive flow only when no account is held; the result comes back through
		// OnActivityResult.
		public void BeginUserInitiatedSignIn()
		{
			if (!IsSignedIn) 
			{
				StartActivityForResult(signInClient.SignInIntent, RC_SIGN_IN);
			}
		}

		// Sets the failure flag even when the error is null; a non-null error only adds logging
		// and the OnSignInFailed call.
		public void SignOut(System.Exception error)
		{
			DidSignInFail = true;
			apiClient?.Dispose();
			apiClient = null;
			if (error != null)
			{
				Android.Util.Log.Error("SignInFailed", error.ToString());
				OnSignInFailed?.Invoke(error.Message);
			}

			Android.Util.Log.Warn("Soulcraft", "Signout done");
		}

		public void SignInSucceeded(Android.Gms.Auth.Api.SignIn.GoogleSignInAccount setAccount)
		{
			apiClient = setAccount;
			SignInSuccessed?.Invoke(apiClient);
		}
		#endregion

        #region GoogleGames

        public GoogleSession GoogleSession => glSession;

        public void OpenGoogleSession()
        {
            RunOnUiThread(() =>
            {
				// DidSignInFail is cleared before the session opens, and both steps run on the UI
				// thread.
				DidSignInFail = false;
                glSession.Open();
            });
        }

        public bool DidSignInFail { get; private set; }

        public void CloseGoogleSession()
        {
            RunOnUiThread(() =>
            {
                glSession.Close();
            });
        }
		#endregion
		
		// Each part is cleared after it is disposed, so a second call does nothing. OnDestroy
		// calls it, and so does the game view's frame loop once the engine has quit.
		public static void Quit()
		{
			if (OurGameView != null)
			{
				OurGameView.Close();
				OurGameView.Dispose();
				OurGameView = null;
			}

			if (Current != null)
			{
				Current.Finish();
				Current.Dispose();
				Current = null;
			}
		}

		// Returns the music stream volume as a fraction of its maximum; for example, 7 of 15 gives
		// about 0.47. It needs audioManager, which SetupActivity sets.
		public static Single SystemVolume
		{
			get
			{
				Single v = audioManager.GetStreamVolume(Stream.Music);
				Single m = audioManager.GetStreamMaxVolume(Stream.Music);

				return v / m;
			}
		}
	}

	[global::Android.Runtime.Preserve(AllMembers = true)]
	public class MonoDroidApplication : BralaVan.Application
	{
		internal static new MonoDroidApplication Current { get; private set; }

		internal static Boolean AppHasQuit => BralaVan.Application.quit;

		/// <summary>
		/// Needs a Window and a creatable Time; without either, it logs and returns before
		/// hasStartedYet is set. Otherwise it computes the aspect ratio and hands control to
		/// OurGameView.Run, whose frames call Current.Run.
		/// </summary>
		protected override void StartExecutionLoop()
		{
			Current = this;
			if (BralaVan.Application.Window == null ||
				Factory.Create<BralaVan.Time>() == null)
			{
				Log.Warning("Window or Time was null, cannot start application loop");
				return;
			}

            hasStartedYet = true;

            BralaVan.Screen.CalculateAspectRatio();

			MonoDroidActivity.OurGameView.Run();
		}
	}
}
