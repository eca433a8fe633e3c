using Scada.Data.Entities;

namespace Scada.Data.Tables;

/// <summary>
/// Represents the configuration database received from the Server.
/// <para>Представляет базу конфигурации.</para>
/// </summary>
public class ConfigDataset
{
    /// <summary>
    /// Gets the channel table, stored in cnl.dat.
    /// </summary>
    public BaseTable<Cnl> CnlTable { get; } = new("Cnl", "Channels");

    /// <summary>
    /// Gets all the tables of the dataset.
    /// </summary>
    public IBaseTable[] AllTables => [CnlTable];

    /// <summary>
    /// Gets the channels by number, filled by Init.
    /// </summary>
    public Dictionary<int, Cnl> CnlByNum { get; } = [];

    /// <summary>
    /// Initializes the dataset after its tables are loaded.
    /// </summary>
    public void Init()
    {
        CnlByNum.Clear();

        foreach (Cnl cnl in CnlTable)
        {
            CnlByNum[cnl.CnlNum] = cnl;
        }
    }
}
