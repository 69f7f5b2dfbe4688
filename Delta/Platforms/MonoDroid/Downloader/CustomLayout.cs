/*
 * A RelativeLayout subclass that layout XML can name, holding a back-reference to the downloader
 * activity that inflates it.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace Delta.Platforms.MonoDroid.Downloader
{
    /// <summary>
    /// Register gives the class this Java name so the layout inflater can create it; the
    /// constructors match the ones the inflater and runtime call, the IntPtr one wrapping an
    /// existing Java object.
    /// </summary>
    [Register("android/widget/CustomLayout")]
    public class CustomLayout : RelativeLayout
    {
        public CustomLayout(Context context) : base(context) { }
        public CustomLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CustomLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public CustomLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>
        /// Set by DownloaderActivity.OnCreate right after inflation, so it is null before that.
        /// </summary>
        public DownloaderActivity Activity;
        private bool startActivityExecuted;
        private int count;
    }
}
