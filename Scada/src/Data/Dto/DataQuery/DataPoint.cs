/*
 * Contract that pairs a string key with an optional numeric value, which may be null.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto.DataQuery;

[DataContract]
public class DataPoint
{
    [DataMember(Order = 1)]
    public string  Key   { get; set; }
    [DataMember(Order = 2)]
    public double? Value { get; set; }
}
