/*
 * Trend query request with channel entries, a mode, optional explicit bounds or Duration, and a
 * sort order. Unlike the calculation and statistics requests, it carries no Unit or UtcOffset.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto.DataQuery;

[DataContract]
public class QueryTrendRequest
{
    [DataMember(Order = 1)]
    public List<string> Cnls { get; set; } // cnl_num#5|4

    [DataMember(Order = 2)]
    public QueryMode Mode { get; set; }

    [DataMember(Order = 3)]
    public DateTime? TimeStart { get; set; }

    [DataMember(Order = 4)]
    public DateTime? TimeEnd { get; set; }

    [DataMember(Order = 5)]
    public int? Duration { get; set; }

    [DataMember(Order = 6)]
    public OrderType Order { get; set; }
}
