/*
 * Launcher activity that makes sure the game's main and patch expansion (.obb) files exist and
 * pass validation before it opens the game activity. OnCreate prepares the data folder, builds the
 * expected file names from platform version info and the package name, and deletes stale content.
 * It then either validates files already on the SD card or starts the expansion downloader service
 * and connects to it as a client. The service reports back through the IDownloaderClient callbacks
 * and the static OnDownloadFinished event, and each success path validates the files and calls
 * TryStartSoulcraft. The pause button acts as pause, resume, cellular-permission grant or retry,
 * depending on the state flags.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Android.Util;
using Android.Content.PM;

using DirectoryHelper = Delta.Utilities.Helpers.DirectoryHelper;
using Log = Android.Util.Log;
using ExpansionDownloader;
using ExpansionDownloader.Client;
using ExpansionDownloader.Database;
using ExpansionDownloader.Service;
using System.IO;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using Delta.Utilities.Testing;

namespace Delta.Platforms.MonoDroid.Downloader
{
    /// <summary>
    /// NoHistory drops this activity from the back stack once the user leaves it, so going back
    /// from the game does not return here; the listed config changes are handled in place rather
    /// than recreating the activity and rerunning OnCreate.
    /// </summary>
    [Activity(MainLauncher = true,
        Icon = "@drawable/icon",
        NoHistory = true,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
        ScreenOrientation = ScreenOrientation.Landscape,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    [IntentFilter(new[] { Intent.ActionMain }, Categories = new[] { Intent.CategoryLauncher, Intent.CategoryLeanbackLauncher })]
    public class DownloaderActivity : Activity, IDownloaderClient
    {
        // Proxy built in OnServiceConnected; null until the service connects and cleared again in
        // OnDestroy.
        private IDownloaderService downloaderService;
        // Created in GetExpansionFiles only when the service reports a download is required;
        // otherwise it stays null.
        private IDownloaderServiceConnection downloaderServiceConnection;
        // Last state the service reported, so the status text is rewritten only when the state
        // actually changes.
        private ExpansionDownloader.DownloaderState downloaderState;

        // True while the pause button should offer "resume"; read by UpdatePauseButton.
        bool isPaused;

        ProgressBar progressBar;
        TextView statusText;
        TextView progressText;

        Button pauseButton;
        Button wifiSettingsButton;

        // Set once ValidateExpansionFiles succeeds.
        bool readyToStart = false;
        bool fileCopyInProgress = false;
        bool downloadFailed = false;
        // Set when the service pauses for cellular permission; the next pause-button click then
        // grants that permission instead of toggling pause.
        bool waitingForCelularPermission = false;

        // Filled in OnCreate as "main.<version>.<package>.obb", e.g. version 3 and package
        // com.example.game give "main.3.com.example.game.obb".
        string mainExpansionFile;
        string patchExpansionFile;
        // Written by UpdateFileCopyProgress and read in UpdateFileCopyUIProgress, which runs
        // through RunOnUiThread, so the two can be on different threads.
        volatile int currentProgress = 0;
        // Millisecond timestamp of the last UI update that was posted; used to post at most about
        // once per second.
        private long lastUIUpdate = 0;

        // Guards TryStartSoulcraft so the game is launched once even though several success paths
        // can call it.
        private bool startingGame = false;
        private System.Timers.Timer launchTimer = null;

        protected override void OnCreate(Bundle bundle)
        {
            Android.Util.Log.Info("Delta", "DownloaderActivity: OnCreate called!");

            // Reset on each creation so this instance can launch the game once, and so the next
            // copy-progress call is not throttled by an old timestamp.
            startingGame = false;
            lastUIUpdate = 0;
            base.OnCreate(bundle);
            
            // Android requires window features to be requested before SetContentView; calling it
            // afterwards throws.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_soulcraft_downloader);

            // The layout must declare mainLayout1 as a CustomLayout, or this cast throws.
            CustomLayout mainLayout = (CustomLayout)this.FindViewById(Resource.Id.mainLayout1);
            mainLayout.Activity = this;

            // A .nomedia marker file tells the Android media scanner to skip the folder; if it is
            // missing, the SD card data folder is created and an empty marker is written there.
            if (!FileHelper.Exists(DirectoryHelper.GetBaseDataDirectory() + "/.nomedia"))
            {
                var path = FileHelper.GetUncheckedSdCardDataPath();
                Log.Info("SC", "No data direction found, creating folder : " + path);
                Directory.CreateDirectory(path);
                File.WriteAllText(path + "/.nomedia", "");
            }
            FileHelper.ResetSdCardCheck();

			readyToStart = false;
			waitingForCelularPermission = false;
            // The names must be built before RemoveOldContent, which keeps only .obb files
            // matching them.
            mainExpansionFile = "main." + Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionMainVersion + "." + this.Application.ApplicationInfo.PackageName + ".obb";
            patchExpansionFile = "patch." + Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionPatchVersion + "." + this.Application.ApplicationInfo.PackageName + ".obb";
            RemoveOldContent();

            // Get View controls
            progressBar = FindViewById(Resource.Id.progressBar1) as ProgressBar;
            // The as-casts give null when a view is missing or has another type; click handlers
            // are attached only to buttons that were found.
            progressText = FindViewById(Resource.Id.textView1) as TextView;
            statusText = FindViewById(Resource.Id.textView2) as TextView;

            statusText.Text = Resources.GetString(Resource.String.title);
            progressText.Text = "";

            pauseButton = FindViewById(Resource.Id.buttonPause) as Button;
            if (pauseButton != null)
            {
                pauseButton.Click += OnPauseClicked;
            }

            wifiSettingsButton = FindViewById(Resource.Id.buttonWifiSettings) as Button;
            if (wifiSettingsButton != null)
            {
                wifiSettingsButton.Click += OnWifiSettingsClicked;
            }


            // Missing files go straight to the download path; files that are present are validated
            // first, with the download UI hidden in the meantime.
            bool filesCurrentlyAvailable = AreExpansionFilesReady();

            if (!filesCurrentlyAvailable)
            {
                InitializeDownload();
            }
            else
            {
                progressText.Text = "";
                statusText.Text = "";

                progressBar.Visibility = ViewStates.Invisible;
                pauseButton.Visibility = ViewStates.Invisible;
                wifiSettingsButton.Visibility = ViewStates.Invisible;
                progressText.Visibility = ViewStates.Invisible;
                statusText.Visibility = ViewStates.Invisible;

                if (ValidateExpansionFiles())
                {
                    Android.Util.Log.Info("SC", "ValidateExpansionFiles ok, starting game");
                    // Already downloaded.. continue on.
                    TryStartSoulcraft();
                }
                else
                {
					// ValidateExpansionFiles has already deleted the invalid files at this point,
					// so the download flow starts again from missing files.
					InitializeDownload();
                }
            }
        }

        protected override void OnStart()
        {
            Android.Util.Log.Info("Delta", "DownloaderActivity: OnStart called!");
            base.OnStart();
        }

        protected override void OnResume()
        {
            Android.Util.Log.Info("Delta", "DownloaderActivity: OnResume called!");
            base.OnResume();
        }


        // Runs only when a Content folder exists under the base data directory: it deletes that
        // folder, then removes every .obb in the base directory whose name is neither the current
        // main name nor starts with the current patch name, e.g. "main.2.com.example.game.obb" is
        // deleted once the main version is 3.
        public void RemoveOldContent()
        {
            if (Directory.Exists(DirectoryHelper.GetBaseDataDirectory() + "/Content"))
            {
                DirectoryHelper.Delete(DirectoryHelper.GetBaseDataDirectory() + "/Content/", false);

                // Remove all old expansion files
                foreach (var filepath in Directory.EnumerateFiles(DirectoryHelper.GetBaseDirectory(), "*.obb"))
                {
                    // The enumerated entries are full paths, so their file names are compared with
                    // the stored names.
                    if (!(Path.GetFileName(filepath).StartsWith(patchExpansionFile)) && !(Path.GetFileName(filepath).Equals(mainExpansionFile)))
                    {
                        File.Delete(filepath);
                        Log.Info("SC", "Deleted old content file " + filepath);
                    }
                }
            }
        }

        // Posted to the UI thread. Byte counts are shifted right by 8 (divided by 256) so they fit
        // the int progress bar, e.g. 300,000,000 bytes become a maximum of 1,171,875.
        private void UpdateFileCopyUIProgress()
        {
            if (progressBar != null)
            {
                progressBar.Max = (int)(Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionMainFileSizeBytes >> 8);
                progressBar.Progress = currentProgress >> 8;
            }
            UpdateProgress(currentProgress, Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionMainFileSizeBytes);
        }


        // Receives the number of bytes copied so far. The copy counts as finished only when that
        // number equals the expected main file size exactly.
        private void UpdateFileCopyProgress(long progress)
        {
            currentProgress = (int)progress;
            bool finished = (progress == Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionMainFileSizeBytes);
            // Limit how often UI is updated to avoid the accumulation of Actions on
            // the UI thread thus allowing this to happen more frequently.
            long timestampMs = TimeHelper.TotalMilliseconds;
            
            // After a post at 5000 ms, calls at 5400 and 5900 ms are skipped and one at 6100 ms
            // posts; the finishing call always posts, so the bar ends full.
            if ((timestampMs - lastUIUpdate > 1000) || finished)
            {
                lastUIUpdate = timestampMs;
                Android.Util.Log.Info("SC", "Updating progress to " + currentProgress);
                
                RunOnUiThread(UpdateFileCopyUIProgress);
            }

            // The finished copy launches the game directly, without calling
            // ValidateExpansionFiles.
            if (finished)
            {
                Android.Util.Log.Info("SC", "ValidateExpansionFiles ok, starting game");
                TryStartSoulcraft();
            }
        }


        // Checks only that the files exist, not what they contain. The patch file is required only
        // when the platform gives it a nonzero size, and the &= means both files must exist for
        // the result to be true.
        private bool AreExpansionFilesReady()
        {
            Boolean mainFileExists = Delta.Utilities.Helpers.FileHelper.Exists((FileHelper.GetSdCardPath() + "/" + mainExpansionFile));
            Android.Util.Log.Info("Delta", "Checking for file " + FileHelper.GetSdCardPath() + "/" + mainExpansionFile + " result = " + mainFileExists);
            if (Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionPatchFileSizeBytes != 0)
            {
                mainFileExists &= Delta.Utilities.Helpers.FileHelper.Exists((FileHelper.GetSdCardPath() + "/" + patchExpansionFile));
                Android.Util.Log.Info("Delta", "Checking for file " + FileHelper.GetSdCardPath() + "/" + patchExpansionFile + " result = " + mainFileExists);
            }
            return mainFileExists;
        }

        void InitializeDownload()
        {
            // GetExpansionFiles returns false when the service needs no download; the files are
            // then validated and, on success, the game starts without showing the download UI.
            if (!GetExpansionFiles())
            {
                if (ValidateExpansionFiles())
                {
                    // Already downloaded.. continue on.
                    TryStartSoulcraft();
                    return;
                }
            }

            // This static event is unsubscribed in OnDestroy; the two must stay paired so the
            // service does not call into a destroyed activity.
            DownloaderService.OnDownloadFinished += OnDownloadFinished;

            // Display the UI controls
            progressBar.Visibility = ViewStates.Visible;
            pauseButton.Visibility = ViewStates.Visible;
            wifiSettingsButton.Visibility = ViewStates.Visible;
            progressText.Visibility = ViewStates.Visible;
            statusText.Visibility = ViewStates.Visible;

            statusText.Text = "Connecting to download service, please wait";
            progressText.Text = "";
            isPaused = false;
            downloadFailed = false;

            UpdatePauseButton();

            Delta.Utilities.Helpers.Log.Info("downloaderServiceConnection created");
        }

        // Handler for the service's static finish event. ValidateExpansionFiles posts its UI
        // changes through RunOnUiThread.
        private void OnDownloadFinished()
        {
            Delta.Utilities.Helpers.Log.Info("Got a download finished event");
            if (ValidateExpansionFiles())
            {
                TryStartSoulcraft();
            }
        }

        // Resets every download record in the database so the service fetches the files again,
        // then re-runs the setup and reconnects an existing stub to the service.
        private void RestartDownload()
        {
            downloadFailed = false;
            DownloadsDatabase.GetDownloads();
            DownloadsDatabase.ResetAllDownloads();
            InitializeDownload();
            if (downloaderServiceConnection != null)
            {
                Log.Info("SC", "Reconnecting to dl service");
                downloaderServiceConnection.Connect(this);
            }
            else
            {
                Log.Info("SC", "DL service not connected");
            }
        }

        private void OnPauseClicked(object sender, EventArgs e)
        {
            // One button with three meanings, checked in order: after a failure it retries, while
            // waiting for cellular permission it grants that permission, and otherwise it toggles
            // pause.
            if (downloadFailed)
            {
                RestartDownload();
            }
            else
            {
                // IMPORTANT - Execute the following code if you want to proceed with the download even though the phone is connected
                // to a cellular connection that has data transfer restrictions. Be careful about not allowing this, you may rack up
                // big costs for your users if they aren't using WiFi! In case you dont allow this, display a warning to
                // the user saying that the game is in dire need of a better connection.
                if (waitingForCelularPermission)
                {
                    isPaused = false;
                    waitingForCelularPermission = false;
                    // Setting this flag in the downloads database lets the service continue over a
                    // cellular connection once asked to.
                    DownloadsDatabase.Flags |= ServiceFlags.FlagsDownloadOverCellular; //Set the flag
                    downloaderService.RequestContinueDownload();
                }
                else if (downloaderService != null)
                {
                    // Toggle the pause state of the download service
                    if (isPaused)
                    {
                        downloaderService.RequestContinueDownload();
                        isPaused = false;
                    }
                    else
                    {
                        downloaderService.RequestPauseDownload();
                        isPaused = true;
                    }
                }
            }

            // Update UI
            UpdatePauseButton();
        }

        // Text is chosen by priority: failed shows "Retry", paused shows resume, and everything
        // else shows pause.
        private void UpdatePauseButton()
        {
            if (pauseButton == null)
            {
                Log.Info("SC", "Trying to use non-existing button :(");
                return;
            }

            if (downloadFailed)
            {
                pauseButton.Enabled = true;
                pauseButton.Text = "Retry";
            }
            else if (isPaused)
            {
                pauseButton.Text = Resources.GetString(Resource.String.text_button_resume);
            }
            else
            {
                pauseButton.Text = Resources.GetString(Resource.String.text_button_pause);
            }
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            // This command is sent to the downloader service to cause it to stop downloading
            Log.Info("SC", "RequestAbortDownload");
            // Sends an abort to the service; this relies on downloaderService having been set by
            // OnServiceConnected.
            downloaderService.RequestAbortDownload();
            isPaused = true;
        }

        private void OnWifiSettingsClicked(object sender, EventArgs e)
        {
            // Opens the system Wi-Fi settings screen so the user can switch networks.
            StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }


        //
        // The following methods are IDownloaderClient implementations.
        //
        #region IDownloaderClient implementation

        public void OnServiceConnected(Messenger m)
        {
            // Builds a proxy from the service's messenger, then hands the service this client's
            // messenger so progress and state updates come back here. The stub is created before
            // Connect in GetExpansionFiles, so it exists by the time this runs.
            Delta.Utilities.Helpers.Log.Info("Downloader service connected");
            downloaderService = ServiceMarshaller.CreateProxy(m);
            downloaderService.OnClientUpdated(downloaderServiceConnection.GetMessenger());
        }

        // Shifting right by 10 gives kilobytes; a dot is then inserted before the last three
        // digits. For example, 5,242,880 and 1,048,576,000 bytes show as "5.120KB /1024.000KB".
        // Values under 1000 KB have no dot, e.g. "512".
        void UpdateProgress(long current, long overall)
        {
            string progressStringDL = (current >> 10).ToString();
            int retdp = progressStringDL.Length - 3;
            if (retdp > 0)
            {
                progressStringDL = progressStringDL.Insert(retdp, ".");
            }
            string progressStringMax = (overall >> 10).ToString();
            int maxdp = progressStringMax.Length - 3;
            if (maxdp > 0)
            {
                progressStringMax = progressStringMax.Insert(maxdp, ".");
            }

            if (progressText != null)
            {
                progressText.Text = progressStringDL + "KB /" + progressStringMax + "KB";
            }
        }

        // Uses the same divide-by-256 scaling as the file-copy path so large byte counts fit the
        // int progress bar.
        public void OnDownloadProgress(DownloadProgressInfo progress)
        {
            //progress.OverallProgress = current progress in bytes
            //progress.OverallTotal = max progress in bytes
            progressBar.Max = (int)(progress.OverallTotal >> 8);
            progressBar.Progress = (int)(progress.OverallProgress >> 8);
            UpdateProgress(progress.OverallProgress, progress.OverallTotal);
        }

        public void OnDownloadStateChanged(ExpansionDownloader.DownloaderState newState)
        {
            Delta.Utilities.Helpers.Log.Info("newState: " + newState);

            // Updating the status text only on a change keeps it from overwriting the
            // cellular-permission message set further down when the same state is reported again.
            if (downloaderState != newState)
            {
                downloaderState = newState;
                statusText.Text = ExpansionDownloader.Service.Helpers.GetDownloaderStringFromState(newState);
            }

            bool showDashboard = false;
            // States not listed in the switch, Completed among them, keep the spinner-style
            // indeterminate bar; only the listed non-connecting states switch to a real bar.
            bool indeterminate = true;
            bool closeApp = false;
            switch (newState)
            {
                case ExpansionDownloader.DownloaderState.Idle:
                case ExpansionDownloader.DownloaderState.FetchingUrl:
                case ExpansionDownloader.DownloaderState.Connecting:
                    break;
                case ExpansionDownloader.DownloaderState.Downloading:
                    indeterminate = false;
                    break;
                case ExpansionDownloader.DownloaderState.FailedUnlicensed:
                case ExpansionDownloader.DownloaderState.FailedFetchingUrl:
                case ExpansionDownloader.DownloaderState.Failed:
                    indeterminate = false;
                    break;
                case ExpansionDownloader.DownloaderState.PausedWifiDisabledNeedCellularPermission:
                case ExpansionDownloader.DownloaderState.PausedNeedCellularPermission:
                    indeterminate = false;
                    showDashboard = true;
                    break;
                case ExpansionDownloader.DownloaderState.PausedByRequest:
                    indeterminate = false;
                    break;
                case ExpansionDownloader.DownloaderState.PausedRoaming:
                case ExpansionDownloader.DownloaderState.PausedSdCardUnavailable:
                    indeterminate = false;
                    break;
                case ExpansionDownloader.DownloaderState.FailedCanceled:
                    indeterminate = false;
                    closeApp = true;
                    break;
            }

            if (newState != ExpansionDownloader.DownloaderState.Completed)
            {
                if (showDashboard)
                {
                    // Show a warning that lets the user choose if they want to continue downloading over cellular or not. Implement this if you launch
                    // outside Google Play.
                    waitingForCelularPermission = true;
                    // Flagging the wait and marking the download paused makes the next
                    // pause-button click take the cellular-permission branch in OnPauseClicked.
                    statusText.Text = Resources.GetString(Resource.String.text_paused_cellular);
                    isPaused = true;
                }
                progressBar.Indeterminate = indeterminate;
            }
            else
            {
                Log.Info("SC", "Download finished");
                // On completion the bar is filled and the files are validated before the game can
                // start; a failed validation leaves the Retry button instead.
                progressBar.Progress = progressBar.Max;
                UpdateProgress(progressBar.Progress, progressBar.Max);
                if (ValidateExpansionFiles())
                {
                    TryStartSoulcraft();
                }
            }

            if (closeApp)
            {
                Android.Util.Log.Info("SC", "Download canceled, closing app");
                // A cancelled download closes the activity instead of starting the game.
                this.Finish();
            }

            // Runs last so the button reflects any isPaused change made above.
            UpdatePauseButton();
        }
        #endregion

        private bool GetExpansionFiles()
        {
            bool isAvailable = false;
            // The rebuilt intent copies the launch action and categories so that tapping the
            // download notification reopens this activity the way the launcher does; NewTask and
            // ClearTop reuse the existing task.
            Intent launchIntent = this.Intent;
            Intent intent = new Intent(this, typeof(DownloaderActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            intent.SetAction(launchIntent.Action);

            if (launchIntent.Categories != null)
            {
                foreach (string category in launchIntent.Categories)
                {
                    intent.AddCategory(category);
                }
            }

            // Build PendingIntent used to open this activity when user
            // taps the notification.
            PendingIntent pendingIntent = PendingIntent.GetActivity(
                this, 0, intent, PendingIntentFlags.UpdateCurrent);

            // Request to start the download
            DownloadServiceRequirement startResult = DownloaderService.StartDownloadServiceIfRequired(
                    this, pendingIntent, typeof(SoulcraftDownloaderService));
            // Any result other than NoDownloadRequired means the service is downloading, so a
            // client stub is created and connected. The method returns true only in that case.
            Android.Util.Log.Info("Delta", "StartDownloadServiceIfRequired RETURNED " + startResult);
            
            // If download has started, initialize this activity to show
            // download progress.
            if (startResult != DownloadServiceRequirement.NoDownloadRequired)
            {
                // This is where you do set up to display the download
                // progress (next step).
                downloaderServiceConnection = ClientMarshaller.CreateStub(this, typeof(SoulcraftDownloaderService));
                if (downloaderServiceConnection != null)
                {
                    Android.Util.Log.Info("Delta", "StartDownloadService connecting to service");
                    downloaderServiceConnection.Connect(this);
                    
                }

                isAvailable = true;
            }

            return isAvailable;
        }

        //Here we let the OBB files be checked before we start the game
        private bool ValidateExpansionFiles()
        {
            // The main file is opened as a zip and checked against the expected size, and an
            // invalid file is deleted so the next check treats it as missing. Any exception while
            // opening, validating or closing counts as failure.
            FileHelper.ResetSdCardCheck();
            bool allfilesValid = true;
            try
            {
                var filepath = FileHelper.GetSdCardPath() + "/" + mainExpansionFile;
                Android.Util.Log.Info("SC", "Checking validity of file " + filepath);
                var expansionFile = ZipFile.Open(filepath);
                allfilesValid &= ((expansionFile != null) && expansionFile.Validate(Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionMainFileSizeBytes));
                if (expansionFile == null)
                    Android.Util.Log.Info("SC", "Main zip file not found!");
                expansionFile.Close();
                if (!allfilesValid && File.Exists(filepath))
                {
                    Android.Util.Log.Info("Delta", "File is invalid, removing main file now");
                    File.Delete(filepath);
                }

                // We don't check for patch if it is length 0
                if (Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionPatchFileSizeBytes != 0)
                {
                    filepath = FileHelper.GetSdCardPath() + "/" + patchExpansionFile;
                    Android.Util.Log.Info("SC", "Checking validity of file " + filepath);
                    var mainFile = ZipFile.Open(filepath);
                    allfilesValid &= ((mainFile != null) && mainFile.Validate(Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionPatchFileSizeBytes));
                    mainFile.Close();
                    if (!allfilesValid && File.Exists(filepath))
                    {
                        Android.Util.Log.Info("Delta", "File is invalid, removing patch file now");
                        File.Delete(filepath);
                    }
                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Info("SC", "Caught exception in validation, will fail now " + e.Message);
                allfilesValid = false;
            }


            // Both outcomes post their UI changes through RunOnUiThread, so this method also works
            // when called off the UI thread. On failure, SetSTatusTextFailed turns the pause
            // button into Retry.
            if (allfilesValid)
            {
                Android.Util.Log.Info("SC", "File is valid");
                if (downloaderServiceConnection != null)
                {
                    // The reference is dropped without disconnecting; OnDestroy disconnects only
                    // while it is still set.
                    downloaderServiceConnection = null;
                }

                RunOnUiThread(SetStatusTextFinished);
                readyToStart = true;
            }
            else
            {
                Android.Util.Log.Info("SC", "File is InValid");
                RunOnUiThread(SetSTatusTextFailed);
            }

            return allfilesValid;
        }

        private void SetStatusTextFinished()
        {

            // Shows the combined expected size of main and patch as fully done, e.g. sizes of
            // 300,000 and 0 bytes give "292KB /292KB".
            long obbTotalBytes = Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionMainFileSizeBytes + Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().ExpansionPatchFileSizeBytes;
            UpdateProgress(obbTotalBytes, obbTotalBytes);
            statusText.Text = "";
        }

        private void SetSTatusTextFailed()
        {
            statusText.Text = Resources.GetString(Resource.String.text_validation_failed);
            // Setting downloadFailed makes the next pause-button click call RestartDownload.
            downloadFailed = true;
            UpdatePauseButton();
        }

        protected override void OnDestroy()
        {
            // Unsubscribing the static event keeps the service from holding and calling this
            // destroyed activity.
            DownloaderService.OnDownloadFinished -= OnDownloadFinished;

            if (downloaderServiceConnection != null)
            {
                downloaderServiceConnection.Disconnect(this);
                downloaderServiceConnection = null;
            }

            if (downloaderService != null)
            {
                downloaderService = null;
            }
            base.OnDestroy();
        }

        private void TryStartSoulcraft()
        {
            if (!startingGame)
            {
                startingGame = true;
                // A one-shot 2000 ms timer (AutoReset false) delays the launch; startingGame stops
                // repeated calls from the copy, state-change, finish-event and OnCreate paths from
                // starting more timers.
                launchTimer = new System.Timers.Timer(2000);
                launchTimer.Elapsed += StartGameActivity;
                launchTimer.AutoReset = false;
                launchTimer.Start();
            }
        }

        private void StartGameActivity(Object source, System.Timers.ElapsedEventArgs e)
        {
            Delta.Utilities.Helpers.Log.Info("Starting activity");
            // Called from the timer's Elapsed event, which System.Timers.Timer raises on a
            // thread-pool thread, not on the UI thread.
            StartActivity(typeof(Delta.Platforms.MonoDroid.MonoDroidActivity));
        }
    }
}
