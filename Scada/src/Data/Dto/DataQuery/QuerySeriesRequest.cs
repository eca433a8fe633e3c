/*
 * Series query request. CalcTimeSpan turns Duration and Unit into a negative TimeSpan.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto.DataQuery;

[DataContract]
public class QuerySeriesRequest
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

    [DataMember(Order = 7)]
    public int? Limit { get; set; }

    [DataMember(Order = 8)]
    public Unit Unit { get; set; }

    public TimeSpan CalcTimeSpan()
    {
        // Minute, Hour, Day and Second negate Duration, so Duration 15 with Minute gives -15
        // minutes, and a null Duration throws. Month and Year fall back to -30 days without
        // reading Duration.
        return Unit switch
        {
            Unit.Minute => TimeSpan.FromMinutes(-Duration!.Value),
            Unit.Hour => TimeSpan.FromHours(-Duration!.Value),
            Unit.Day => TimeSpan.FromDays(-Duration!.Value),
            Unit.Second => TimeSpan.FromSeconds(-Duration!.Value),
            _ => TimeSpan.FromDays(-30)
        };
    }
}
