using System.Runtime.Serialization;
using Scada.Transport;

namespace Scada.Data.Models;

/// <summary>
/// Represents the current data of a channel.
/// </summary>
[DataContract]
public class CnlData
{
    [DataMember(Order = 1)]
    public int CnlNum { get; set; }

    [DataMember(Order = 2)]
    public PayloadType PayloadType { get; set; }

    [DataMember(Order = 3)]
    public Payload Payload { get; set; }
}
