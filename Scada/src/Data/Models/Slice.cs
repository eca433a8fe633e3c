using System.Runtime.Serialization;

namespace Scada.Data.Models;

/// <summary>
/// Represents the data of several channels at one time.
/// </summary>
[DataContract]
public class Slice
{
    [DataMember(Order = 1)]
    public DateTime Timestamp { get; set; }

    [DataMember(Order = 2)]
    public CnlData[] CnlData { get; set; } = [];
}
