namespace Scada.Data.Tables;

/// <summary>
/// Defines the table of the configuration database.
/// </summary>
public interface IBaseTable
{
    /// <summary>
    /// Gets the table name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the table title.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Replaces the table items with the items read from the XML bytes.
    /// </summary>
    void LoadFromBytes(byte[] bytes);
}
