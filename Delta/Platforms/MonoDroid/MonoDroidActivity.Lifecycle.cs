/*
 * Drives the activity's lifecycle, input and Google sign-in. OnCreate builds the view tree through
 * SetupActivity, then sets up the sign-in client, session and services and tries a silent sign-in.
 * OnPause stamps homePressTime, which OnRestart compares to choose between resuming and rebuilding
 * the view tree. Lifecycle steps are passed to the static hooks, and IsActive follows start and
 * resume versus pause and destroy. Key, motion and touch events go to MonoDroidWindow's handlers,
 * with a delay-based filter between gamepad B and Back presses.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Ads;
using Android.Gms.Auth.Api.SignIn;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;

using BralaVan;
using BralaVan.Dynamic;
using Delta.Utilities.Helpers;

using OpenTK.Graphics;

using Delta.Platforms.MonoDroid.AdMob;
using Delta.Platforms.MonoDroid.PlayServices;

namespace Delta.Platforms.MonoDroid
{

	public partial class MonoDroidActivity
	{
		/// <summary>
		/// Holds the Time.Milliseconds of the last gamepad B press; a gamepad Back within 250 ms
		/// after it is dropped.
		/// </summary>
		private long lastButtonBTime;
		/// <summary>
		/// Set by each B press and cleared by the wait worker before its 200 ms sleep, so
		/// afterwards it shows whether a B press arrived during the wait.
		/// </summary>
		private bool gamepadBackPressed;

		/// <summary>
		/// Runs first in OnResume, before the keep-screen-on state is restored and OnAppRestart
		/// fires.
		/// </summary>
		public static Action OnHandleResume;

		public MonoDroidActivity()
		{
		}

		public MonoDroidActivity(int requestedClients)
		{
			SetRequestedClients(requestedClients, new string[0]);
		}

		public MonoDroidActivity(IntPtr handle)
		{
			restarting = false;
		}

		/// <summary>
		/// SetupActivity runs first because it sets Current, CurrentContext and OurGameView, which
		/// the later steps and the OnActivityCreate hook can use; TrySilentSignIn comes last
		/// because it needs signInClient.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetupActivity();

			GoogleSignInOptions signInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
				.RequestIdToken("YOUR_OAUTH_CLIENT_ID.apps.googleusercontent.com")
				.RequestId()
				.Build();
			signInClient = GoogleSignIn.GetClient(this, signInOptions);
			glSession = new GoogleSession(this);
			BrandBoost.BrandBoostHelper.Create(this);
			StartService(new Intent(this, typeof(Push.LocalService)));

			// isAndroidTV is set only here, after SetupActivity has already turned off web view
			// support in television mode.
			isAndroidTV = ((UiModeManager)GetSystemService(UiModeService)).CurrentModeType == UiMode.TypeTelevision;
			if (isAndroidTV)
			{
				Settings.SupportsWebView = false;
			}

			if (OnActivityCreate != null)
			{
				OnActivityCreate();
			}

			TrySilentSignIn();
		}

		/// <summary>
		/// Returns at once when an account is already held. Only a task that has already finished
		/// successfully when checked signs in; a pending or failed task changes nothing, and an
		/// exception is logged rather than thrown.
		/// </summary>
		public void TrySilentSignIn()
		{
			if (IsSignedIn)
			{
				return;
			}

			try
			{
				Android.Gms.Tasks.Task silentSignIn = signInClient.SilentSignIn();
				if (silentSignIn.IsSuccessful)
				{
					GoogleSignInAccount account = (GoogleSignInAccount)silentSignIn.Result;
					if (account != null)
					{
						SignInSucceeded(account);
					}
				}
			}
			catch (Exception ex)
			{
				Android.Util.Log.Info("MonoDroidActivity", "Failed to SilentSignIn: " + ex);
			}
		}

		private void SetupActivity()
		{
			FileHelper.ResetSdCardCheck();
			// A window feature can only be requested before content is set, so a rebuild on the
			// already populated window skips this request.
			if (!restarting)
			{
				RequestWindowFeature(WindowFeatures.NoTitle);
			}
			Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

			Current = this;
			CurrentContext = Current;
			audioManager = (AudioManager)GetSystemService(AudioService);
			FileHelper.AssetManager = Assets;

			Point screenSize = new Point(WindowManager.DefaultDisplay.Width, WindowManager.DefaultDisplay.Height);
			// From API 19, GetRealSize replaces the default display size with the full size,
			// including the system bars.
			if ((int)Build.VERSION.SdkInt >= 19)
			{
				WindowManager.DefaultDisplay.GetRealSize(screenSize);
			}
			DisplaySize = new Delta.Utilities.Datatypes.Size(screenSize.X, screenSize.Y);
			// Resolution and MaxResolution both start at the display size;
			// MonoDroidGameView.OnResize later updates Resolution when the surface size differs.
			Settings.Resolution = DisplaySize;
			Settings.MaxResolution = Settings.Resolution;

			RelativeLayout mainLayout = new RelativeLayout(this);
			mainLayout.SetGravity(GravityFlags.Bottom);

			UiModeManager uiModeManager = (UiModeManager)GetSystemService(UiModeService);
			if (uiModeManager != null && uiModeManager.CurrentModeType == UiMode.TypeTelevision)
			{
				Settings.SupportsWebView = false;
			}

			var depth = EnumHelper.IsFlagSet(Settings.DepthBuffer, PlatformDepthBuffer.Exists);
			int anitialiasing = 0;
			int antiAliasingSamples = 0;
			// The sample count goes into exactly one of the two values, never both. For example, 4
			// samples with CoverageSamples set gives anitialiasing 4 and antiAliasingSamples 0.
			if (EnumHelper.IsFlagSet(Settings.AntiAliasing, PlatformAntiAliasing.CoverageSamples))
			{
				anitialiasing = Settings.AntiAliasingSamples;
			}
			else
			{
				antiAliasingSamples = Settings.AntiAliasingSamples;
			}

			EnhancedGraphicsMode graphicsMode = new EnhancedGraphicsMode(GraphicsContextFlags.Embedded, 2, new ColorFormat(8, 8, 8, 8), Settings.DepthBufferSize,
				0, antiAliasingSamples, anitialiasing, new ColorFormat(0), depth, false);
			OurGameView = new MonoDroidGameView(CurrentContext, graphicsMode);
			OurGameView.Holder.SetFixedSize((int)DisplaySize.Width, (int)DisplaySize.Height);
			OurGameView.Holder.SetKeepScreenOn(true);
			if ((int)Build.VERSION.SdkInt >= 11)
			{
				OurGameView.SystemUiVisibility = StatusBarVisibility.Hidden;
			}

			RelativeLayout.LayoutParams fillLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			// Children of mainLayout stack in the order they are added: the game view at the
			// bottom, then the ad layout, then the two text box layouts on top.
			mainLayout.AddView(OurGameView, fillLayout);
			SetContentView(mainLayout);

			// A value of -1 marks that there was no earlier back press, so ShowBackButtonHint
			// treats the next press as the first one.
			lastBackButtonTime = -1;

			AdMobViewLayout = new LinearLayout(this);
			AdMobViewLayout.SetGravity(GravityFlags.CenterHorizontal | GravityFlags.Bottom);
			mainLayout.AddView(AdMobViewLayout, fillLayout);

			string bannerAdUnitId = "ca-app-pub-0000000000000000/0000000000";
			AdMobView = new AdView(this);
			AdMobView.AdUnitId = bannerAdUnitId;
			// Small devices get the standard banner size, and all others get the full banner size.
			AdMobView.AdSize = SystemInformation.IsSmallDevice ? AdSize.Banner : AdSize.FullBanner;
			AdMobViewLayout.AddView(AdMobView);

			string interstitialAdUnitId = "ca-app-pub-0000000000000000/1111111111";
			AdMobInterstitialHelper.Create(this, interstitialAdUnitId);

			// The banner layout starts hidden; only ShowAd makes it visible, and ShowAd does
			// nothing in an ad-free build.
			AdMobViewLayout.Visibility = ViewStates.Invisible;
			InitializeAdvertising();

			// Two full-width red text boxes, each at least half the screen tall, start invisible.
			// The first is centered horizontally at the top of its layout; the second sits at the
			// bottom and carries a fixed keyboard hint.
			TextboxView = new TextView(this);
			TextboxView.SetMinimumWidth((int)DisplaySize.Width);
			TextboxView.SetMinimumHeight((int)DisplaySize.Height / 2);
			TextboxView.SetBackgroundColor(Color.Argb(255, 200, 0, 0));
			TextboxView.TextSize = 30;
			TextboxView.Gravity = GravityFlags.Center;

			LinearLayout textboxLayout = new LinearLayout(this);
			LinearLayout.LayoutParams textboxLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			textboxLayout.AddView(TextboxView, textboxLayoutParams);
			textboxLayout.SetHorizontalGravity(GravityFlags.Center);
			mainLayout.AddView(textboxLayout, fillLayout);
			TextboxView.Visibility = ViewStates.Invisible;

			SecondTextboxView = new TextView(this);
			SecondTextboxView.SetMinimumWidth((int)DisplaySize.Width);
			SecondTextboxView.SetMinimumHeight((int)DisplaySize.Height / 2);
			SecondTextboxView.SetBackgroundColor(Color.Argb(255, 200, 0, 0));
			SecondTextboxView.TextSize = 30;
			SecondTextboxView.Gravity = GravityFlags.Center;

			LinearLayout secondTextboxLayout = new LinearLayout(this);
			LinearLayout.LayoutParams secondTextboxLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			secondTextboxLayout.AddView(SecondTextboxView, secondTextboxLayoutParams);
			secondTextboxLayout.SetHorizontalGravity(GravityFlags.Center);
			secondTextboxLayout.SetVerticalGravity(GravityFlags.Bottom);
			mainLayout.AddView(secondTextboxLayout, fillLayout);
			SecondTextboxView.Visibility = ViewStates.Invisible;
			SecondTextboxView.Text = "If the keyboard does not show up, make sure  you use the default keyboard (no third party), or try updating your Device to ICS (Android 4.x).";
		}

		public override void OnLowMemory()
		{
			base.OnLowMemory();
			GC.Collect();
		}

		/// <summary>
		/// Steps run in this order: the OnHandleActivityResult hook, then the GoogleSession, then
		/// sign-in handling for RC_SIGN_IN (9001) or request code 1010. A failed task or a missing
		/// account goes to SignOut with the task's exception.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (OnHandleActivityResult != null)
			{
				OnHandleActivityResult(requestCode, resultCode, data);
			}

			glSession.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == RC_SIGN_IN || requestCode == 1010)
			{
				Android.Gms.Tasks.Task signInTask = GoogleSignIn.GetSignedInAccountFromIntent(data);
				if (signInTask.IsSuccessful && (GoogleSignInAccount)signInTask.Result != null)
				{
					SignInSucceeded((GoogleSignInAccount)signInTask.Result);
				}
				else
				{
					SignOut(signInTask.Exception);
				}
			}

			base.OnActivityResult(requestCode, resultCode, data);
		}

		/// <summary>
		/// The immersive flags are applied again every time the window regains focus.
		/// </summary>
		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				EnableImmersiveMode();
			}
		}

		/// <summary>
		/// IsActive turns true here and in OnRestart and OnResume; only OnPause and OnDestroy set
		/// it false.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();
			glSession.OnStart();
			IsActive = true;
		}

		protected override void OnRestart()
		{
			base.OnRestart();
			numberOfHomes = 0;

			// Away 30 minutes or more since OnPause, the activity rebuilds everything instead of
			// resuming.
			if ((DateTime.UtcNow - homePressTime).TotalMinutes >= 30)
			{
				Android.Util.Log.Info("Activity", "Killing old - creating new");
				if (OurGameView != null)
				{
					OurGameView.Dispose();
				}
				// restarting is true only during the rebuild, so SetupActivity skips
				// RequestWindowFeature. The early return also skips InitializeAdvertising and
				// OnAppRestart in this method.
				restarting = true;
				SetupActivity();
				restarting = false;
				return;
			}

			InitializeAdvertising();
			if (OnAppRestart != null)
			{
				OnAppRestart();
			}
			IsActive = true;
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (OnHandleResume != null)
			{
				OnHandleResume();
			}
			SystemInformation.ReStoreKeepScreenOn();
			numberOfHomes = 0;
			// OnAppRestart also fires here, so it runs on the first resume after OnCreate and
			// again after OnRestart's own call.
			if (OnAppRestart != null)
			{
				OnAppRestart();
			}

			// Any exception from the immersive setup or the listener registration is swallowed,
			// and IsActive is still set afterwards.
			try
			{
				EnableImmersiveMode();
				Window.DecorView.SetOnSystemUiVisibilityChangeListener(new SystemUiVisibiltyListener(Window));
			}
			catch
			{
			}
			IsActive = true;
		}

		protected override void OnPause()
		{
			// The keep-screen-on state is stored here and restored by OnResume; homePressTime is
			// the point from which OnRestart's 30-minute check measures.
			SystemInformation.StoreKeepScreenOnAndDisable();
			numberOfHomes = 0;
			homePressTime = DateTime.UtcNow;
			if (OnAppPause != null)
			{
				OnAppPause();
			}
			base.OnPause();
			IsActive = false;
		}

		/// <summary>
		/// Steps run in this order: the hook, then Finish, then engine and static teardown. A
		/// failure inside the try is ignored, so the process kill still runs.
		/// </summary>
		protected override void OnDestroy()
		{
			if (OnActivityDestroy != null)
			{
				OnActivityDestroy();
			}
			IsActive = false;
			Finish();

			try
			{
				Java.Lang.Runtime.RunFinalizersOnExit(true);
				BralaVan.Application.Quit();
				// The static Quit disposes the game view and this activity and clears Current, all
				// before base.OnDestroy runs.
				Quit();
				base.OnDestroy();
			}
			catch (Exception)
			{
			}
			// The process ends only after the cleanup above.
			Process.KillProcess(Process.MyPid());
		}

		/// <summary>
		/// A long Power press is reported as a pause followed by a home press, and is consumed. It
		/// reaches here only because OnKeyDown starts tracking the Power key.
		/// </summary>
		public override bool OnKeyLongPress(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Power)
			{
				if (OnAppPause != null)
				{
					OnAppPause();
				}
				if (OnHomeButtonPressed != null)
				{
					OnHomeButtonPressed();
				}
				return true;
			}
			return base.OnKeyLongPress(keyCode, e);
		}

		private void ExecuteOnBack()
		{
			if (OnBackButtonPressed != null)
			{
				OnBackButtonPressed();
			}
		}

		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			try
			{
				if (keyCode == Keycode.ButtonB)
				{
					lastButtonBTime = Time.Milliseconds;
					gamepadBackPressed = true;
				}

				if (keyCode == Keycode.Back)
				{
					// A Back press from a source that is neither a gamepad nor a joystick acts at
					// once.
					if ((e.Source & InputSourceType.Gamepad) != InputSourceType.Gamepad &&
						(e.Source & InputSourceType.Joystick) != InputSourceType.Joystick)
					{
						ExecuteOnBack();
					}
					else if (Time.Milliseconds - lastButtonBTime > 250 && !isInWaitThread)
					{
						ThreadPool.QueueUserWorkItem(state =>
						{
							isInWaitThread = true;
							gamepadBackPressed = false;
							Thread.Sleep(200);
							if (!gamepadBackPressed)
							{
								RunOnUiThread(() => ExecuteOnBack());
							}
							isInWaitThread = false;
						});
					}
				}
				else
				{
					if (keyCode == Keycode.Power)
					{
						// Tracking the Power key is what lets OnKeyLongPress fire for it;
						// returning false leaves the event to the default handling.
						OurGameView.KeyDispatcherState.StartTracking(e, this);
						return false;
					}

					// With a KeyDownEvent handler, the event goes there and false is returned;
					// every other path, including a failure, returns true and consumes the key.
					if (MonoDroidWindow.KeyDownEvent != null)
					{
						MonoDroidWindow.KeyDownEvent(keyCode, e);
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to handle key down event: " + ex);
			}
			return true;
		}

		public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			try
			{
				// Every key up is offered to KeyUpEvent and reported as handled;
				// OnGenericMotionEvent and OnTouchEvent follow the same pattern with their own
				// handlers.
				if (MonoDroidWindow.KeyUpEvent != null)
				{
					MonoDroidWindow.KeyUpEvent(keyCode, e);
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to handle key down event: " + ex);
			}
			return true;
		}

		public override bool OnGenericMotionEvent(MotionEvent e)
		{
			try
			{
				if (MonoDroidWindow.GenericMotionEvent != null)
				{
					MonoDroidWindow.GenericMotionEvent(e);
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to handle moution event: " + ex);
			}
			return true;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			try
			{
				if (MonoDroidWindow.TouchEvent != null)
				{
					MonoDroidWindow.TouchEvent(e);
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to handle touch event: " + ex);
			}
			return true;
		}
	}
}
