using System;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem
{
	/// <summary>
	/// Base of every piece of content (shaders, meshes, levels, sounds, music, XML, ...). Load
	/// finds the content's entry in the content list through the ContentManager, has the derived
	/// class load the entry's file (LoadData) and take over what it loaded (UpdateData). Content
	/// without a file, or whose file fails to load, gets the class's fallback data
	/// (LoadFallbackData) instead. Dispose hands the loaded data to DisposeData.
	/// </summary>
	public abstract class Content : IDisposable
	{
		#region Variables
		/// <summary>
		/// The content list entry this content is loaded from, found by Load unless a derived
		/// class chose one before.
		/// </summary>
		protected ContentData data;

		private readonly ContentType type;
		private readonly object loadLock = new object();
		private bool isLoaded;
		private object nativeData;
		#endregion

		#region Properties
		public string Name { get; private set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Content looked up by name is loaded right away when loadNow is set; content made in
		/// code (an empty name) or loaded on first use passes false or is loaded by its class.
		/// </summary>
		protected Content(string setName, ContentType setType, bool loadNow)
		{
			Name = setName;
			type = setType;
			if (loadNow && !string.IsNullOrEmpty(Name))
				Load();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Loads the content unless it is loaded already.
		/// </summary>
		public void Load()
		{
			lock (loadLock)
			{
				if (isLoaded)
					return;
				if (data == null && ContentManager.Instance != null)
					data = ContentManager.Instance.GetContentData(this, Name, type);
				object loadedData = null;
				if (data == null)
					Log.Warning("Found no " + type + " content '" + Name + "' in the content list" +
						(ContentManager.Instance == null ? ": no content manager was started" : ""), false);
				else if (!string.IsNullOrEmpty(data.LocalFilePath))
				{
					try
					{
						loadedData = LoadData(data.LocalFilePath);
					}
					catch (Exception ex)
					{
						Log.Warning("Failed to load " + type + " content '" + Name + "' from '" + data.LocalFilePath + "': " +
							ex.Message, false);
					}
				}
				if (loadedData == null)
				{
					if (data != null)
						data.FailedToLoad = true;
					loadedData = LoadFallbackData();
				}
				nativeData = loadedData;
				isLoaded = true;
				if (ContentManager.Instance != null)
					ContentManager.Instance.AddLoadedContent(this, type);
				UpdateData(loadedData);
			}
		}

		/// <summary>
		/// Loads the content again from its file, also when it is loaded already.
		/// </summary>
		public void ForceLoad()
		{
			Unload();
			Load();
		}

		/// <summary>
		/// Releases the loaded data; a later Load loads the content again.
		/// </summary>
		public virtual void Dispose()
		{
			Unload();
		}

		private void Unload()
		{
			lock (loadLock)
			{
				if (!isLoaded)
					return;
				DisposeData(nativeData);
				nativeData = null;
				isLoaded = false;
			}
		}

		/// <summary>
		/// Loads the content's file, a path relative to the content folder, and returns what
		/// UpdateData takes over; null when nothing could be loaded.
		/// </summary>
		protected abstract object LoadData(string filename);

		/// <summary>
		/// Takes over the data LoadData or LoadFallbackData gave.
		/// </summary>
		protected abstract void UpdateData(object nativeData);

		/// <summary>
		/// Releases loaded data: disposable data is disposed.
		/// </summary>
		protected virtual void DisposeData(object nativeData)
		{
			var disposable = nativeData as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}

		/// <summary>
		/// The data to use when the content has no file or it failed to load; null (with a
		/// warning) for content that has no fallback.
		/// </summary>
		protected virtual object LoadFallbackData()
		{
			Log.Warning("No fallback data for the " + type + " content '" + Name + "'", false);
			return null;
		}

		/// <summary>
		/// Warns that a content file's version is not the one this code reads.
		/// </summary>
		public static void WarnInvalidVersion(string typeName, int expectedVersion, int foundVersion)
		{
			Log.Warning("Unable to load " + typeName + ": the data has version " + foundVersion +
				", but version " + expectedVersion + " is expected. Please update the content.", false);
		}

		public override string ToString()
		{
			return GetType().Name + "(" + Name + ")";
		}
		#endregion
	}
}
