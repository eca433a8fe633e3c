using System.Xml;

namespace Scada.Client;

/// <summary>
/// Represents the options of a connection to the Server.
/// <para>Представляет параметры соединения с Сервером.</para>
/// </summary>
[Serializable]
public class ConnectionOptions
{
    public string Host { get; set; } = "localhost";

    public int Port { get; set; } = 10000;

    public string Username { get; set; } = "";

    public string Password { get; set; } = "";

    /// <summary>
    /// Loads the options from the XML node; a missing child element keeps its value.
    /// </summary>
    public void LoadFromXml(XmlNode xmlNode)
    {
        ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

        Host = xmlNode.GetChildAsString("Host", Host);
        Port = xmlNode.GetChildAsInt("Port", Port);
        Username = xmlNode.GetChildAsString("Username", Username);
        Password = xmlNode.GetChildAsString("Password", Password);
    }

    /// <summary>
    /// Saves the options in the XML element.
    /// </summary>
    public void SaveToXml(XmlElement xmlElem)
    {
        ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

        xmlElem.AppendElem("Host", Host);
        xmlElem.AppendElem("Port", Port);
        xmlElem.AppendElem("Username", Username);
        xmlElem.AppendElem("Password", Password);
    }
}
