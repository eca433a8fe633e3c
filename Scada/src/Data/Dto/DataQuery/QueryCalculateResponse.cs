/*
 * Returns one double per key; ResultSet starts empty rather than null.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto.DataQuery;

[DataContract]
public class QueryCalculateResponse
{
    [DataMember(Order = 1)]
    public Dictionary<string, double> ResultSet { get; set; } = new();
}
