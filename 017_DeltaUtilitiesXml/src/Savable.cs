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
    /// its meaning only if they stay unchanged.
    /// </summary>
    public enum LoadSaveMode
    {
        StaticMode = 0, // No ids are needed, just save the needed values
        InstanceMode = 1, // Ids are used to reference other instances. These instances are also saved
        FullMode = 2, // Save/Load all instances. Ids are used but must be unique for each instance.
    }
}
