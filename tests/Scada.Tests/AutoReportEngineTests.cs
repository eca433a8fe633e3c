/*
 * Tests the Auto Report engine's schedule check, the rising-edge execution flag and the
 * calculation of a report period's start date. All of them use fixed times, so the results do not
 * depend on the clock.
 */
using System.Globalization;
using Scada.AutoReport.Config;
using Scada.AutoReport.Engine;

namespace Scada.Tests;

[Collection("AutoReport")]
public class AutoReportEngineTests
{
    // The schedule of the test task: Mondays or days 1-3 and 15 of the month, at 08:30.
    [Theory]
    [InlineData(ScheduleMode.EveryDay, "2024-03-12 08:30", true)]
    [InlineData(ScheduleMode.EveryDay, "2024-03-12 08:39:59", true)]
    [InlineData(ScheduleMode.EveryDay, "2024-03-12 08:40", false)]
    [InlineData(ScheduleMode.EveryDay, "2024-03-12 08:29", false)]
    [InlineData(ScheduleMode.DaysOfWeek, "2024-03-11 08:30", true)]
    [InlineData(ScheduleMode.DaysOfWeek, "2024-03-15 08:30", false)]
    [InlineData(ScheduleMode.DaysOfMonth, "2024-03-15 08:35", true)]
    [InlineData(ScheduleMode.DaysOfMonth, "2024-03-11 08:35", false)]
    public void ScheduleWindowFollowsMode(ScheduleMode mode, string time, bool expected)
    {
        // The cases show a window that opens at the scheduled 08:30 and closes before 08:40, so
        // 08:39:59 matches and 08:29 and 08:40 do not. In DaysOfWeek mode the Monday case matches
        // and the Friday case does not; in DaysOfMonth mode only the listed days match.
        ScheduleOptions options = AutoReportConfigTests.CreateConfig().Tasks[0].ScheduleOptions;
        options.Mode = mode;
        Assert.Equal(expected, new Schedule(options).IsSatisfied(DateTime.Parse(time, CultureInfo.InvariantCulture)));
    }

    [Fact]
    public void TaskItemFlagIsSetOnRisingEdgeOnly()
    {
        TaskItem taskItem = new(AutoReportConfigTests.CreateConfig().Tasks[0]);
        DateTime monday = new(2024, 3, 11, 8, 30, 0);

        // The first check inside the window raises the flag.
        taskItem.CheckSchedule(monday);
        Assert.True(taskItem.ExecFlag);
        taskItem.ExecFlag = false;
        // Five minutes later the time is still inside the same window, so the cleared flag stays
        // cleared.
        taskItem.CheckSchedule(monday.AddMinutes(5));
        Assert.False(taskItem.ExecFlag);
        // At +10 minutes the time is outside the window, which resets the edge, so the next
        // Monday's check raises the flag again.
        taskItem.CheckSchedule(monday.AddMinutes(10));
        taskItem.CheckSchedule(monday.AddDays(7));
        Assert.True(taskItem.ExecFlag);
    }

    // 2024-03-31 is a Sunday: the week starts on Monday 25th in en-GB and on Sunday 31st in en-US.
    [Theory]
    [InlineData(StartDate.Today, "en-GB", "2024-03-31")]
    [InlineData(StartDate.Yesterday, "en-GB", "2024-03-30")]
    [InlineData(StartDate.PastWeek, "en-GB", "2024-03-24")]
    [InlineData(StartDate.LastWeek, "en-GB", "2024-03-18")]
    [InlineData(StartDate.LastWeek, "en-US", "2024-03-24")]
    [InlineData(StartDate.PastMonth, "en-GB", "2024-02-29")]
    [InlineData(StartDate.LastMonth, "en-GB", "2024-02-01")]
    public void ActualStartDateFollowsStartDate(StartDate startDate, string culture, string expected)
    {
        // The 15:30 time of day is dropped and every expected start is a midnight. PastWeek goes
        // seven days back, and LastWeek goes to the first day of the previous week as the culture
        // defines it. PastMonth goes one month back, clamped to the shorter month's last day, and
        // LastMonth goes to the first day of the previous month.
        Assert.Equal(DateTime.Parse(expected, CultureInfo.InvariantCulture), EngineUtils.GetActualStartDate(
            new DateTime(2024, 3, 31, 15, 30, 0), startDate, CultureInfo.GetCultureInfo(culture)));
    }
}
