using System.Collections;
using System.Xml.Serialization;

namespace Scada.Data.Tables;

/// <summary>
/// Represents a table of the configuration database, stored as an XML array of its items.
/// </summary>
public class BaseTable<T> : IBaseTable, IEnumerable<T>
{
    public BaseTable(string name, string title)
    {
        Name = name;
        Title = title;
    }

    public string Name { get; }

    public string Title { get; }

    /// <summary>
    /// Gets the table items.
    /// </summary>
    public List<T> Items { get; private set; } = [];

    public void LoadFromBytes(byte[] bytes)
    {
        using MemoryStream stream = new(bytes);
        Items = (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream)!;
    }

    public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
