using System.IO;
using Android.Content.Res;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// File access for the engine: files on the device and the assets packed into the app.
	/// </summary>
	public static class FileHelper
	{
		#region Variables
		/// <summary>
		/// Found once per start and forgotten by ResetSdCardCheck.
		/// </summary>
		private static string sdCardPath;
		#endregion

		#region Properties
		/// <summary>
		/// The app's assets, set by the activity when it starts.
		/// </summary>
		public static AssetManager AssetManager { get; set; }
		#endregion

		#region Methods
		public static Stream Open(string filePath, FileMode mode, FileAccess access, FileShare share)
		{
			return File.Open(filePath, mode, access, share);
		}

		/// <summary>
		/// Makes the next GetSdCardPath look for the external storage again, which may have been
		/// mounted or removed since.
		/// </summary>
		public static void ResetSdCardCheck()
		{
			sdCardPath = null;
		}
		#endregion
	}
}
