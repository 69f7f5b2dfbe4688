using System;
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;

namespace Delta.ContentSystem
{
	/// <summary>
	/// One entry of the content list: a piece of content by name and type, and the file that holds
	/// it. The list is an XML file with one element per entry, for example
	/// &lt;ContentData Name="Click" Type="Sound" LocalFilePath="Sounds/Click.wav" TimeLength="0.25" /&gt;;
	/// Name, Type and LocalFilePath are needed, the other attributes may be left out.
	/// </summary>
	public class ContentData
	{
		#region Properties
		public string Name { get; private set; }

		public ContentType Type { get; private set; }

		public string Language { get; private set; }

		/// <summary>
		/// Path of the content's file, relative to the content folder (the assets, or the SD card
		/// folder for downloaded content); empty for fallback entries, which have no file.
		/// </summary>
		public string LocalFilePath { get; private set; }

		public string ProjectName { get; private set; }

		/// <summary>
		/// Set once loading this content's file failed and the content's fallback data was used
		/// instead.
		/// </summary>
		public bool FailedToLoad { get; internal set; }

		/// <summary>
		/// Size of the content's file in bytes.
		/// </summary>
		public int Size { get; private set; }

		public DateTime LastChanged { get; private set; }

		/// <summary>
		/// For shaders: the ShaderFeatureFlags the shader is built for, 0 for the fallback shader.
		/// </summary>
		public int ShaderFlags { get; private set; }

		/// <summary>
		/// For sounds and music: the play length in seconds, 0 when not known.
		/// </summary>
		public float TimeLength { get; private set; }
		#endregion

		#region Constructor
		public ContentData(string setName, ContentType setType, string setLanguage, string setLocalFilePath,
			string setProjectName, bool setFailedToLoad, int setSize, DateTime setLastChanged)
		{
			Name = setName;
			Type = setType;
			Language = setLanguage;
			LocalFilePath = setLocalFilePath;
			ProjectName = setProjectName;
			FailedToLoad = setFailedToLoad;
			Size = setSize;
			LastChanged = setLastChanged;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Reads the content list file in localContentPath: every entry by name, several entries
		/// of one name (other types or languages) in one list. A missing or broken list gives an
		/// empty dictionary and a warning.
		/// </summary>
		public static Dictionary<string, List<ContentData>> LoadContentDataList(string localContentPath,
			string listFileName)
		{
			var result = new Dictionary<string, List<ContentData>>();
			string listPath = Path.Combine(localContentPath, listFileName);
			XmlNode root;
			try
			{
				using (var reader = new StreamReader(FileHelper.OpenFileAsStream(listPath, true)))
					root = XmlNode.LoadSnippet(reader.ReadToEnd());
			}
			catch (Exception ex)
			{
				Log.Warning("Unable to read the content list '" + listPath + "': " + ex.Message, false);
				return result;
			}
			if (root == null)
				return result;

			foreach (XmlNode node in root.Children)
			{
				if (node.Name != "ContentData")
					continue;
				var entry = new ContentData(node.GetAttribute("Name"),
					node.GetAttributeAs("Type", ContentType.Other),
					node.GetAttributeAs("Language", "English"),
					Path.Combine(localContentPath, node.GetAttribute("LocalFilePath")),
					node.GetAttributeAs("ProjectName", BralaVan.Application.ProjectName),
					false, node.GetAttributeAs("Size", 0),
					node.GetAttributeAs("LastChanged", DateTime.MinValue));
				entry.ShaderFlags = node.GetAttributeAs("ShaderFlags", 0);
				entry.TimeLength = node.GetAttributeAs("TimeLength", 0f);
				List<ContentData> list;
				if (!result.TryGetValue(entry.Name, out list))
				{
					list = new List<ContentData>();
					result.Add(entry.Name, list);
				}
				list.Add(entry);
			}
			return result;
		}

		public override string ToString()
		{
			return "ContentData(" + Name + ", " + Type + ", '" + LocalFilePath + "')";
		}
		#endregion
	}
}
