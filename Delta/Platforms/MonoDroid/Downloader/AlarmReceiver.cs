/*
 * Restarts the expansion download flow when the downloader service's scheduled alarm broadcast
 * arrives.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using ExpansionDownloader.Service;
using Android.Util;

namespace Delta.Platforms.MonoDroid.Downloader
{
    public class AlarmReceiver : BroadcastReceiver
    {
        // This is the entry point from the downloader service
        public override void OnReceive(Context context, Intent intent)
        {
            Log.Info("SC", "AlarmReceiver received something");
            // The received intent goes to the downloader, which starts SoulcraftDownloaderService
            // only when the download still requires it; the type argument names the concrete
            // service subclass to run.
            DownloaderService.StartDownloadServiceIfRequired(context,
                    intent, typeof(SoulcraftDownloaderService));
        }
    }
}
