using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Delta.Utilities.Helpers;

namespace Delta.Utilities.Xml
{
	/// <summary>
	/// The engine's XML tree: an element with a name, attributes, a text value and child
	/// elements. Reading and writing is done by System.Xml underneath; the tree itself keeps only
	/// local names (namespace prefixes and declarations are dropped when loading), and comments
	/// and processing instructions are not kept.
	/// Example: XmlNode root = XmlNode.LoadSnippet("&lt;Font LineHeight=\"12\"/&gt;");
	/// int lineHeight = root.GetAttributeAs("LineHeight", 10);
	/// </summary>
	public class XmlNode
	{
		#region Constants
		/// <summary>
		/// Namespace of xmlns declarations, which are left out of the tree.
		/// </summary>
		private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";
		#endregion

		#region Variables
		private readonly List<XmlNode> children = new List<XmlNode>();
		/// <summary>
		/// Built on the first Children call after a change, so loops over Children do not copy
		/// the list each time.
		/// </summary>
		private XmlNode[] childrenArray;
		/// <summary>
		/// Attributes in the order they were added or loaded, which is the order they are saved.
		/// </summary>
		private readonly List<KeyValuePair<string, string>> attributes =
			new List<KeyValuePair<string, string>>();
		private string value = "";
		#endregion

		#region Properties
		/// <summary>
		/// Element name, e.g. "Font" for &lt;Font&gt;.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The text inside this element (all its text and CDATA parts joined), "" if there is
		/// none. Setting null stores "".
		/// </summary>
		public string Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value ?? "";
			}
		}

		/// <summary>
		/// The child elements in document order; empty, never null, for a leaf.
		/// </summary>
		public XmlNode[] Children
		{
			get
			{
				if (childrenArray == null)
					childrenArray = children.ToArray();
				return childrenArray;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Creates an element without attributes or children. The name must be a valid XML name
		/// without prefix, or an XmlException is thrown here rather than when saving.
		/// </summary>
		public XmlNode(string setName)
		{
			Name = XmlConvert.VerifyNCName(setName);
		}
		#endregion

		#region Loading
		/// <summary>
		/// Loads the XML file at filePath (opened through FileHelper). A missing, unreadable or
		/// malformed file gives null and a logged warning.
		/// </summary>
		public static XmlNode LoadFile(string filePath)
		{
			try
			{
				using (Stream stream = FileHelper.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (XmlReader reader = XmlReader.Create(stream, CreateReaderSettings()))
					return ReadDocument(reader);
			}
			catch (Exception ex)
			{
				Log.Warning("Unable to load xml file '" + filePath + "': " + ex.Message, false);
				return null;
			}
		}

		/// <summary>
		/// Loads XML text, e.g. "&lt;Root&gt;&lt;Child&gt;1&lt;/Child&gt;&lt;/Root&gt;", and returns
		/// its root element. Empty or malformed text gives null and a logged warning.
		/// </summary>
		public static XmlNode LoadSnippet(string xmlText)
		{
			if (string.IsNullOrWhiteSpace(xmlText))
			{
				Log.Warning("Unable to load xml snippet: the text is empty", false);
				return null;
			}
			try
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(xmlText), CreateReaderSettings()))
					return ReadDocument(reader);
			}
			catch (XmlException ex)
			{
				Log.Warning("Unable to load xml snippet: " + ex.Message, false);
				return null;
			}
		}

		private static XmlReaderSettings CreateReaderSettings()
		{
			return new XmlReaderSettings
			{
				IgnoreComments = true,
				IgnoreProcessingInstructions = true,
				IgnoreWhitespace = true,
				DtdProcessing = DtdProcessing.Ignore,
			};
		}

		/// <summary>
		/// Reads the root element; reading the rest of the document checks that it is well-formed.
		/// </summary>
		private static XmlNode ReadDocument(XmlReader reader)
		{
			if (reader.MoveToContent() != XmlNodeType.Element)
				throw new XmlException("No root element found");
			XmlNode root = ReadElement(reader);
			while (reader.Read()) {}
			return root;
		}

		/// <summary>
		/// Reads the element the reader stands on, with everything inside it, and leaves the
		/// reader on the node after its end tag.
		/// </summary>
		private static XmlNode ReadElement(XmlReader reader)
		{
			var node = new XmlNode(reader.LocalName);
			if (reader.MoveToFirstAttribute())
			{
				do
				{
					if (reader.NamespaceURI != XmlnsNamespace)
						node.AddAttribute(reader.LocalName, reader.Value);
				} while (reader.MoveToNextAttribute());
				reader.MoveToElement();
			}

			if (reader.IsEmptyElement)
			{
				reader.Read();
				return node;
			}

			var text = new StringBuilder();
			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement)
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						node.AddChild(ReadElement(reader));
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.SignificantWhitespace:
						text.Append(reader.Value);
						reader.Read();
						break;
					default:
						if (reader.Read() == false)
							throw new XmlException("Unexpected end of xml inside " + node.Name);
						break;
				}
			reader.Read();
			node.value = text.ToString();
			return node;
		}
		#endregion

		#region Children
		/// <summary>
		/// Adds a new empty child element at the end and returns it.
		/// </summary>
		public XmlNode AddChild(string childName)
		{
			return AddChild(new XmlNode(childName));
		}

		private XmlNode AddChild(XmlNode child)
		{
			children.Add(child);
			childrenArray = null;
			return child;
		}

		/// <summary>
		/// The first child element with this name, or null (with a logged warning).
		/// </summary>
		public XmlNode GetChild(string childName)
		{
			return GetChild(childName, true);
		}

		/// <summary>
		/// The first child element with this name (case sensitive), or null. Only the direct
		/// children are searched. warnIfNotFound logs a warning when there is none.
		/// </summary>
		public XmlNode GetChild(string childName, bool warnIfNotFound)
		{
			foreach (XmlNode child in children)
				if (child.Name == childName)
					return child;
			if (warnIfNotFound)
				Log.Warning("Child '" + childName + "' not found in xml node " + Name, false);
			return null;
		}
		#endregion

		#region Attributes
		/// <summary>
		/// Sets an attribute; an attribute of the same name gets the new value and keeps its place.
		/// Null is stored as "".
		/// </summary>
		public void AddAttribute(string attributeName, string attributeValue)
		{
			XmlConvert.VerifyNCName(attributeName);
			var attribute = new KeyValuePair<string, string>(attributeName, attributeValue ?? "");
			for (int index = 0; index < attributes.Count; index++)
				if (attributes[index].Key == attributeName)
				{
					attributes[index] = attribute;
					return;
				}
			attributes.Add(attribute);
		}

		/// <summary>
		/// The attribute's value, or "" with a logged warning if there is no such attribute.
		/// </summary>
		public string GetAttribute(string attributeName)
		{
			return GetAttribute(attributeName, true);
		}

		/// <summary>
		/// The attribute's value (name is case sensitive), or "" if there is no such attribute;
		/// warnIfNotFound logs a warning in that case.
		/// </summary>
		public string GetAttribute(string attributeName, bool warnIfNotFound)
		{
			string text;
			if (TryGetAttribute(attributeName, out text))
				return text;
			if (warnIfNotFound)
				Log.Warning("Attribute '" + attributeName + "' not found in xml node " + Name, false);
			return "";
		}

		/// <summary>
		/// The attribute converted to T (numbers in the invariant culture, bool as "True"/"False",
		/// enums by name, char as the first character). A missing attribute gives defaultValue;
		/// one that does not convert gives defaultValue and a logged warning.
		/// </summary>
		public T GetAttributeAs<T>(string attributeName, T defaultValue)
		{
			string text;
			if (TryGetAttribute(attributeName, out text) == false)
				return defaultValue;
			return ConvertText(text, defaultValue, "attribute " + attributeName);
		}

		private bool TryGetAttribute(string attributeName, out string text)
		{
			foreach (KeyValuePair<string, string> attribute in attributes)
				if (attribute.Key == attributeName)
				{
					text = attribute.Value;
					return true;
				}
			text = null;
			return false;
		}
		#endregion

		#region Value
		/// <summary>
		/// Value converted to T by the rules of GetAttributeAs. An empty value gives defaultValue;
		/// one that does not convert gives defaultValue and a logged warning.
		/// </summary>
		public T GetValueAs<T>(T defaultValue)
		{
			if (value.Length == 0)
				return defaultValue;
			return ConvertText(value, defaultValue, "value");
		}

		private T ConvertText<T>(string text, T defaultValue, string what)
		{
			Type type = typeof(T);
			try
			{
				if (type == typeof(string))
					return (T)(object)text;
				if (type == typeof(char))
				{
					if (text.Length > 0)
						return (T)(object)text[0];
				}
				else if (type == typeof(bool))
				{
					bool boolValue;
					if (bool.TryParse(text, out boolValue))
						return (T)(object)boolValue;
				}
				else if (type.IsEnum)
				{
					object enumValue;
					if (Enum.TryParse(type, text, true, out enumValue))
						return (T)enumValue;
				}
				else
					return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}
			catch (FormatException) {}
			catch (InvalidCastException) {}
			catch (OverflowException) {}
			Log.Warning("Unable to convert " + what + " '" + text + "' of xml node " + Name + " to " + type.Name +
				", using " + defaultValue, false);
			return defaultValue;
		}
		#endregion

		#region Saving
		/// <summary>
		/// This node and everything in it as indented XML text, without a declaration.
		/// </summary>
		public string GetXmlText()
		{
			var text = new StringBuilder();
			var settings = CreateWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter writer = XmlWriter.Create(text, settings))
				Write(writer);
			return text.ToString();
		}

		/// <summary>
		/// Saves this node as an XML file (UTF-8 with declaration) to filePath, opened through
		/// FileHelper; an existing file is overwritten. LoadFile reads it back.
		/// </summary>
		public void Save(string filePath)
		{
			using (Stream stream = FileHelper.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
			using (XmlWriter writer = XmlWriter.Create(stream, CreateWriterSettings()))
			{
				writer.WriteStartDocument();
				Write(writer);
				writer.WriteEndDocument();
			}
		}

		private static XmlWriterSettings CreateWriterSettings()
		{
			return new XmlWriterSettings
			{
				Indent = true,
				IndentChars = "\t",
				Encoding = new UTF8Encoding(false),
			};
		}

		private void Write(XmlWriter writer)
		{
			writer.WriteStartElement(Name);
			foreach (KeyValuePair<string, string> attribute in attributes)
				writer.WriteAttributeString(attribute.Key, attribute.Value);
			if (value.Length > 0)
				writer.WriteString(value);
			foreach (XmlNode child in children)
				child.Write(writer);
			writer.WriteEndElement();
		}
		#endregion
	}
}
