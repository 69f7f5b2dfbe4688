using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using LicenseVerificationLibrary;
using LicenseVerificationLibrary.Policy;
using LicenseVerificationLibrary.Util;
using LicenseVerificationLibrary.Obfuscator;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using SoulcraftVersionInfo;

namespace Delta.Platforms.MonoDroid
{
	public partial class MonoDroidActivity
	{
        public static string LicenseReceipt { get; set; }
        public static string LicenseSignature { get; set; }

        /// <summary>
        /// Runs only on API 19 and above. It ORs the hide-navigation, fullscreen, layout and
        /// immersive flags into the decor view's current flags, so bits already set stay set.
        /// </summary>
        private void EnableImmersiveMode()
        {
            if ((int)Build.VERSION.SdkInt >= 19)
            {
                int visibility = (int)Window.DecorView.SystemUiVisibility;
                visibility |= (int)((SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen));
                
                visibility |= (int)SystemUiFlags.LayoutHideNavigation;
                visibility |= (int)SystemUiFlags.LayoutFullscreen;
                visibility |= (int)SystemUiFlags.ImmersiveSticky;
                visibility |= (int)SystemUiFlags.Immersive;
                visibility |= (int)SystemUiFlags.LayoutStable;

                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)visibility;
            }
        }

        public static bool LicenseCheckRunning = false;

        public static void UpdateLicenseData()
        {
            Log.Info("Delta", "UpdateLicenseData called");
            LicenseReceipt = "";
            LicenseSignature = "";
            
            var context = MonoDroidActivity.CurrentContext;
            
            string deviceId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
            byte[] SALT = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
				11, 12, 13, 14, 15, 16, 17, 18,
				19, 20};
            var policy = new ApkExpansionPolicy(context, new AesObfuscator(SALT, context.PackageName, deviceId));
            // The reset is done before the check so it starts without any cached license data in
            // the policy.
            policy.ResetPolicy();

            LicenseChecker checker = new LicenseChecker(context, policy, SoulcraftVersionInfo.PlatformHelper.GetPlatform().StorePublicKey);
            LicenseCheckRunning = true;
            checker.CheckAccess(new PaidPlatformCheckerCallback(policy));

            // Nothing in this method clears the flag, so it returns only once other code sets
            // LicenseCheckRunning to false, sleeping 1 ms per pass while it waits.
            while (LicenseCheckRunning)
            {
                Thread.Sleep(1);
            }
        }
    }
}
