using System;
using System.IO;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// The directories the engine works in.
	/// </summary>
	public static class DirectoryHelper
	{
		/// <summary>
		/// Where the expansion (OBB) files are kept: the SD card folder.
		/// </summary>
		public static string GetBaseDirectory()
		{
			return FileHelper.GetSdCardPath();
		}

		/// <summary>
		/// Where the program keeps the data it writes (settings, downloads); on Android this is
		/// the app's private files directory, which is the user's Personal folder.
		/// </summary>
		public static string GetBaseDataDirectory()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.Personal,
				Environment.SpecialFolderOption.Create);
		}

		/// <summary>
		/// Deletes the directory with all its files and subdirectories, if it is there. A failure
		/// (a file in use, no right to delete) is thrown with throwOnError, else logged.
		/// </summary>
		public static void Delete(string path, bool throwOnError)
		{
			try
			{
				if (Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
			}
			catch (Exception ex) when (!throwOnError &&
				(ex is IOException || ex is UnauthorizedAccessException))
			{
				Log.Warning("Could not delete the directory " + path + ": " + ex.Message);
			}
		}
	}
}
