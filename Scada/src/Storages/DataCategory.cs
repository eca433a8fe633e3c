namespace Scada.Storages;

/// <summary>
/// Specifies the categories of the data kept in a storage.
/// </summary>
public enum DataCategory
{
    Config,
    View,
    Other
}
