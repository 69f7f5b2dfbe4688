using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;
using BralaVan;

namespace Delta.Platforms.MonoDroid
{
	public partial class MonoDroidActivity
	{
        #region Toasts
 

		/// <summary>
		/// A second press within 2000 ms of the first finishes the activity and ends the process;
		/// otherwise (and always for the first press, while lastBackButtonTime is -1) the time is
		/// stored and the hint is shown.
		/// </summary>
		public static void ShowBackButtonHint(string message)
		{
			if (lastBackButtonTime >= 0 && Time.Milliseconds - lastBackButtonTime < 2000)
			{
				Current.Finish();
				System.Environment.Exit(0);
			}
			else
			{
				lastBackButtonTime = Time.Milliseconds;
				Toast.MakeText(CurrentContext, message, ToastLength.Short).Show();
			}
		}

        #endregion
    }
}
