using System.Runtime.Serialization;

namespace Scada.Data.Entities;

/// <summary>
/// Represents a channel of the configuration database.
/// </summary>
[DataContract]
public class Cnl
{
    [DataMember(Order = 1)]
    public int CnlNum { get; set; }

    [DataMember(Order = 2)]
    public bool Active { get; set; }

    [DataMember(Order = 3)]
    public string Name { get; set; } = "";
}
