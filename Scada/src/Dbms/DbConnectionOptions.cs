using System.Xml;

namespace Scada.Dbms;

/// <summary>
/// Represents the options of a connection to a database.
/// <para>Представляет параметры соединения с базой данных.</para>
/// </summary>
[Serializable]
public class DbConnectionOptions
{
    /// <summary>
    /// Gets or sets the database server.
    /// </summary>
    public string Server { get; set; } = "";

    /// <summary>
    /// Gets or sets the database name.
    /// </summary>
    public string Database { get; set; } = "";

    /// <summary>
    /// Gets or sets the user name.
    /// </summary>
    public string Username { get; set; } = "";

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    public string Password { get; set; } = "";

    /// <summary>
    /// Gets or sets the connection string that, if not empty, is used instead of the options above.
    /// </summary>
    public string ConnectionString { get; set; } = "";


    /// <summary>
    /// Loads the options from the XML node; a missing child element keeps its value.
    /// </summary>
    public void LoadFromXml(XmlNode xmlNode)
    {
        ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

        Server = xmlNode.GetChildAsString("Server", Server);
        Database = xmlNode.GetChildAsString("Database", Database);
        Username = xmlNode.GetChildAsString("Username", Username);
        Password = xmlNode.GetChildAsString("Password", Password);
        ConnectionString = xmlNode.GetChildAsString("ConnectionString", ConnectionString);
    }

    /// <summary>
    /// Saves the options in the XML element.
    /// </summary>
    public void SaveToXml(XmlElement xmlElem)
    {
        ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

        xmlElem.AppendElem("Server", Server);
        xmlElem.AppendElem("Database", Database);
        xmlElem.AppendElem("Username", Username);
        xmlElem.AppendElem("Password", Password);
        xmlElem.AppendElem("ConnectionString", ConnectionString);
    }
}
