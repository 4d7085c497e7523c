using System.Xml;

/// <summary>
/// An object that is written to and read from the savegame.
/// </summary>
public interface XMLManageable
{
    XmlElement GetXMLElement(XmlDocument document);

    void ParseFromXML(XmlElement element);
}
