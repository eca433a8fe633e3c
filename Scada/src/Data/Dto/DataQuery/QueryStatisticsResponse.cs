/*
 * Holds a Timestamp list and value lists per key; ResultSet starts empty, while Timestamp starts
 * null.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto.DataQuery;

[DataContract]
public class QueryStatisticsResponse
{
    [DataMember(Order = 1)]
    public List<DateTime> Timestamp { get; set; }

    [DataMember(Order = 2)]
    public Dictionary<string, List<double>> ResultSet { get; set; } = new();
}
