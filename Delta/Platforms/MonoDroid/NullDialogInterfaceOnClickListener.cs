#region Using Directives

using Android.Content;

#endregion

namespace Delta.Platforms.MonoDroid
{
    // Click listener for android alert dialog buttons that does nothing when clicked.
    internal class NullDialogInterfaceOnClickListener : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        #region IDialogInterfaceOnClickListener Members

        /// <summary>
        /// Suits a button whose only job is the dialog's default dismissal.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            // do nothing
        }

        #endregion
    }
}
