using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;

namespace Scada;

/// <summary>
/// The helper methods to read and write XML configuration.
/// <para>Вспомогательные методы для чтения и записи XML-конфигурации.</para>
/// </summary>
public static partial class ScadaUtils
{
    /// <summary>
    /// Converts the value to a string that the GetChildAs and GetAttrAs methods read back.
    /// </summary>
    private static string XmlValueToString(object? value)
    {
        return value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
    }

    /// <summary>
    /// Appends a child element with the optional value to the parent element.
    /// </summary>
    public static XmlElement AppendElem(this XmlElement parentElem, string elemName, object? value = null)
    {
        XmlElement elem = parentElem.OwnerDocument.CreateElement(elemName);
        elem.InnerText = XmlValueToString(value);
        parentElem.AppendChild(elem);
        return elem;
    }

    /// <summary>
    /// Sets the attribute to the value of any type.
    /// </summary>
    public static void SetAttribute(this XmlElement xmlElem, string attrName, object? value)
    {
        xmlElem.SetAttribute(attrName, XmlValueToString(value));
    }

    /// <summary>
    /// Gets the text of the child node, or null if the node is missing.
    /// </summary>
    private static string? GetChildText(XmlNode parentNode, string childNodeName)
    {
        return parentNode.SelectSingleNode(childNodeName)?.InnerText;
    }

    /// <summary>
    /// Gets the child node value as a string.
    /// </summary>
    [return: NotNullIfNotNull(nameof(defaultValue))]
    public static string? GetChildAsString(this XmlNode parentNode, string childNodeName, string? defaultValue = "")
    {
        return GetChildText(parentNode, childNodeName) ?? defaultValue;
    }

    /// <summary>
    /// Gets the child node value as a boolean.
    /// </summary>
    public static bool GetChildAsBool(this XmlNode parentNode, string childNodeName, bool defaultValue = false)
    {
        string? text = GetChildText(parentNode, childNodeName);
        return text == null ? defaultValue : bool.Parse(text);
    }

    /// <summary>
    /// Gets the child node value as an integer.
    /// </summary>
    public static int GetChildAsInt(this XmlNode parentNode, string childNodeName, int defaultValue = 0)
    {
        string? text = GetChildText(parentNode, childNodeName);
        return text == null ? defaultValue : int.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gets the child node value as an enumeration value.
    /// </summary>
    public static T GetChildAsEnum<T>(this XmlNode parentNode, string childNodeName, T defaultValue = default)
        where T : struct, Enum
    {
        string? text = GetChildText(parentNode, childNodeName);
        return text == null ? defaultValue : Enum.Parse<T>(text, true);
    }

    /// <summary>
    /// Gets the child node value as a time interval.
    /// </summary>
    public static TimeSpan GetChildAsTimeSpan(this XmlNode parentNode, string childNodeName, TimeSpan defaultValue)
    {
        string? text = GetChildText(parentNode, childNodeName);
        return text == null ? defaultValue : TimeSpan.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gets the attribute value as a string.
    /// </summary>
    public static string GetAttrAsString(this XmlElement xmlElem, string attrName, string defaultValue = "")
    {
        return xmlElem.HasAttribute(attrName) ? xmlElem.GetAttribute(attrName) : defaultValue;
    }

    /// <summary>
    /// Gets the attribute value as a boolean.
    /// </summary>
    public static bool GetAttrAsBool(this XmlElement xmlElem, string attrName, bool defaultValue = false)
    {
        return xmlElem.HasAttribute(attrName) ? bool.Parse(xmlElem.GetAttribute(attrName)) : defaultValue;
    }

    /// <summary>
    /// Gets the attribute value as an enumeration value.
    /// </summary>
    public static T GetAttrAsEnum<T>(this XmlElement xmlElem, string attrName, T defaultValue = default)
        where T : struct, Enum
    {
        return xmlElem.HasAttribute(attrName) ? Enum.Parse<T>(xmlElem.GetAttribute(attrName), true) : defaultValue;
    }
}
