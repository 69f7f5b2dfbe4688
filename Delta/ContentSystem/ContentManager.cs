using System;
using System.Collections.Generic;
using BralaVan;
using BralaVan.Dynamic;

namespace Delta.ContentSystem
{
	/// <summary>
	/// Knows all content of the game: made at start (the Factory picks the platform's
	/// implementation), it reads the content list and from then on tells each content class
	/// which entry, and so which file, it loads.
	/// </summary>
	public abstract class ContentManager : DynamicModule
	{
		#region Constants
		/// <summary>
		/// The content list and the content's files are at the root of the content folder (the
		/// app's assets, or its folder on the SD card for downloaded content).
		/// </summary>
		protected const string LocalContentPath = "";
		#endregion

		#region Variables
		/// <summary>
		/// The content list's entries by name.
		/// </summary>
		protected Dictionary<string, List<ContentData>> contentDataDictionary =
			new Dictionary<string, List<ContentData>>();

		/// <summary>
		/// The images and shaders loaded since the last Dispose, which hold data of the graphics
		/// device; Dispose releases them.
		/// </summary>
		private readonly List<WeakReference<Content>> graphicsContent = new List<WeakReference<Content>>();
		#endregion

		#region Properties
		/// <summary>
		/// The content manager made at start, null before.
		/// </summary>
		public static ContentManager Instance { get; private set; }

		/// <summary>
		/// Set by the content server, which runs with no content yet: an empty content list or
		/// an empty shader is then no error.
		/// </summary>
		public static bool IgnoreNoContentForContentServer { get; set; }
		#endregion

		#region Constructor
		protected ContentManager()
			: base("ContentManager", typeof(Time))
		{
			Instance = this;
			LoadContentList(LocalContentPath);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Every entry of the content list of this type (an empty list while there is no content
		/// manager).
		/// </summary>
		public static List<ContentData> GetAllContentDatasForAType(ContentType type)
		{
			var result = new List<ContentData>();
			if (Instance == null)
				return result;
			foreach (List<ContentData> entries in Instance.contentDataDictionary.Values)
				foreach (ContentData entry in entries)
					if (entry.Type == type)
						result.Add(entry);
			return result;
		}

		/// <summary>
		/// Fills contentDataDictionary from the content list in localContentPath.
		/// </summary>
		protected abstract void LoadContentList(string localContentPath);

		/// <summary>
		/// The entry the content class loads: the first of this name and type, null when the list
		/// has none.
		/// </summary>
		protected internal virtual ContentData GetContentData(Content contentClass, string name, ContentType type)
		{
			List<ContentData> entries;
			if (name != null && contentDataDictionary.TryGetValue(name, out entries))
				foreach (ContentData entry in entries)
					if (entry.Type == type)
						return entry;
			return null;
		}

		/// <summary>
		/// Keeps loaded content that holds data of the graphics device (images and shaders) for
		/// Dispose.
		/// </summary>
		internal void AddLoadedContent(Content content, ContentType type)
		{
			if (type == ContentType.Image || type == ContentType.Shader)
				lock (graphicsContent)
					graphicsContent.Add(new WeakReference<Content>(content));
		}

		/// <summary>
		/// Releases the loaded images and shaders (when the graphics device was reset, their
		/// textures and programs are gone with it); they load again when used next.
		/// </summary>
		public void Dispose()
		{
			var loaded = new List<Content>();
			lock (graphicsContent)
			{
				foreach (WeakReference<Content> reference in graphicsContent)
				{
					Content content;
					if (reference.TryGetTarget(out content))
						loaded.Add(content);
				}
				graphicsContent.Clear();
			}
			foreach (Content content in loaded)
				content.Dispose();
		}
		#endregion
	}
}
