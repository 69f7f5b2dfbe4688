using System;
using System.IO;
using Android.Content.Res;
using Android.OS;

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
		/// Opens a file. With orFromAssets a file that is not there is opened from the app's
		/// assets (once the activity gave them) instead, by its path below the SD card folder (or
		/// the path itself when it is relative).
		/// </summary>
		public static Stream Open(string filePath, FileMode mode, bool orFromAssets)
		{
			if (orFromAssets && !File.Exists(filePath) && AssetManager != null)
				return AssetManager.Open(GetAssetName(filePath));
			return File.Open(filePath, mode);
		}

		/// <summary>
		/// Opens a file for reading. A content file (isContentFile) is a path relative to the
		/// content folder: it is read from the SD card folder when it is there (downloaded
		/// content), otherwise from the app's assets.
		/// </summary>
		public static Stream OpenFileAsStream(string filePath, bool isContentFile)
		{
			return Open(isContentFile ? GetSdCardPath(filePath) : filePath, FileMode.Open, isContentFile);
		}

		/// <summary>
		/// Opens a content file for reading, from the SD card folder or else from the assets.
		/// </summary>
		public static Stream OpenStreamFromSdCardOrNot(string filePath)
		{
			return OpenFileAsStream(filePath, true);
		}

		/// <summary>
		/// True when the file is there; with orInAssets also when the app's assets hold it.
		/// </summary>
		public static bool Exists(string filePath, bool orInAssets)
		{
			if (File.Exists(filePath))
				return true;
			if (!orInAssets || AssetManager == null)
				return false;
			string assetName = GetAssetName(filePath);
			return Array.IndexOf(AssetManager.List(Path.GetDirectoryName(assetName)), Path.GetFileName(assetName)) >= 0;
		}

		/// <summary>
		/// A content file as an open file descriptor with the byte range that holds the file, for
		/// media players: the file itself from the SD card folder, or its part of the app's
		/// packed assets.
		/// </summary>
		public static void GetStreamAsFD(string filePath, out ParcelFileDescriptor fileDescriptor,
			out long startOffset, out long length)
		{
			string sdCardFile = GetSdCardPath(filePath);
			if (File.Exists(sdCardFile))
			{
				fileDescriptor = ParcelFileDescriptor.Open(new Java.IO.File(sdCardFile), ParcelFileMode.ReadOnly);
				startOffset = 0;
				length = new FileInfo(sdCardFile).Length;
				return;
			}
			AssetFileDescriptor asset = AssetManager.OpenFd(GetAssetName(filePath));
			fileDescriptor = asset.ParcelFileDescriptor;
			startOffset = asset.StartOffset;
			length = asset.Length;
		}

		/// <summary>
		/// The folder for content and data on the SD card, found at the first call after a start
		/// or ResetSdCardCheck: the app's data folder.
		/// </summary>
		public static string GetSdCardPath()
		{
			if (sdCardPath == null)
				sdCardPath = DirectoryHelper.GetBaseDataDirectory();
			return sdCardPath;
		}

		/// <summary>
		/// The path of a content file in the SD card folder; rooted paths stay as they are.
		/// </summary>
		public static string GetSdCardPath(string relativePath)
		{
			return Path.Combine(GetSdCardPath(), relativePath);
		}

		public static string GetFilename(string filePath)
		{
			return Path.GetFileName(filePath);
		}

		/// <summary>
		/// The asset name of a file: its path below the SD card folder, or the path itself, with
		/// '/' between folders.
		/// </summary>
		private static string GetAssetName(string filePath)
		{
			string root = GetSdCardPath();
			if (filePath.StartsWith(root + Path.DirectorySeparatorChar))
				filePath = filePath.Substring(root.Length + 1);
			return filePath.Replace(Path.DirectorySeparatorChar, '/');
		}

		/// <summary>
		/// Makes the next GetSdCardPath look for the external storage again, which may have been
		/// mounted or removed since.
		/// </summary>
		public static void ResetSdCardCheck()
		{
			sdCardPath = null;
		}

		/// <summary>
		/// The app's data folder on the device's storage (the SD card), not checked for being
		/// there: the caller may create it.
		/// </summary>
		public static string GetUncheckedSdCardDataPath()
		{
			return DirectoryHelper.GetBaseDataDirectory();
		}

		public static bool Exists(string filePath)
		{
			return File.Exists(filePath);
		}

		/// <summary>
		/// Forgets what was found about the device's storage (the SD card folder), when the
		/// graphics device was reset: the app was away and the storage may have changed since.
		/// </summary>
		public static void Dispose()
		{
			ResetSdCardCheck();
		}
		#endregion
	}
}
