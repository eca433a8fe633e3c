using Scada.AutoReport.Config;

namespace Scada.AutoReport.Engine;

/// <summary>
/// Schedule.
/// <para>Расписание.</para>
/// </summary>
internal class Schedule
{
    /// <summary>
    /// The time interval of activation after schedule satisfaction check.
    /// </summary>
    private static readonly TimeSpan SatisfySpan = TimeSpan.FromMinutes(10);


    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public Schedule(ScheduleOptions options)
    {
        Options = options ?? throw new ArgumentNullException(nameof(options));
    }


    /// <summary>
    /// Gets the schedule options.
    /// </summary>
    public ScheduleOptions Options { get; }


    /// <summary>
    /// Определяет, удовлетворено ли расписание относительно указанных даты и времени.
    /// </summary>
    public bool IsSatisfied(DateTime timestamp)
    {
        // DaysOfWeek is indexed by DayOfWeek, so Sunday is index 0 and the array needs seven
        // entries; an unknown mode never matches.
        bool daySatisfied = Options.Mode switch
        {
            ScheduleMode.EveryDay => true,
            ScheduleMode.DaysOfWeek => Options.DaysOfWeek[(int)timestamp.DayOfWeek],
            ScheduleMode.DaysOfMonth => Options.DaysOfMonth.Contains(timestamp.Day),
            _ => false
        };

        if (daySatisfied)
        {
            // The window opens at Options.Time and stays open for SatisfySpan: with Time 08:00,
            // timestamps 08:00 to 08:09:59 match and 08:10 does not. A window crossing midnight is
            // not wrapped.
            TimeSpan timeDelta = timestamp.TimeOfDay - Options.Time;
            if (TimeSpan.Zero <= timeDelta && timeDelta < SatisfySpan)
                return true;
        }

        return false;
    }
}
