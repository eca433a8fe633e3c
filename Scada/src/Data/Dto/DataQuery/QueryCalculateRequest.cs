/*
 * Describes a calculation query over channel entries and turns its mode, duration and unit into
 * one TimeRange. Range mode takes TimeStart and TimeEnd as given. Recent mode finds the end of the
 * Unit that contains now and counts Duration Units back from it. Month and year boundaries and
 * steps go through time-zone extensions that receive UtcOffset.
 */
using System.Runtime.Serialization;
using Scada.Data.Models;
using Scada.Extension;

namespace Scada.Data.Dto.DataQuery;

[DataContract]
public class QueryCalculateRequest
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
    public Unit Unit { get; set; }

    /// <summary>
    /// Offset handed to the time-zone extensions for day, month and year boundaries; it defaults to
    /// 8.
    /// </summary>
    [DataMember(Order = 7)]
    public int UtcOffset { get; set; } = 8;

    /// <summary>
    /// Drops the last four characters of each entry, e.g. "1001_avg" becomes "1001", then removes
    /// duplicates. An entry shorter than four characters throws.
    /// </summary>
    public List<string> GetCnlCodes => Cnls.Select(x => x[..^4]).Distinct().ToList();

    public TimeRange GetRange(DateTime now)
    {
        // Steps a time by whole Units; Day adds 24-hour blocks. Second, or any other value, throws
        // ArgumentOutOfRangeException.
        var funcForward = (DateTime time, int steps) =>
        {
            return Unit switch
            {
                Unit.Minute => time.AddMinutes(steps),
                Unit.Hour => time.AddHours(steps),
                Unit.Day => time.AddHours(steps * 24),
                Unit.Month => time.AddMonthsByTimeZone(UtcOffset, steps),
                Unit.Year => time.AddYearsByTimeZone(UtcOffset, steps),
                _ => throw new ArgumentOutOfRangeException()
            };
        };

        switch (Mode)
        {
            case QueryMode.Range:
            {
                // Both bounds must be set, because a null Value throws InvalidOperationException.
                var timeRange = new TimeRange(TimeStart!.Value, TimeEnd!.Value, false);
                var tmp = timeRange.StartTime;
                // Walking forward one Unit at a time makes Range mode throw for Second whenever
                // the start precedes the end.
                while (tmp < timeRange.EndTime)
                {
                    tmp = funcForward(tmp, 1);
                }

                return timeRange;
            }
            case QueryMode.Recent:
            {
                // The end is the start of the next Unit after now. For example, with now at 10:25
                // and Unit Hour, the end is 11:00. Hour and Minute copy now's fields and mark the
                // result Utc whatever now's Kind is. Second throws here.
                var end = Unit switch
                {
                    Unit.Year => now.GetTimeZoneYearStartUtc(UtcOffset).AddYears(1),
                    Unit.Month => now.GetTimeZoneMonthStartUtc(UtcOffset).AddMonths(1),
                    Unit.Day => now.GetTimeZoneDayStartUtc(UtcOffset).AddDays(1),
                    Unit.Hour => new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).SpecifyKindAs(DateTimeKind.Utc).AddHours(1),
                    Unit.Minute => new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).SpecifyKindAs(DateTimeKind.Utc).AddMinutes(1),
                    _ => throw new ArgumentOutOfRangeException()
                };
                // Duration must be set. Continuing the example, Duration 3 gives a start of 08:00,
                // so the range covers 08:00 to 11:00.
                var start = funcForward(end, -Duration!.Value);

                var timeRange = new TimeRange(start, end, false);
                var tmp = timeRange.EndTime;
                while (tmp > timeRange.StartTime)
                {
                    tmp = funcForward(tmp, -1);
                }

                return timeRange;
            }
            default:
                // QueryMode.All has no case here and throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
