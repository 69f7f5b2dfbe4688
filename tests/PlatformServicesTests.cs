/*
 * Tests the Android platform layer against a host that simulates Android. They cover checking
 * expansion files in the downloader activity, licence and billing, NFC, Google sign-in and Play
 * Games, ads, bug reports and the local reminder service. The expansion tests follow one order:
 * UsePlatform sets the expected file sizes on the shared PlatformInfo, ExpansionPath gives where
 * each file is written, StartDownloader runs the launcher lifecycle, and AndroidHost.RunUntil
 * pumps the host until a condition holds. Static state that a test changes (expansion sizes,
 * GoogleSignIn.TestAccount, OnSignInFailed, IsAdFree) is put back in a finally block. SDK counters
 * are read as a baseline first because they keep their values from earlier tests.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Games;
using Android.Nfc;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Delta.Platforms.MonoDroid;
using Delta.Platforms.MonoDroid.AdMob;
using Delta.Platforms.MonoDroid.BrandBoost;
using Delta.Platforms.MonoDroid.BugSense;
using Delta.Platforms.MonoDroid.Downloader;
using Delta.Platforms.MonoDroid.Nfc;
using Delta.Platforms.MonoDroid.PlayServices;
using Delta.Platforms.MonoDroid.Push;
using Delta.SoulcraftVersionInfo;
using Delta.Utilities.Helpers;
using ExpansionDownloader;
using Xunit;
using ZipFile = Delta.Utilities.Helpers.ZipFile;

namespace Delta.Tests
{
	public class PlatformServicesTests
	{
		#region Expansion files
		/// <summary>
		/// A file that is exactly the expected main size passes validation, so the downloader hides
		/// its progress bar and hands over to the game activity without downloading.
		/// </summary>
		[Fact]
		public void WholeExpansionFileIsValidatedAndStartsTheGame()
		{
			byte[] zip = MakeZip();
			// The sizes are set before the file is written and the activity started, because the
			// downloader compares the file on disk with ExpansionMainFileSizeBytes; an empty patch
			// version and a size of 0 mean no patch file.
			UsePlatform(zip.Length, "", 0);
			try
			{
				File.WriteAllBytes(ExpansionPath("main", 1), zip);

				DownloaderActivity activity = StartDownloader();

				// Passes once any started intent targets MonoDroidActivity, meaning the downloader
				// has launched the game.
				Assert.True(AndroidHost.RunUntil(() => activity.StartedIntents.Any(intent =>
					intent.Component != null && intent.Component.Type == typeof(MonoDroidActivity))));
				Assert.Equal(ViewStates.Invisible, activity.FindViewById(Resource.Id.progressBar1).Visibility);
				activity.PerformDestroy();
			}
			finally
			{
				// Resets the expected sizes to zero, so later tests do not expect this archive.
				UsePlatform(0, "", 0);
				File.Delete(ExpansionPath("main", 1));
			}
		}

		/// <summary>
		/// The file is 100 bytes short of the expected size, so it fails validation and the
		/// download path runs instead; the test then drives progress and pause by hand.
		/// </summary>
		[Fact]
		public void ShortExpansionFileFailsAndTheDownloadShowsItsProgressAndState()
		{
			byte[] zip = MakeZip();
			UsePlatform(zip.Length, "", 0);
			try
			{
				File.WriteAllBytes(ExpansionPath("main", 1), zip.Take(zip.Length - 100).ToArray());

				DownloaderActivity activity = StartDownloader();
				var status = (TextView)activity.FindViewById(Resource.Id.textView2);
				var pause = (Button)activity.FindViewById(Resource.Id.buttonPause);

				// This is checked straight after StartDownloader, before any pumping, so the
				// invalid file is deleted during the synchronous create, start and resume.
				Assert.False(File.Exists(ExpansionPath("main", 1)));
				Assert.Equal(ViewStates.Visible, status.Visibility);
				// The licence server refuses the download service.
				Assert.True(AndroidHost.RunUntil(() => status.Text == "Download failed because you may not have purchased this app"));
				// Total 2048 * 1024 = 2,097,152 bytes with 1,048,576 done is half, which the bar
				// shows as 4096 of a maximum of 8192.
				activity.OnDownloadProgress(new DownloadProgressInfo(2048 * 1024, 1024 * 1024));
				var progress = (ProgressBar)activity.FindViewById(Resource.Id.progressBar1);
				Assert.Equal(4096, progress.Progress);
				Assert.Equal(8192, progress.Max);
				Assert.Equal("1.024KB /2.048KB", ((TextView)activity.FindViewById(Resource.Id.textView1)).Text);
				Assert.Equal("Pause", pause.Text);
				// A click while downloading flips the button to Resume, and the status line then
				// reports the pause.
				pause.PerformClick();
				Assert.Equal("Resume", pause.Text);
				Assert.True(AndroidHost.RunUntil(() => status.Text == "Download paused"));
				activity.PerformDestroy();
			}
			finally
			{
				UsePlatform(0, "", 0);
			}
		}

		[Fact]
		public void DamagedExpansionFileFailsAndTheDownloadIsStarted()
		{
			// Flipping one data byte leaves the length equal to the expected size, so only a check
			// of the archive's contents can reject the file.
			byte[] zip = MakeZip();
			// A byte of the first entry's data.
			zip[100] ^= 0xFF;
			UsePlatform(zip.Length, "", 0);
			try
			{
				File.WriteAllBytes(ExpansionPath("main", 1), zip);

				DownloaderActivity activity = StartDownloader();
				var status = (TextView)activity.FindViewById(Resource.Id.textView2);

				// As with the short file, the damaged file is removed during start, and the
				// licence refusal follows.
				Assert.False(File.Exists(ExpansionPath("main", 1)));
				Assert.True(AndroidHost.RunUntil(() => status.Text == "Download failed because you may not have purchased this app"));
				activity.PerformDestroy();
			}
			finally
			{
				UsePlatform(0, "", 0);
				File.Delete(ExpansionPath("main", 1));
			}
		}

		/// <summary>
		/// Paused for want of wifi, the button grants the mobile network and the download goes on.
		/// </summary>
		[Fact]
		public void GrantingTheMobileNetworkContinuesTheDownload()
		{
			const string Refused = "Download failed because you may not have purchased this app";
			DownloaderActivity activity = StartDownloader();
			var status = (TextView)activity.FindViewById(Resource.Id.textView2);
			var pause = (Button)activity.FindViewById(Resource.Id.buttonPause);
			Assert.True(AndroidHost.RunUntil(() => status.Text == Refused));
			// A simulated state change; the button offers Resume while the download waits for the
			// mobile network.
			activity.OnDownloadStateChanged(DownloaderState.PausedNeedCellularPermission);
			Assert.Equal("Resume", pause.Text);

			pause.PerformClick();

			Assert.Equal("Pause", pause.Text);
			// The service asks the licence server again, which refuses.
			Assert.True(AndroidHost.RunUntil(() => status.Text == Refused));
			// A cancelled state makes the downloader finish its activity.
			activity.OnDownloadStateChanged(DownloaderState.FailedCanceled);
			Assert.True(activity.IsFinishing);
			activity.PerformDestroy();
		}

		/// <summary>
		/// Old expansion files go, the current main and patch files stay; a patch version without
		/// a patch size needs no patch file.
		/// </summary>
		[Fact]
		public void OldContentIsRemovedAndAPatchWithoutSizeIsNotRequired()
		{
			// The patch version "2" comes with a patch size of 0, which is the case of a patch
			// that is not required.
			byte[] zip = MakeZip();
			UsePlatform(zip.Length, "2", 0);
			// The unpacked Content folder under the base data directory gets a stale file, and
			// start is expected to remove the whole folder.
			string content = Path.Combine(DirectoryHelper.GetBaseDataDirectory(), "Content");
			// The kept files are main version 1 and patch version 2; main version 0 counts as old
			// and is expected to be deleted.
			string[] kept = { ExpansionPath("main", 1), ExpansionPath("patch", 2) };
			string old = ExpansionPath("main", 0);
			try
			{
				Directory.CreateDirectory(content);
				File.WriteAllText(Path.Combine(content, "old.xml"), "<old />");
				// All three are written with the same valid archive, so only their names decide
				// which of them stay.
				foreach (string file in kept.Append(old))
					File.WriteAllBytes(file, zip);

				DownloaderActivity activity = StartDownloader();

				// These checks run without pumping, so the clean-up happens during the activity's
				// start.
				Assert.False(Directory.Exists(content));
				Assert.False(File.Exists(old));
				Assert.All(kept, file => Assert.True(File.Exists(file)));
				Assert.True(AndroidHost.RunUntil(() => activity.StartedIntents.Any(intent =>
					intent.Component != null && intent.Component.Type == typeof(MonoDroidActivity))));
				activity.PerformDestroy();
			}
			finally
			{
				UsePlatform(0, "", 0);
				foreach (string file in kept.Append(old))
					File.Delete(file);
			}
		}

		/// <summary>
		/// Validation needs the exact expected size, intact local headers and complete entry data;
		/// matching the length alone is not enough.
		/// </summary>
		[Fact]
		public void ZipValidationNeedsTheWholeFileOfTheExpectedSize()
		{
			byte[] zip = MakeZip();
			byte[] badLocalHeader = (byte[])zip.Clone();
			badLocalHeader[0] = 0;
			// 50 bytes of the first entry's data are missing.
			byte[] missingData = zip.Take(60).Concat(zip.Skip(110)).ToArray();

			Assert.True(Validate(zip, zip.Length));
			// An expected size one byte larger than the file rejects an otherwise intact archive.
			Assert.False(Validate(zip, zip.Length + 1));
			// The file and the expected size are both 10 bytes short, so the sizes agree, yet the
			// cut central directory still fails.
			Assert.False(Validate(zip.Take(zip.Length - 10).ToArray(), zip.Length - 10));
			// Four trailing zero bytes after the archive fail, even with the expected size set to
			// the padded length.
			Assert.False(Validate(zip.Concat(new byte[4]).ToArray(), zip.Length + 4));
			// Zeroing byte 0 breaks the first local header's signature while the length stays
			// correct.
			Assert.False(Validate(badLocalHeader, zip.Length));
			// The expected size is the shortened length, so only the entry layout can reveal the
			// 50-byte gap.
			Assert.False(Validate(missingData, missingData.Length));
			// Opening a path that does not exist gives null rather than throwing.
			Assert.Null(ZipFile.Open(Path.Combine(Path.GetTempPath(), "no such file.obb")));
		}

		/// <summary>
		/// Builds a reproducible archive: two stored (uncompressed) entries of 3000 bytes from a
		/// Random seeded with 7. Entry data therefore sits raw at fixed offsets. The first local
		/// header is 30 bytes plus the 15-character name, so data starts at offset 45, and offsets
		/// 60 to 110 and 100 fall inside the first entry.
		/// </summary>
		private static byte[] MakeZip()
		{
			var data = new MemoryStream();
			using (var archive = new ZipArchive(data, ZipArchiveMode.Create))
			{
				var random = new Random(7);
				foreach (string name in new[] { "Content/one.dat", "Content/two.dat" })
				{
					byte[] bytes = new byte[3000];
					random.NextBytes(bytes);
					using (Stream entry = archive.CreateEntry(name, CompressionLevel.NoCompression).Open())
						entry.Write(bytes, 0, bytes.Length);
				}
			}
			// Read only after the archive is disposed, because disposal writes the central
			// directory.
			return data.ToArray();
		}

		/// <summary>
		/// Writes the bytes to a temp file named with the process id, opens it with the game's
		/// ZipFile and validates it against expectedSize. The file is closed and deleted even when
		/// validation throws.
		/// </summary>
		private static bool Validate(byte[] bytes, long expectedSize)
		{
			string path = Path.Combine(Path.GetTempPath(), "validate" + Environment.ProcessId + ".obb");
			File.WriteAllBytes(path, bytes);
			ZipFile zip = ZipFile.Open(path);
			try
			{
				return zip.Validate(expectedSize);
			}
			finally
			{
				zip.Close();
				File.Delete(path);
			}
		}

		/// <summary>
		/// GetPlatform returns the shared platform record, so these values stay set for every later
		/// caller until they are reset.
		/// </summary>
		private static void UsePlatform(long mainSize, string patchVersion, long patchSize)
		{
			PlatformInfo platform = PlatformHelper.GetPlatform();
			platform.ExpansionMainFileSizeBytes = mainSize;
			platform.ExpansionPatchVersion = patchVersion;
			platform.ExpansionPatchFileSizeBytes = patchSize;
		}

		/// <summary>
		/// For example, kind "main" and version 1 give "main.1.&lt;package name&gt;.obb".
		/// </summary>
		private static string ExpansionName(string kind, int version)
		{
			return kind + "." + version + "." + Android.App.Application.Context.PackageName + ".obb";
		}

		private static string ExpansionPath(string kind, int version)
		{
			return Path.Combine(FileHelper.GetUncheckedSdCardDataPath(), ExpansionName(kind, version));
		}

		/// <summary>
		/// Android starts the downloader from the launcher.
		/// </summary>
		private static DownloaderActivity StartDownloader()
		{
			// The launcher intent is set before PerformCreate so the activity sees it during
			// create; the lifecycle then runs create, start and resume in Android's order.
			var activity = new DownloaderActivity();
			activity.Intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			return activity;
		}
		#endregion

		#region Licence and billing
		[Fact]
		public void RefusedLicenceLeavesReceiptAndSignatureEmpty()
		{
			// The host is started so the activity exists, and old values are stored first, which
			// proves the refused check clears them rather than never setting them.
			AndroidHost.Start();
			MonoDroidActivity.LicenseReceipt = "old receipt";
			MonoDroidActivity.LicenseSignature = "old signature";

			MonoDroidActivity.UpdateLicenseData();

			Assert.Equal("", MonoDroidActivity.LicenseReceipt);
			Assert.Equal("", MonoDroidActivity.LicenseSignature);
			Assert.False(MonoDroidActivity.LicenseCheckRunning);
		}

		[Fact]
		public void FortumoAnswersUnpaidAndBuildsThePaymentIntent()
		{
			MonoDroidActivity activity = AndroidHost.Start();
			// Marks only "sword" as paid for "service"; "gold" stays unpaid, which gives the two
			// statuses asserted next.
			Com.Fortumo.Android.Fortumo.SetPaid("service", "sword");

			Assert.Equal(Delta.Platforms.MonoDroid.Fortumo.Fortumo.MessageStatusNotSent,
				Delta.Platforms.MonoDroid.Fortumo.Fortumo.GetNonConsumablePaymentStatus(activity, "service", "secret", "gold"));
			Assert.Equal(Delta.Platforms.MonoDroid.Fortumo.Fortumo.MessageStatusBilled,
				Delta.Platforms.MonoDroid.Fortumo.Fortumo.GetNonConsumablePaymentStatus(activity, "service", "secret", "sword"));
			// Wraps the Java object returned by PaymentRequest.New in the game's PaymentRequest
			// type; TransferLocalRef hands the local JNI reference to the wrapper.
			var request = Java.Lang.Object.GetObject<Delta.Platforms.MonoDroid.Fortumo.PaymentRequest>(
				Com.Fortumo.Android.PaymentRequest.New("service", "secret", "gold", "100 gold", false),
				JniHandleOwnership.TransferLocalRef);
			Intent intent = request.ToIntent(activity);

			Assert.Equal(typeof(Com.Fortumo.Android.FortumoActivity), intent.Component.Type);
			Assert.Equal("gold", intent.GetStringExtra("productName"));
			Assert.Equal("100 gold", intent.GetStringExtra("displayString"));
		}
		#endregion

		#region NFC
		[Fact]
		public void NfcPushesATextThatTheReceiverReads()
		{
			const string MimeType = "application/vnd.delta.test";
			MonoDroidActivity activity = AndroidHost.Start();
			NfcAdapter adapter = NfcAdapter.GetDefaultAdapter(activity);
			bool pushed = false;
			string received = null;
			// The sender's first callback supplies the text to push and the second records that a
			// push completed; the receiver stores what it reads.
			var sender = new NfcSender(activity, MimeType, () => "Hello player", () => pushed = true);
			var receiver = new NfcReceiver(activity, MimeType, message => received = message);
			sender.Enable(adapter, false);
			receiver.Enable(adapter, false);

			// The push builds the message from the sender's callback, and discovering that message
			// hands it to the receiver.
			NdefMessage message = adapter.PerformPush(activity);
			receiver.CheckAndProcess(adapter.PerformDiscover(activity, message));

			Assert.True(pushed);
			Assert.Equal(MimeType, message.GetRecords()[0].ToMimeType());
			Assert.Equal("Hello player", received);
			sender.Disable(adapter, false);
			receiver.Disable(adapter, false);
			// After Disable, neither a push nor a discovery produces a message.
			Assert.Null(adapter.PerformPush(activity));
			Assert.Null(adapter.PerformDiscover(activity, message));
		}
		#endregion

		#region Sign-in and Play Games
		[Fact]
		public void SignedInPlayerReachesPlayGames()
		{
			// A fresh player id keeps this test's achievements and scores apart from any other
			// player's in the static clients.
			string player = Guid.NewGuid().ToString();
			var games = new GooglePlayService();
			// The account is set before the activity starts, so the activity finds the player
			// already signed in.
			GoogleSignIn.TestAccount = new GoogleSignInAccount(player, "id-token", "Ann Player", "Ann", "ann@localhost");
			try
			{
				MonoDroidActivity activity = AndroidHost.Start();
				Assert.True(activity.IsSignedIn);
				// Signed in, but nothing is sent before the session is opened.
				games.UnlockAchievement("Progress_Butcher");
				Assert.False(AchievementsClient.IsUnlocked(player, "CgkIoJ7JyKAFEAIQJA"));

				activity.OpenGoogleSession();
				games.UnlockAchievement("Progress_Butcher");
				// The later value decides the steps: 25 are expected, not a sum of the two
				// updates.
				games.UpdateAchievement("Player_Souls", 0.15f);
				games.UpdateAchievement("Player_Souls", 0.257f);
				games.UpdateLeaderboard("MostSoulsCollected", 1234);

				Assert.True(AchievementsClient.IsUnlocked(player, "CgkIoJ7JyKAFEAIQJA"));
				Assert.Equal(25, AchievementsClient.StepsOf(player, "CgkIoJ7JyKAFEAIQEg"));
				Assert.Equal(1234, LeaderboardsClient.ScoreOf(player, GooglePlayService.LeaderboardMostSoulCollected));
				Assert.Equal("id-token", activity.GoogleSession.Token);
				// The session expiry lies at most 7 days ahead and at least 7 days less a minute,
				// which allows for the time the test takes.
				Assert.InRange(activity.GoogleSession.ExpirationDate - DateTime.UtcNow,
					TimeSpan.FromDays(7) - TimeSpan.FromMinutes(1), TimeSpan.FromDays(7));
				Assert.False(activity.GoogleSession.IsTokenExpired);
			}
			finally
			{
				GoogleSignIn.TestAccount = null;
			}
			// expires_in arrives as the string "3599" and is read as the number 3599;
			// IncludeFields lets System.Text.Json fill public fields as well as properties.
			var reply = JsonSerializer.Deserialize<JsonTokenInfo>("{\"user_id\":\"" + player + "\",\"expires_in\":\"3599\"}",
				new JsonSerializerOptions { IncludeFields = true });
			var tokenInfo = new GoogleTokenInfo(reply);
			Assert.Equal(player, tokenInfo.UserId);
			Assert.Equal(3599, tokenInfo.ExpiresIn);
			// A value that is not a plain number, such as "1h", gives 0.
			Assert.Equal(0, new GoogleTokenInfo(null, "1h").ExpiresIn);
		}

		/// <summary>
		/// Opening asks the user to sign in; a cancelled sign-in fails, a given account signs in,
		/// and the session then opens, reports its account and closes.
		/// </summary>
		[Fact]
		public void GoogleSessionOpensAfterSignInAndCloses()
		{
			MonoDroidActivity activity = AndroidHost.Start();
			GoogleSession session = activity.GoogleSession;
			string failure = null;
			GoogleSignInAccount reported = null;
			MonoDroidActivity.OnSignInFailed = message => failure = message;
			session.ConnectionResult = account => reported = account;
			try
			{
				Assert.False(session.IsOpened);
				// An unopened session reports its token as expired.
				Assert.True(session.IsTokenExpired);
				activity.OpenGoogleSession();
				// Opening without a signed-in account starts the sign-in activity with request
				// code 9001; the last started intent is that sign-in request.
				Assert.Equal(9001, activity.LastRequestCode);
				Intent signIn = activity.StartedIntents.Last();
				// A cancelled result marks sign-in as failed and passes a message containing
				// "cancelled" to OnSignInFailed.
				activity.PerformActivityResult(9001, Result.Canceled, signIn);
				Assert.True(activity.DidSignInFail);
				Assert.Contains("cancelled", failure);

				// The account is set before the second result, so the Ok result finds it.
				GoogleSignIn.TestAccount = new GoogleSignInAccount("7", "token-7", "Bo Player", "Bo", "bo@localhost");
				activity.PerformActivityResult(9001, Result.Ok, signIn);
				Assert.True(activity.IsSignedIn);
				// Signing in alone does not open the session; a further OpenGoogleSession call is
				// needed.
				Assert.False(session.IsOpened);
				activity.OpenGoogleSession();
				Assert.True(session.IsOpened);
				Assert.Equal("Bo", session.FirstName);
				// Cleared so the next assertion proves that opening an already open session
				// reports the account again.
				reported = null;
				activity.OpenGoogleSession();
				Assert.Equal("7", reported.Id);

				// Closing also signs the player out and empties the token.
				activity.CloseGoogleSession();
				Assert.False(session.IsOpened);
				Assert.False(activity.IsSignedIn);
				Assert.Equal("", session.Token);
			}
			finally
			{
				GoogleSignIn.TestAccount = null;
				MonoDroidActivity.OnSignInFailed = null;
			}
		}
		#endregion

		#region Ads
		/// <summary>
		/// Sets the static IsAdFree property through reflection, with a null target as static
		/// members need.
		/// </summary>
		private static void SetAdFree(bool isAdFree)
		{
			typeof(SoulcraftVersion).GetProperty("IsAdFree").SetValue(null, isAdFree);
		}

		[Fact]
		public void BannerShowsHidesAndRefreshesUnlessTheBuildIsAdFree()
		{
			MonoDroidActivity activity = AndroidHost.Start();
			// The banner view is the first child of the ad layout.
			var banner = (Android.Gms.Ads.AdView)MonoDroidActivity.AdMobViewLayout.GetChildAt(0);
			Assert.True(AndroidHost.RunUntil(() => BralaVan.Time.Seconds > 10));

			MonoDroidActivity.ShowAd();
			Assert.Equal(ViewStates.Visible, MonoDroidActivity.AdMobViewLayout.Visibility);
			MonoDroidActivity.AdMobRefresh();
			// One refresh issues exactly one banner load request.
			Assert.Equal(1, banner.LoadRequestCount);
			MonoDroidActivity.HideAd();
			Assert.Equal(ViewStates.Invisible, MonoDroidActivity.AdMobViewLayout.Visibility);
			// A paid build, which only the build itself (here the test) can make.
			SetAdFree(true);
			try
			{
				MonoDroidActivity.ShowAd();
				MonoDroidActivity.AdMobRefresh();
				Assert.Equal(ViewStates.Invisible, MonoDroidActivity.AdMobViewLayout.Visibility);
				// In the ad-free build, ShowAd keeps the layout hidden and the refresh sends no
				// new request.
				Assert.Equal(1, banner.LoadRequestCount);
			}
			finally
			{
				SetAdFree(false);
			}
			// A baseline, because the interstitial load counter is static and keeps earlier tests'
			// loads.
			int interstitialLoads = Android.Gms.Ads.Interstitial.InterstitialAd.LoadRequestCount;
			AdMobInterstitialHelper.Show();
			Assert.Equal(interstitialLoads + 1, Android.Gms.Ads.Interstitial.InterstitialAd.LoadRequestCount);
			// A loaded ad waits for Show, and is shown once.
			var ad = new CountedInterstitialAd();
			// The load callback stores the ad; nothing is shown until Show is called.
			new AdMobInterstitialHelper.InterstitialCallback().OnAdLoaded(ad);
			Assert.Equal(0, ad.Shown);
			AdMobInterstitialHelper.Show();
			AdMobInterstitialHelper.Show();
			// The second Show does not show the same ad again.
			Assert.Equal(1, ad.Shown);
			Assert.True(AdMobInterstitialHelper.isInterstitialAdActive);
		}

		/// <summary>
		/// An interstitial ad that counts Show calls and reports a fixed ad unit id.
		/// </summary>
		private sealed class CountedInterstitialAd : Android.Gms.Ads.Interstitial.InterstitialAd
		{
			public int Shown;

			public override string AdUnitId
			{
				get { return "counted"; }
			}

			public override void Show(Activity activity)
			{
				Shown++;
			}
		}

		[Fact]
		public void AdHelpersCallTheirSdks()
		{
			MonoDroidActivity activity = AndroidHost.Start();
			var adLayout = new LinearLayout(activity);

			Delta.Platforms.MonoDroid.AdColony.AdColonyHelper.Configure(activity);
			Delta.Platforms.MonoDroid.AdColony.AdColonyHelper.Show();
			Delta.Platforms.MonoDroid.AdColony.AdColonyHelper.Show(null, true);
			Delta.Platforms.MonoDroid.AdColony.AdColonyHelper.Pause();
			Delta.Platforms.MonoDroid.Tapjoy.TapjoyHelper.Create(activity, false, adLayout);
			Delta.Platforms.MonoDroid.Tapjoy.TapjoyHelper.SetUserId("player 1");
			Delta.Platforms.MonoDroid.Tapjoy.TapjoyHelper.HideAdView();
			BrandBoostHelper.SetAutoHover(true);

			Assert.Equal("1.0", Com.Jirbo.Adcolony.AdColony.ClientOptions);
			// The two Show calls record the video zone first and then the testing zone, in that
			// order.
			Assert.Equal(new[] { "YOUR_ADCOLONY_VIDEO_ZONE_ID", "YOUR_ADCOLONY_TESTING_VIDEO_ZONE_ID" },
				Com.Jirbo.Adcolony.AdColony.ShowAttempts.TakeLast(2));
			Assert.True(Com.Jirbo.Adcolony.AdColony.IsPaused);
			Assert.Same(adLayout, Com.Tapjoy.TapJoyHelper.ParentLayout);
			Assert.False(Com.Tapjoy.TapJoyHelper.LoggingEnabled);
			Assert.Equal("player 1", Com.Tapjoy.TapJoyHelper.UserId);
			Assert.True(Com.Tapjoy.TapJoyHelper.IsAdViewHidden);
			// Both return false in this setup.
			Assert.False(Delta.Platforms.MonoDroid.Tapjoy.TapjoyHelper.ShowAd());
			Assert.False(Delta.Platforms.MonoDroid.Tapjoy.TapjoyHelper.ShowOfferwall());
			// Created by the activity: the SDK answers, no campaign is there.
			Assert.True(BrandBoostHelper.IsAutoHover);
			Assert.False(BrandBoostHelper.IsCampaignAvailable);
			Assert.Null(BrandBoostHelper.RetrieveItemKey());
		}
		#endregion

		#region Reports and reminders
		[Fact]
		public void ReportsGoToBugSenseAndTheLog()
		{
			MonoDroidActivity activity = AndroidHost.Start();
			// A baseline, because the flush counter is static.
			int flushes = Com.Bugsense.Trace.BugSenseHandler.FlushCount;

			BugSenseHelper.InitAndStartSession(activity);
			Assert.True(Com.Bugsense.Trace.BugSenseHandler.IsSessionActive);
			BugSenseHelper.Flush(activity);
			BugSenseHelper.CloseSession(activity);
			// A report with empty error data and a null third argument is expected to reach the
			// log.
			activity.SendReport("Server unreachable", new Delta.Utilities.Helpers.Networking.NetworkErrorData(), null);

			Assert.Equal("YOUR_BUGSENSE_API_KEY", Com.Bugsense.Trace.BugSenseHandler.ApiKey);
			Assert.Equal(flushes + 1, Com.Bugsense.Trace.BugSenseHandler.FlushCount);
			Assert.False(Com.Bugsense.Trace.BugSenseHandler.IsSessionActive);
			Assert.Contains(Log.History, line => line.Contains("SendReport Server unreachable"));
		}

		/// <summary>
		/// The activity starts the reminder service. Its reminder pass is run here as its thread
		/// runs it, for a player away 4 and 6 days: past day 3 and day 6 the lottery reminder comes
		/// once each, past day 5 the gold reminder.
		/// </summary>
		[Fact]
		public void LocalServiceRemindsOfTheLotteryAndAfterFiveDays()
		{
			AndroidHost.Start();
			var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

			// Starting the host starts the reminder service.
			Assert.NotNull(Context.GetRunningService(typeof(LocalService)));
			LocalService fourDays = RunReminderPass(4);
			LocalService sixDays = RunReminderPass(6);

			// Notifications are told apart by the service that posted them, through their
			// ContentIntent's context.
			Assert.Contains("Hero Lottery", manager.Posted.Single(notification => notification.ContentIntent.Context == fourDays).ContentText);
			Notification[] reminders = manager.Posted.Where(notification => notification.ContentIntent.Context == sixDays).ToArray();
			// Six days away gives two notifications, posted in order: the gold reminder first,
			// then the lottery one.
			Assert.Equal(2, reminders.Length);
			Assert.Contains("Hero Lottery", reminders[1].ContentText);
			Notification reminder = reminders[0];
			Assert.StartsWith("Free Gold!", reminder.ContentText);
			Assert.Equal(Resource.Drawable.icon, reminder.Icon);
			Assert.Equal(typeof(MonoDroidActivity), reminder.ContentIntent.Intent.Component.Type);
		}

		/// <summary>
		/// Android stops the service through OnDestroy; its thread, asleep between passes, ends at
		/// its next pass.
		/// </summary>
		[Fact]
		public void StoppedLocalServiceEndsItsLoop()
		{
			// OnCreate and OnStart start the service loop; OnDestroy must clear the private
			// running flag.
			var service = new LocalService();
			service.OnCreate();
			service.OnStart(new Intent(service, typeof(LocalService)), 1);

			service.OnDestroy();

			Assert.False((bool)typeof(LocalService).GetField("running", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service));
		}

		/// <summary>
		/// Runs one reminder pass without starting the service: backdates the private startTime,
		/// sets running and calls the private OnBackgroundRun on a background thread, so the thread
		/// cannot keep the process alive. It then waits until the thread sleeps after its pass and
		/// clears running, so the loop ends when it wakes.
		/// </summary>
		private static LocalService RunReminderPass(int daysAway)
		{
			var service = new LocalService();
			FieldInfo running = typeof(LocalService).GetField("running", BindingFlags.Instance | BindingFlags.NonPublic);
			typeof(LocalService).GetField("startTime", BindingFlags.Instance | BindingFlags.NonPublic).
				SetValue(service, DateTime.UtcNow.AddDays(-daysAway));
			running.SetValue(service, true);
			MethodInfo pass = typeof(LocalService).GetMethod("OnBackgroundRun", BindingFlags.Instance | BindingFlags.NonPublic);
			var thread = new Thread(() => pass.Invoke(service, null)) { IsBackground = true };
			thread.Start();
			// After its pass the thread sleeps a minute; then it ends.
			Assert.True(AndroidHost.RunUntil(() => thread.ThreadState.HasFlag(ThreadState.WaitSleepJoin)));
			running.SetValue(service, false);
			return service;
		}
		#endregion
	}
}
