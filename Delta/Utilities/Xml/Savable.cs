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
    /// The numeric values 0, 1 and 2 are fixed explicitly, so any value stored as a number keeps
    /// its meaning only if they stay unchanged. Save to Architect say which part of an object
    /// SaveToXml writes and LoadFromXml reads; XmlInfo stores that mode by name in the XML.
    /// </summary>
    public enum LoadSaveMode
    {
        StaticMode = 0, // No ids are needed, just save the needed values
        InstanceMode = 1, // Ids are used to reference other instances. These instances are also saved
        FullMode = 2, // Save/Load all instances. Ids are used but must be unique for each instance.
        Save = 3, // The object's own data, as written to and read from its files
        Load = 4, // Loading only, nothing of the object is written
        Remove = 5, // The object is being removed, nothing is written
        Read = 6, // Data that is read back by content loading
        Editor = 7, // Everything the editor shows and changes
        BasicUi = 8, // Layout data of the basic user interface controls
        Architect = 9, // Data only the UI architect tool works with
    }
}
