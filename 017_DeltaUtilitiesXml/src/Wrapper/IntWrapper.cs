using System.Globalization;

namespace Delta.Utilities.Xml.Wrapper
{
	/// <summary>
	/// One int as an IXmlSavable, so lists of numbers can be saved and loaded with
	/// XmlInfo.ListToXml and ListFromXml: each number is a node &lt;Int&gt;5&lt;/Int&gt;.
	/// </summary>
	public class IntWrapper : IXmlSavable
	{
		#region Constants
		public const string Keyword = "Int";
		#endregion

		#region Properties
		public int Value { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Holds 0 until LoadFromXml reads the value.
		/// </summary>
		public IntWrapper() {}

		public IntWrapper(int setValue)
		{
			Value = setValue;
		}
		#endregion

		#region IXmlSavable
		public void SetIdentifier(int identifier) {}

		public int GetIdentifier(bool tellIfIdentifierNeeded)
		{
			return -1;
		}

		public XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
		{
			XmlNode node = info.SaveToXml(parentNode, Keyword, this);
			node.Value = Value.ToString(CultureInfo.InvariantCulture);
			return node;
		}

		/// <summary>
		/// A missing or broken number loads as 0 (with a logged warning if broken).
		/// </summary>
		public void LoadFromXml(XmlNode node, XmlInfo info)
		{
			Value = node.GetValueAs(0);
		}
		#endregion
	}
}
