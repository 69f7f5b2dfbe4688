/*
 * Reapplies full-screen immersive flags to a window's decor view whenever the system UI visibility
 * changes. This hides the navigation and status bars again after they are shown, on SDK level 19
 * and above only.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Delta.Platforms.MonoDroid
{
    [Preserve( AllMembers = true )]
    public class SystemUiVisibiltyListener : Java.Lang.Object, View.IOnSystemUiVisibilityChangeListener
    {
        Window window;

        public SystemUiVisibiltyListener( Window window )
        {
            this.window = window;
        }

        #region IOnSystemUiVisibilityChangeListener implementations
        public void OnSystemUiVisibilityChange( StatusBarVisibility visibility )
        {
            // The immersive flags exist only from SDK level 19, so earlier versions leave
            // visibility unchanged.
            if ( (int)Build.VERSION.SdkInt < 19 )
                return;

            // Starts from the current flags so bits set elsewhere are kept and only the hiding
            // flags are ORed in.
            int vis = (int)window.DecorView.SystemUiVisibility;

            // Navigation bar hiding:  Backwards compatible to ICS.
            vis |= (int)SystemUiFlags.HideNavigation;

            // Status bar hiding: Backwards compatible to Jellybean
            vis |= (int)SystemUiFlags.Fullscreen;

            // Immersive mode: Backward compatible to KitKat.
            vis |= (int)SystemUiFlags.Immersive
                     | (int)SystemUiFlags.ImmersiveSticky
                     | (int)SystemUiFlags.LayoutStable
                     | (int)SystemUiFlags.LayoutHideNavigation
                     | (int)SystemUiFlags.LayoutFullscreen;

            window.DecorView.SystemUiVisibility = (StatusBarVisibility)vis;
        }
        #endregion
    }
}
