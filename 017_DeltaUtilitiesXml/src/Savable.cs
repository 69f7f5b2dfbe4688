using Delta.Utilities.Helpers;

namespace Delta.Utilities.Xml
{
    public interface IXmlSavable
    {
        void SetIdentifier(int identifier);
        int GetIdentifier(bool tellIfIdentifierNeeded);

        XmlNode SaveToXml(XmlNode parentNode, XmlInfo info);
        void LoadFromXml(XmlNode node, XmlInfo info);
    }

    /// <summary>
    /// Which part of an object SaveToXml writes and LoadFromXml reads; XmlInfo stores the mode by
    /// name in the saved XML and gives it back when the XML is loaded. The numeric values are
    /// fixed explicitly, so any value stored as a number keeps its meaning only if they stay
    /// unchanged.
    /// </summary>
    public enum LoadSaveMode
    {
        Save = 0, // The object's own data, as written to and read from its files
        Load = 1, // Loading only, nothing of the object is written
        Remove = 2, // The object is being removed, nothing is written
        Read = 3, // Data that is read back by content loading
        Editor = 4, // Everything the editor shows and changes
        BasicUi = 5, // Layout data of the basic user interface controls
        Architect = 6, // Data only the UI architect tool works with
    }
}
