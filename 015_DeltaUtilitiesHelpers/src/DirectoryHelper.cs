using System;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// The directories the engine works in.
	/// </summary>
	public static class DirectoryHelper
	{
		/// <summary>
		/// Where the program's own files are.
		/// </summary>
		public static string GetBaseDirectory()
		{
			return AppContext.BaseDirectory;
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
	}
}
