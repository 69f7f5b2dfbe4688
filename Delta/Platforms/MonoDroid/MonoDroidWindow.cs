using System;

using Android.App;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Views;

using BralaVan;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Impl;
using Delta.Utilities.Datatypes;

namespace Delta.Platforms.MonoDroid
{
    /// <summary>
    /// The window operated by foundation.
    /// </summary>
    [Preserve( AllMembers = true )]
    public class MonoDroidWindow : IWindow
    {
        #region Events

        /// <summary>
        /// Static hooks, so a single handler per kind covers the whole process; the bool result
        /// tells whether the event was consumed.
        /// </summary>
        public delegate bool TouchEventHandler( MotionEvent e );
        public static TouchEventHandler TouchEvent;

        public delegate bool KeyEventHandler( Keycode keyCode, KeyEvent e );
        public static KeyEventHandler KeyDownEvent;
        public static KeyEventHandler KeyUpEvent;

        public delegate bool GenericMotionEventHandler( MotionEvent e );
        public static GenericMotionEventHandler GenericMotionEvent;

        public event RunDelegate ResizeEvent;

        #endregion

        #region Fields

        private string cachedTitle = "";

        #endregion

        #region Accessors

        /// <summary>
        /// Handle to the window.
        /// </summary>
        public IntPtr Handle
        {
            get { return ViewportHandle; }
        }

        /// <summary>
        /// The title of the window.
        /// </summary>
        public string Title
        {
            // The setter ignores its value, so the title always stays empty.
            get { return cachedTitle; }
            set { }
        }

        /// <summary>
        /// Icon of the window.
        /// </summary>
        public string Icon
        {
            set { }
        }

        /// <summary>
        /// Get whether the render cursor is visible.
        /// </summary>
        public bool IsCursorVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Offset of the viewport. (0, 0) is upper left corner of monitor (windowed or fullscreen).
        /// </summary>
        public Point Location
        {
            get { return Point.Zero; }
        }

        /// <summary>
        /// Handle to the viewport.
        /// </summary>
        public IntPtr ViewportHandle
        {
            get { return MonoDroidActivity.OurGameView.Handle; }
        }

        /// <summary>
        /// Offset of the viewport to the window. In windowed mode that is only for borders, in fullscreen this is always (0, 0).
        /// </summary>
        public Point ViewportOffset
        {
            get { return Point.Zero; }
        }

        /// <summary>
        /// Resolution of the game.
        /// </summary>
        public int ViewportPixelWidth
        {
            // Takes its value from MonoDroidActivity.DisplaySize, not from the view's own measured
            // size.
            get { return (int)MonoDroidActivity.DisplaySize.Width; }
        }

        /// <summary>
        /// Resolution of the game.
        /// </summary>
        public int ViewportPixelHeight
        {
            get { return (int)MonoDroidActivity.DisplaySize.Height; }
        }

        /// <summary>
        /// Get whether the window is focused.
        /// </summary>
        public bool IsFocused
        {
            get { return MonoDroidActivity.Current.HasWindowFocus; }
        }

        private Color backgroundColor;
        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                // Only calls the view when the colour changes. Components in 0 to 1 are scaled to
                // bytes, for example 0.5 gives 127.
                if ( backgroundColor != value )
                {
                    backgroundColor = value;
                    MonoDroidActivity.OurGameView.SetBackgroundColor( Android.Graphics.Color.Argb( (int)( value.A * 255f ), (int)( value.R * 255f ), (int)( value.G * 255f ), (int)( value.B * 255f ) ) );
                }
            }
        }

        #endregion

        #region Constructor

        public MonoDroidWindow()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The new size is not stored; subscribers have to read the viewport properties again.
        /// </summary>
        public void Resize( int newWidth, int newHeight )
        {
            if ( ResizeEvent != null )
            {
                ResizeEvent();
            }
        }

        public void HandlePlatformEvents()
        {
            // Do nothing here!
        }

        /// <summary>
        /// Close the window (and the game).
        /// </summary>
        public void Close()
        {
            MonoDroidActivity.Quit();
        }

        /// <summary>
        /// Show the render (mouse) cursor.
        /// </summary>
        public void ShowCursor()
        {
        }

        /// <summary>
        /// Hide the render (mouse) cursor.
        /// </summary>
        public void HideCursor()
        {
        }

        /// <summary>
        /// The message goes into the dialog title and the method returns straight away with true,
        /// so it never waits for the user.
        /// </summary>
        public bool ShowErrorDialog( string message )
        {
            Dialog dialog = new Dialog( MonoDroidActivity.CurrentContext );
            dialog.SetTitle( message );
            dialog.SetCanceledOnTouchOutside( true );
            dialog.Show();

            return true;
        }

        public void ShowWarningDialog( string message )
        {
            Dialog dialog = new Dialog( MonoDroidActivity.CurrentContext );
            dialog.SetTitle( message );
            dialog.SetCanceledOnTouchOutside( true );
            dialog.Show();
        }

        public void OpenWebsite( string url )
        {
            // Disposing the intent after StartActivity only frees the managed wrapper; the
            // activity has already been launched.
            using ( Intent browserIntent = new Intent( Intent.ActionView ) )
            {
                browserIntent.SetData( Android.Net.Uri.Parse( url ) );
                MonoDroidActivity.Current.StartActivity( browserIntent );
            }
        }

        #endregion
    }
}
