using System;
using System.Collections.Generic;
using System.Globalization;

namespace Delta.Utilities.Xml
{
	/// <summary>
	/// Load and save settings handed to IXmlSavable.SaveToXml and LoadFromXml: the format version
	/// and the LoadSaveMode. Saving stores both as attributes on the root node, and an XmlInfo
	/// made from that root when loading gives them back, so an object is read in the mode it was
	/// written in. It also writes and reads the nodes of single objects and of lists.
	/// </summary>
	public class XmlInfo
	{
		#region Constants
		/// <summary>
		/// Attributes of the root node that hold the version and the mode.
		/// </summary>
		public const string VersionAttribute = "XmlVersion";
		public const string ModeAttribute = "XmlMode";
		/// <summary>
		/// Attribute holding the identifier of an object that needs one (GetIdentifier not -1).
		/// </summary>
		public const string IdentifierAttribute = "Id";
		#endregion

		#region Properties
		/// <summary>
		/// Version of the saved data; 0 when the root node does not say.
		/// </summary>
		public int Version { get; private set; }

		/// <summary>
		/// What SaveToXml writes and LoadFromXml reads; Save when the root node does not say.
		/// </summary>
		public LoadSaveMode Mode { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// For loading: takes the version and mode stored on rootNode by the saving XmlInfo.
		/// </summary>
		public XmlInfo(XmlNode rootNode)
		{
			if (rootNode == null)
				throw new ArgumentNullException("rootNode");
			Version = rootNode.GetAttributeAs(VersionAttribute, 0);
			Mode = rootNode.GetAttributeAs(ModeAttribute, LoadSaveMode.Save);
		}

		/// <summary>
		/// For saving: stores version and mode on rootNode, under which the objects are saved.
		/// </summary>
		public XmlInfo(XmlNode rootNode, int setVersion, LoadSaveMode setMode)
		{
			if (rootNode == null)
				throw new ArgumentNullException("rootNode");
			Version = setVersion;
			Mode = setMode;
			rootNode.AddAttribute(VersionAttribute, setVersion.ToString(CultureInfo.InvariantCulture));
			rootNode.AddAttribute(ModeAttribute, setMode.ToString());
		}
		#endregion

		#region Methods
		/// <summary>
		/// True if the data was saved with version requiredVersion or later, i.e. it holds what
		/// that version added.
		/// </summary>
		public bool CheckVersion(int requiredVersion)
		{
			return Version >= requiredVersion;
		}

		/// <summary>
		/// Adds the node of one object, named keyword, to parentNode and returns it for the
		/// object's own attributes. An object that needs an identifier gets it as "Id".
		/// </summary>
		public XmlNode SaveToXml<T>(XmlNode parentNode, string keyword, T item) where T : IXmlSavable
		{
			if (parentNode == null)
				throw new ArgumentNullException("parentNode");
			XmlNode node = parentNode.AddChild(keyword);
			int identifier = item == null ? -1 : item.GetIdentifier(true);
			if (identifier >= 0)
				node.AddAttribute(IdentifierAttribute, identifier.ToString(CultureInfo.InvariantCulture));
			return node;
		}

		/// <summary>
		/// Adds a node named keyword to parentNode holding every item of list, each saved by its
		/// own SaveToXml. Null items are skipped; a null or empty list gives an empty node.
		/// </summary>
		public void ListToXml<T>(XmlNode parentNode, string keyword, IList<T> list) where T : IXmlSavable
		{
			if (parentNode == null)
				throw new ArgumentNullException("parentNode");
			XmlNode listNode = parentNode.AddChild(keyword);
			if (list == null)
				return;
			foreach (T item in list)
				if (item != null)
					item.SaveToXml(listNode, this);
		}

		/// <summary>
		/// Reads the list saved by ListToXml under the child keyword of node: one new T per child
		/// node, loaded by its own LoadFromXml. No such child gives an empty list.
		/// </summary>
		public IList<T> ListFromXml<T>(XmlNode node, string keyword) where T : IXmlSavable, new()
		{
			if (node == null)
				throw new ArgumentNullException("node");
			var list = new List<T>();
			XmlNode listNode = node.GetChild(keyword, false);
			if (listNode == null)
				return list;
			foreach (XmlNode itemNode in listNode.Children)
			{
				var item = new T();
				int identifier = itemNode.GetAttributeAs(IdentifierAttribute, -1);
				if (identifier >= 0)
					item.SetIdentifier(identifier);
				item.LoadFromXml(itemNode, this);
				list.Add(item);
			}
			return list;
		}
		#endregion
	}
}
