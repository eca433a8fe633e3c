/*
 * Computes the UTC instants at which a day, month or year begins in a fixed whole-hour offset from
 * UTC, and adds months or years as counted in that offset. Each method shifts the UTC input by the
 * offset, does its calendar work on the shifted wall-clock value, then shifts back by the same
 * hours and marks the result as UTC. All of them reject inputs whose Kind is not Utc.
 */
namespace Scada.Extension;
public static class DateTimeExt
{
    /// <summary>
    /// 返回该时间所在当天可配置时区转换成utc时间的起始。
    /// </summary> 
    /// <param name="utcTime">要转换成utc的时间，类型必须是utc</param>
    /// <param name="utcOffset">时区差</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static DateTime GetTimeZoneDayStartUtc(this DateTime utcTime, int utcOffset)
    {
        if (utcTime.Kind != DateTimeKind.Utc)
            throw new ArgumentException("utcTime 必须是 UTC 类型", nameof(utcTime));
        // Worked example with offset 8: 18:00 UTC becomes 02:00 of the next local day, whose
        // midnight minus 8 hours is 16:00 UTC on the input's day.
        var dateTime = utcTime.AddHours(utcOffset);

        // 将 offset 时区转换成零时区的一天开始时间， 再将其转换为零时区才会得到正确的开始时间。
        var localStart = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, DateTimeKind.Unspecified);
        // SpecifyKind is needed because the midnight value was built as Unspecified; without it
        // the result would fail the Utc check of these same methods.
        return DateTime.SpecifyKind(localStart.AddHours(-utcOffset), DateTimeKind.Utc);
    }

    /// <summary>
    /// 返回该时间所在月在可配置时区转换成utc时间后的月起始。
    /// </summary>
    /// <param name="utcTime">要转换成utc的时间，类型必须是utc</param>
    /// <param name="utcOffset">时区差</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static DateTime GetTimeZoneMonthStartUtc(this DateTime utcTime, int utcOffset)
    {
        if (utcTime.Kind != DateTimeKind.Utc)
            throw new ArgumentException("utcTime 必须是 UTC 类型", nameof(utcTime));
        // The shifted value, not the UTC input, decides the month: with offset 8, 20:00 UTC on a
        // month's last day already counts as the next month.
        var dateTime = utcTime.AddHours(utcOffset);

        // 将 offset 时区转换成零时区的一月开始时间， 再将其转换为零时区才会得到正确的开始时间。
        var localStart = new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);
        return DateTime.SpecifyKind(localStart.AddHours(-utcOffset), DateTimeKind.Utc);
    }

    /// <summary>
    /// 返回该时间所在年在可配置时区转换成utc时间后的年起始。
    /// </summary>
    /// <param name="utcTime">要转换成utc的时间，类型必须是utc</param>
    /// <param name="utcOffset">时区差</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static DateTime GetTimeZoneYearStartUtc(this DateTime utcTime, int utcOffset)
    {
        if (utcTime.Kind != DateTimeKind.Utc)
            throw new ArgumentException("utcTime 必须是 UTC 类型", nameof(utcTime));
        // The year is likewise taken from the shifted time, so with a negative offset the first
        // hours of a UTC year still belong to the previous year.
        var dateTime = utcTime.AddHours(utcOffset);

        // 将 offset 时区转换成零时区的一年开始时间， 再将其转换为零时区才会得到正确的开始时间。
        var localStart = new DateTime(dateTime.Year, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
        return DateTime.SpecifyKind(localStart.AddHours(-utcOffset), DateTimeKind.Utc);
    }

    /// <summary>
    /// 按月增加时间
    /// </summary>
    /// <param name="utcTime">UTC时间</param>
    /// <param name="utcOffset">经度时差</param>
    /// <param name="months">月份数</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static DateTime AddMonthsByTimeZone(this DateTime utcTime, int utcOffset, int months)
    {
        if (utcTime.Kind != DateTimeKind.Utc)
            throw new ArgumentException("utcTime 必须是 UTC 类型", nameof(utcTime));

        var localTime = utcTime.AddHours(utcOffset);
        // AddMonths clamps the day, so one month after a local 31st lands on the last day of a
        // shorter month; the time of day is kept.
        var newLocalTime = localTime.AddMonths(months);
        return DateTime.SpecifyKind(newLocalTime.AddHours(-utcOffset), DateTimeKind.Utc);
    }

    /// <summary>
    /// 按年为单位增加时间
    /// </summary>
    /// <param name="utcTime">UTC时间</param>
    /// <param name="utcOffset">经度时差</param>
    /// <param name="years">年份</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static DateTime AddYearsByTimeZone(this DateTime utcTime, int utcOffset, int years)
    {
        if (utcTime.Kind != DateTimeKind.Utc)
            throw new ArgumentException("utcTime 必须是 UTC 类型", nameof(utcTime));

        var localTime = utcTime.AddHours(utcOffset);
        // AddYears likewise moves a local 29 February to 28 February in a non-leap year.
        var newLocalTime = localTime.AddYears(years);
        return DateTime.SpecifyKind(newLocalTime.AddHours(-utcOffset), DateTimeKind.Utc);
    }

    /// <summary>
    /// 指定kind
    /// </summary>
    /// <param name="time"></param>
    /// <param name="kind"></param>
    /// <returns></returns>
    public static DateTime SpecifyKindAs(this DateTime time, DateTimeKind kind) => DateTime.SpecifyKind(time, kind);
}
