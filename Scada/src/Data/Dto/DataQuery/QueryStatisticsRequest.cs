/*
 * Describes a windowed statistics query and cuts its total time range into consecutive windows of
 * WindowSize × WindowUnit. Range mode tiles forward from TimeStart and clips the last window at
 * TimeEnd. Recent mode first finds the end of the current Unit and counts Duration Units back to
 * get the total range. It then tiles backward from the end and clips the earliest window at the
 * start. The windows go into a SortedSet, so their order comes from TimeRange's comparison rather
 * than from insertion order.
 */
using System.Runtime.Serialization;
using Scada.Data.Models;
using Scada.Extension;

namespace Scada.Data.Dto.DataQuery;

[DataContract]
public class QueryStatisticsRequest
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

    /// <summary>
    /// Nullable, but Recent mode needs a value: null, like Second, falls to the default arm and
    /// throws.
    /// </summary>
    [DataMember(Order = 8)]
    public Unit? Unit { get; set; }

    /// <summary>
    /// Number of WindowUnits per window; GetRange rejects zero and negative values.
    /// </summary>
    [DataMember(Order = 9)]
    public int WindowSize { get; set; } = 1;

    /// <summary>
    /// Unit of each window step; Second is rejected once tiling starts.
    /// </summary>
    [DataMember(Order = 10)]
    public Unit WindowUnit { get; set; }

    [DataMember(Order = 11)]
    public int UtcOffset { get; set; } = 8;

    /// <summary>
    /// Strips the last four characters of each entry and removes duplicates, as
    /// QueryExt.GetCnlCodes does.
    /// </summary>
    public List<string> GetCnlCodes => Cnls.Select(x => x[..^4]).Distinct().ToList();

    public (TimeRange totalTimeRange, SortedSet<TimeRange> queryTimeRanges) GetRange(DateTime now)
    {
        // Guards the tiling loops: a zero step would never advance, and a negative one would move
        // away from the bound and never stop.
        if (WindowSize <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(WindowSize));
        }

        var ranges = new SortedSet<TimeRange>();

        // Steps by WindowUnit to size the windows, while funcUnitForward below steps by Unit to
        // size the whole Recent range.
        var funcForward = (DateTime time, int steps) =>
        {
            return WindowUnit switch
            {
                DataQuery.Unit.Minute => time.AddMinutes(steps),
                DataQuery.Unit.Hour => time.AddHours(steps),
                DataQuery.Unit.Day => time.AddHours(steps * 24),
                DataQuery.Unit.Month => time.AddMonthsByTimeZone(UtcOffset, steps),
                DataQuery.Unit.Year => time.AddYearsByTimeZone(UtcOffset, steps),
                _ => throw new ArgumentOutOfRangeException()
            };
        };

        switch (Mode)
        {
            case QueryMode.Range:
            {
                var totalRange = new TimeRange(TimeStart!.Value, TimeEnd!.Value, false);
                // For example, a start of 00:00, an end of 10:00 and WindowSize 4 Hour give
                // 00:00–04:00, 04:00–08:00 and 08:00–10:00, with the last window clipped by
                // GetEarlierTime. If the start is not before the end, the set stays empty.
                for (var start = totalRange.StartTime; start < totalRange.EndTime;)
                {
                    var forward = funcForward(start, WindowSize);
                    ranges.Add(new TimeRange(start, QueryExt.GetEarlierTime(forward, totalRange.EndTime), false));
                    start = forward;
                }

                return (totalRange, ranges);
            }
            case QueryMode.Recent:
            {
                // The end is the start of the next Unit after now. Hour and Minute copy now's
                // fields and mark the result Utc.
                DateTime end = Unit switch
                {
                    DataQuery.Unit.Year => now.GetTimeZoneYearStartUtc(UtcOffset).AddYears(1),
                    DataQuery.Unit.Month => now.GetTimeZoneMonthStartUtc(UtcOffset).AddMonths(1),
                    DataQuery.Unit.Day => now.GetTimeZoneDayStartUtc(UtcOffset).AddDays(1),
                    DataQuery.Unit.Hour => new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).SpecifyKindAs(DateTimeKind.Utc).AddHours(1),
                    DataQuery.Unit.Minute => new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).SpecifyKindAs(DateTimeKind.Utc).AddMinutes(1),
                    _ => throw new ArgumentOutOfRangeException()
                };
                var funcUnitForward = (DateTime time, int steps) =>
                {
                    return Unit switch
                    {
                        DataQuery.Unit.Minute => time.AddMinutes(steps),
                        DataQuery.Unit.Hour => time.AddHours(steps),
                        DataQuery.Unit.Day => time.AddHours(steps * 24),
                        DataQuery.Unit.Month => time.AddMonthsByTimeZone(UtcOffset, steps),
                        DataQuery.Unit.Year => time.AddYearsByTimeZone(UtcOffset, steps),
                        _ => throw new ArgumentOutOfRangeException()
                    };
                };
                // Duration must be set; a null throws InvalidOperationException.
                var start = funcUnitForward(end, -Duration!.Value);

                var totalRange = new TimeRange(start, end, false);
                // For example, an end of 12:00, Duration 10 Hour and WindowSize 4 Hour give a
                // start of 02:00 and the windows 08:00–12:00, 04:00–08:00 and 02:00–04:00, with
                // the earliest clipped by GetLaterTime.
                for (var finish = totalRange.EndTime; finish > totalRange.StartTime;)
                {
                    var backward = funcForward(finish, -WindowSize);
                    ranges.Add(new TimeRange(QueryExt.GetLaterTime(backward, totalRange.StartTime), finish, false));
                    finish = backward;
                }

                return (totalRange, ranges);
            }
            default:
                // QueryMode.All has no case here and throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
