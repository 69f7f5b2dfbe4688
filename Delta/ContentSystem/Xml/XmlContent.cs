using System.IO;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;

namespace Delta.ContentSystem.Xml
{
	/// <summary>
	/// Content kept in an XML file, loaded when it is made; XmlData is its root node (null when
	/// the file could not be loaded).
	/// </summary>
	public class XmlContent : Content
	{
		#region Properties
		public XmlNode XmlData { get; private set; }
		#endregion

		#region Constructors
		public XmlContent(string contentName)
			: this(contentName, ContentType.Xml)
		{
		}

		protected XmlContent(string setName, ContentType setType)
			: base(setName, setType, true)
		{
		}
		#endregion

		#region Methods
		protected override object LoadData(string filename)
		{
			using (var reader = new StreamReader(FileHelper.OpenFileAsStream(filename, true)))
				return XmlNode.LoadSnippet(reader.ReadToEnd());
		}

		/// <summary>
		/// Loaded XML becomes XmlData; anything else leaves XmlData as it is.
		/// </summary>
		protected override void UpdateData(object nativeData)
		{
			var node = nativeData as XmlNode;
			if (node != null)
				XmlData = node;
		}

		protected override void DisposeData(object nativeData)
		{
			XmlData = null;
		}
		#endregion
	}
}
