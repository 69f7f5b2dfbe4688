using System;
using System.Text;
using System.IO;

using Android.Content.Res;

using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;
using Delta.Utilities.Helpers;

namespace Delta.Platforms.MonoDroid
{
	/// <summary>
	/// Static helpers that read bundled content through the current activity's assets or the file
	/// helper.
	/// </summary>
	public static class MonoDroidContentLoader
	{
		private static AssetManager AssetManager
		{
			get
			{
				return MonoDroidActivity.Current.Assets;
			}
		}
		
		/// <summary>
		/// Get an AssetFileDescriptor using the context asset manager. Use for media access
		/// </summary>
		/// <param name="contentFile">Name of file in assets folder</param>
		/// <returns>AssetFileDescriptor: the package file, with the asset's start offset and length in it</returns>
		public static AssetFileDescriptor GetContentDescriptor(string contentFile)
		{
			// Asset names are matched in lower case, so callers may pass any casing but the
			// packaged asset itself must be named in lower case.
			contentFile = contentFile.ToLower();
			return AssetManager.OpenFd(contentFile);
		}

		/// <summary>
		/// Get the content of an Xml file.
		/// </summary>
		/// <param name="contentFile">The file to load.</param>
		/// <returns>An XmlNode that contains all of the XML found in the specified content file.</returns>
		public static XmlNode GetXMLContent(string contentFile)
		{
			// On a read failure this passes an empty or partial string on to the XML parser.
			string content = GetStringContent(contentFile);

			return XmlNode.LoadSnippet(content);
		}

		/// <summary>
		/// Gets the full text content of a text file.
		/// </summary>
		public static string GetStringContent(string contentFile)
		{
			// Each line is appended with a '\n' after it, so "a\r\nb" comes back as "a\nb\n".
			StringBuilder sb = new StringBuilder();
			
			try
			{
				Stream s = FileHelper.OpenStreamFromSdCardOrNot(contentFile);
				using (StreamReader sr = new StreamReader(s))
				{
					string line = null;

					while ((line = sr.ReadLine()) != null)
					{
						sb.Append(line).Append('\n');
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged; the caller gets whatever was read before the error, or
				// an empty string.
				Log.Info("failed to GetStringContent(" + contentFile + ") by the following reason: " + ex);
			}
			
			return sb.ToString();
		}
		
		internal class Tests
		{
			public static void TestGetContent()
			{
				Log.Info("-----TEST START 'TestGetContent' -----");
				
				XmlNode content = MonoDroidContentLoader.GetXMLContent("Content.xml");
				Log.Info("Content.xml contents :" + content.GetXmlText());
				
				Log.Info("-----TEST DONE 'TestGetContent' -----");
			}
			
			public static void TestGetStringContent()
			{
				Log.Info("-----TEST START 'TestGetStringContent' -----");
				
				// read the content from the xml
				XmlNode content = MonoDroidContentLoader.GetXMLContent("Content.xml");
				string contentFile = content.GetChild("ContentData").GetAttribute("LocalFilePath");
				Log.Info("We are trying to read the contents of " + contentFile);
				
				// read from regular file
				string fileContent = MonoDroidContentLoader.GetStringContent(contentFile);
				Log.Info("Content:" + fileContent);
				
				Log.Info("-----TEST DONE 'TestGetStringContent' -----");
			}
		}
	}
}
