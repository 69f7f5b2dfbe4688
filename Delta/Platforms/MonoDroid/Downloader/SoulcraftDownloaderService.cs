/*
 * Configures the expansion downloader service for this game by supplying its alarm receiver, store
 * licensing key and salt.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using ExpansionDownloader.Service;

namespace Delta.Platforms.MonoDroid.Downloader
{
    public class SoulcraftDownloaderService : DownloaderService
    {
        protected override string AlarmReceiverClassName
        {
            get
            {
                // The service needs the receiver's full type name to target AlarmReceiver, which
                // starts this service again when the alarm fires.
                return typeof(AlarmReceiver).FullName;
            }
        }

        protected override string PublicKey
        {
            get
            {
                // The key comes from the per-platform version info.
                return Delta.SoulcraftVersionInfo.PlatformHelper.GetPlatform().StorePublicKey;
            }
        }

        protected override byte[] Salt
        {
            get
            {
                // A new array with the same fixed contents is returned on every read.
                return new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 };
            }
        }
    }
}
