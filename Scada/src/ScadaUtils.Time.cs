using System.Globalization;
using Scada.Lang;

namespace Scada;

/// <summary>
/// The helper methods for dates.
/// <para>Вспомогательные методы для дат.</para>
/// </summary>
public static partial class ScadaUtils
{
    /// <summary>
    /// Converts the date to a short date string of the current culture.
    /// </summary>
    public static string ToLocalizedDateString(DateTime dateTime)
    {
        return dateTime.ToString("d", Locale.Culture);
    }

    /// <summary>
    /// Gets the start of the week that contains the date, the first day of the week being taken
    /// from the culture.
    /// </summary>
    public static DateTime GetWeekStart(this DateTime dateTime, CultureInfo culture)
    {
        int daysFromStart = (7 + (dateTime.DayOfWeek - culture.DateTimeFormat.FirstDayOfWeek)) % 7;
        return dateTime.Date.AddDays(-daysFromStart);
    }

    /// <summary>
    /// Gets the start of the month that contains the date.
    /// </summary>
    public static DateTime GetMonthStart(this DateTime dateTime)
    {
        return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, dateTime.Kind);
    }
}
