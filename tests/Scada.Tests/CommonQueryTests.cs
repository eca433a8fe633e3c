/*
 * Checks the time arithmetic behind data queries. It covers how statistics, calculate and series
 * requests turn their mode, unit, duration and UTC offset into a total range and per-window
 * ranges, and how channel strings split into a code and a suffix. It also shows that each request
 * validator accepts a filled request and reports exactly one error for each kind of bad input. The
 * DateTime extension tests pin the local-calendar rules those ranges rely on: day, month and year
 * starts are taken in the given offset and returned as UTC, and input that is not UTC is refused.
 */
using FluentValidation;
using Scada.Data.Dto.DataQuery;
using Scada.Data.Models;
using Scada.Data.Validator;
using Scada.Extension;

namespace Scada.Tests;

public class CommonQueryTests
{
    /// <summary>
    /// Builds instants with DateTimeKind.Utc so every expected value matches the kind the query
    /// code returns; the DateTime extensions below throw on any other kind.
    /// </summary>
    private static DateTime Utc(int year, int month, int day, int hour = 0, int minute = 0) =>
        new(year, month, day, hour, minute, 0, DateTimeKind.Utc);

    [Fact]
    public void QueryStatisticsRequest_RangeMode_SplitsIntoWindowsCutAtTheEnd()
    {
        // From 00:00 to 02:30 with one-hour windows gives window starts 00:00, 01:00 and 02:00,
        // and the last window is clipped at 02:30 instead of running to 03:00.
        var request = new QueryStatisticsRequest
        {
            Mode = QueryMode.Range, TimeStart = Utc(2024, 5, 10), TimeEnd = Utc(2024, 5, 10, 2, 30),
            WindowSize = 1, WindowUnit = Unit.Hour
        };

        // In Range mode the asserted values do not depend on the passed current time, so the real
        // clock is passed.
        var (total, windows) = request.GetRange(DateTime.UtcNow);

        Assert.Equal(Utc(2024, 5, 10), total.StartTime);
        Assert.Equal([Utc(2024, 5, 10), Utc(2024, 5, 10, 1), Utc(2024, 5, 10, 2)], windows.Select(w => w.StartTime));
        // Max is the latest window, so its end shows the clipping to TimeEnd.
        Assert.Equal(Utc(2024, 5, 10, 2, 30), windows.Max.EndTime);
        // A zero WindowSize makes GetRange throw even when no other field is set.
        Assert.Throws<ArgumentOutOfRangeException>(() => new QueryStatisticsRequest { WindowSize = 0 }.GetRange(DateTime.UtcNow));
    }

    [Fact]
    public void QueryStatisticsRequest_RecentMode_CountsBackFromTheNextUnitStart()
    {
        // Recent mode ends at the start of the unit after the given time. At 10:20 the next hour
        // starts at 11:00, and a Duration of 2 hours counts back to 09:00, giving windows at 09:00
        // and 10:00.
        var request = new QueryStatisticsRequest
        {
            Mode = QueryMode.Recent, Unit = Unit.Hour, Duration = 2, WindowSize = 1, WindowUnit = Unit.Hour
        };

        var (total, windows) = request.GetRange(Utc(2024, 5, 10, 10, 20));

        Assert.Equal(new TimeRange(Utc(2024, 5, 10, 9), Utc(2024, 5, 10, 11), false), total);
        Assert.Equal([Utc(2024, 5, 10, 9), Utc(2024, 5, 10, 10)], windows.Select(w => w.StartTime));
    }

    [Fact]
    public void QueryCalculateRequest_GetRange_InRangeAndRecentModes()
    {
        // Range mode keeps the given start and end unchanged, even though Unit is Month.
        var range = new QueryCalculateRequest
        {
            Mode = QueryMode.Range, TimeStart = Utc(2024, 1, 1), TimeEnd = Utc(2024, 3, 1), Unit = Unit.Month
        }.GetRange(DateTime.UtcNow);
        Assert.Equal((Utc(2024, 1, 1), Utc(2024, 3, 1)), (range.StartTime, range.EndTime));

        // 20:00 UTC is 04:00 of the next day at UTC+8, so that day is the last one counted
        var recent = new QueryCalculateRequest { Mode = QueryMode.Recent, Unit = Unit.Day, Duration = 1, UtcOffset = 8 }
            .GetRange(Utc(2024, 5, 10, 20));
        // Day boundaries at UTC+8 fall at 16:00 UTC, so the single counted local day runs from
        // 16:00 on the 10th to 16:00 on the 11th.
        Assert.Equal((Utc(2024, 5, 10, 16), Utc(2024, 5, 11, 16)), (recent.StartTime, recent.EndTime));
    }

    [Fact]
    public void QuerySeriesRequestAndQueryExt_ComputeSpansAndChannelParts()
    {
        // CalcTimeSpan returns a negative span that reaches back from the current time.
        Assert.Equal(TimeSpan.FromHours(-2), new QuerySeriesRequest { Unit = Unit.Hour, Duration = 2 }.CalcTimeSpan());
        Assert.Equal(TimeSpan.FromDays(-30), new QuerySeriesRequest { Unit = Unit.Month, Duration = 2 }.CalcTimeSpan());

        // The channel string splits at the dot into the channel code and the statistic suffix.
        Assert.Equal(("101", "MAX"), "101.MAX".GetChannelParts());
        // Codes are taken from each channel and duplicates are dropped in first-seen order, so 101
        // appears once even though two channels use it.
        Assert.Equal(["101", "102"], new QueryStatisticsRequest { Cnls = ["101.MAX", "101.MIN", "102.AVG"] }.GetCnlCodes());
        Assert.Equal(Utc(2024, 1, 1), QueryExt.GetEarlierTime(Utc(2024, 1, 2), Utc(2024, 1, 1)));
        Assert.Equal(Utc(2024, 1, 2), QueryExt.GetLaterTime(Utc(2024, 1, 2), Utc(2024, 1, 1)));
    }

    /// <summary>
    /// Each row pairs a fault that Check injects with a fragment expected in the single validation
    /// message.
    /// </summary>
    public static TheoryData<string, string> BadRequests => new()
    {
        { "NoCnls", "Cnls" },
        { "NullCnls", "Cnls" },
        { "NoTimes", "TimeStart" },
        { "EndBeforeStart", "TimeEnd must be" },
        { "ZeroDuration", "Duration must be greater than 0 when Mode is Recent." }
    };

    [Theory]
    [MemberData(nameof(BadRequests))]
    public void Validators_AcceptGoodRequestsAndExplainBadOnes(string fault, string message)
    {
        // The same baseline-then-fault run is applied to all four request types.
        Check(new QueryTrendRequestValidator(), new QueryTrendRequest());
        Check(new QuerySeriesRequestValidator(), new QuerySeriesRequest());
        Check(new QueryStatisticsRequestValidator(), new QueryStatisticsRequest());
        Check(new QueryCalculateRequestValidator(), new QueryCalculateRequest());

        void Check<T>(IValidator<T> validator, T request)
        {
            // dynamic lets one helper set Cnls, Mode, TimeStart, TimeEnd and Duration by name on
            // each request type; a missing property would fail at run time.
            dynamic r = request!;
            r.Cnls = new List<string> { "101.MAX" };
            r.Mode = QueryMode.Range;
            r.TimeStart = Utc(2024, 1, 1);
            r.TimeEnd = Utc(2024, 1, 2);
            // The baseline must pass, so any later error comes from the one field the switch
            // changes.
            Assert.True(validator.Validate(request).IsValid);

            switch (fault)
            {
                case "NoCnls": r.Cnls = new List<string>(); break;
                case "NullCnls": r.Cnls = null; break;
                case "NoTimes": r.TimeStart = null; break;
                case "EndBeforeStart": r.TimeEnd = Utc(2023, 1, 1); break;
                // The default branch covers ZeroDuration: it switches to Recent mode with a
                // Duration of 0.
                default: r.Mode = QueryMode.Recent; r.Duration = 0; break;
            }

            var errors = validator.Validate(request).Errors;
            // Exactly one error is required, so a single fault must not trip further rules.
            Assert.Single(errors);
            Assert.Contains(message, errors[0].ErrorMessage);
        }
    }

    [Fact]
    public void DateTimeExt_StartsAndStepsInTheUtcOffset()
    {
        // 23:00 UTC is 07:00 on the 11th at UTC+8; that day began at 00:00 local, which is 16:00
        // UTC on the 10th.
        Assert.Equal(Utc(2024, 5, 10, 16), Utc(2024, 5, 10, 23).GetTimeZoneDayStartUtc(8));
        // 20:00 UTC on 31 May is already 1 June locally, so the month start is 1 June 00:00 local,
        // which is 16:00 UTC on 31 May.
        Assert.Equal(Utc(2024, 5, 31, 16), Utc(2024, 5, 31, 20).GetTimeZoneMonthStartUtc(8));
        Assert.Equal(Utc(2024, 12, 31, 16), Utc(2024, 12, 31, 17).GetTimeZoneYearStartUtc(8));
        // A negative offset is accepted, and the result keeps DateTimeKind.Utc.
        Assert.Equal(DateTimeKind.Utc, Utc(2024, 5, 10).GetTimeZoneDayStartUtc(-5).Kind);

        // month ends are clamped in local time: 31 Jan local + 1 month is 29 Feb local
        Assert.Equal(Utc(2024, 2, 28, 16), Utc(2024, 1, 30, 16).AddMonthsByTimeZone(8, 1));
        // 28 Feb 16:00 UTC is 29 Feb local, a leap day. Adding a year lands on 28 Feb local of the
        // next year, which is 27 Feb 16:00 UTC.
        Assert.Equal(Utc(2025, 2, 27, 16), Utc(2024, 2, 28, 16).AddYearsByTimeZone(8, 1));

        // DateTime.Now has Kind Local, which each of these extensions refuses with
        // ArgumentException.
        DateTime local = DateTime.Now;
        Assert.Throws<ArgumentException>(() => local.GetTimeZoneDayStartUtc(8));
        Assert.Throws<ArgumentException>(() => local.GetTimeZoneMonthStartUtc(8));
        Assert.Throws<ArgumentException>(() => local.GetTimeZoneYearStartUtc(8));
        Assert.Throws<ArgumentException>(() => local.AddMonthsByTimeZone(8, 1));
        Assert.Throws<ArgumentException>(() => local.AddYearsByTimeZone(8, 1));
    }
}
