/*
 * Declares the delegate signatures for activity lifecycle, sign-in, activity-result, back button
 * and home button notifications, plus horizontal and vertical alignment enums with edge, Center
 * and Strech options.
 */
using Android.Views;
using Delta.Utilities.Datatypes;
using Android.App;
using Android.Content;
using Android.OS;
using Delta.Platforms.MonoDroid.PlayServices;
using Java.Lang;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Auth.Api.SignIn;

namespace Delta.Platforms.MonoDroid
{
    public delegate void InvalidateAllContentDelegate();
    public delegate void SignInDelegate();
    /// <summary>
    /// Takes the same parameters as ActivityResultDelegate but returns a bool to the caller.
    /// </summary>
    public delegate bool ResultActivityResultDelegate(int requestCode, Result resultCode, Intent data);
    public delegate void ActivityResultDelegate(int requestCode, Result resultCode, Intent data);
    public delegate void ActivityCreate();
    public delegate void ActivityDestroy();
    public delegate void BackButtonPressed();
    public delegate void HomeButtonPressed();

    public enum HorizontalAlignment
    {
        Left,
        Right,
        Center,
        Strech
    }
    public enum VerticalAlignment
    {
        Top,
        Bottom,
        Center,
        Strech
    }
}
