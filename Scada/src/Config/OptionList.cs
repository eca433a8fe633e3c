using System.Xml;

namespace Scada.Config;

/// <summary>
/// Represents a list of options as name and value pairs, stored in XML as
/// &lt;Option name="..." value="..." /&gt; elements.
/// <para>Представляет список параметров.</para>
/// </summary>
[Serializable]
public class OptionList : SortedDictionary<string, string>
{
    /// <summary>
    /// Loads the options from the Option child elements of the XML node.
    /// </summary>
    public void LoadFromXml(XmlNode xmlNode)
    {
        ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

        foreach (XmlElement optionElem in xmlNode.SelectNodes("Option")!)
        {
            this[optionElem.GetAttribute("name")] = optionElem.GetAttribute("value");
        }
    }

    /// <summary>
    /// Saves the options as Option child elements of the XML element.
    /// </summary>
    public void SaveToXml(XmlElement xmlElem)
    {
        ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

        foreach (KeyValuePair<string, string> pair in this)
        {
            XmlElement optionElem = xmlElem.AppendElem("Option");
            optionElem.SetAttribute("name", pair.Key);
            optionElem.SetAttribute("value", pair.Value);
        }
    }

    /// <summary>
    /// Adds the options of the other list; existing options are replaced if overwrite is true.
    /// </summary>
    public void MergeWith(OptionList other, bool overwrite)
    {
        ArgumentNullException.ThrowIfNull(other, nameof(other));

        foreach (KeyValuePair<string, string> pair in other)
        {
            if (overwrite || !ContainsKey(pair.Key))
                this[pair.Key] = pair.Value;
        }
    }
}
