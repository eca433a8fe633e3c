using Scada.AutoReport.Config;
using System.Globalization;
using System.Reflection;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// Represents common engine utilities.
    /// <para>Представляет общие инструменты подсистемы.</para>
    /// </summary>
    internal static class EngineUtils
    {
        /// <summary>
        /// The product code.
        /// </summary>
        public const string ProductCode = "ScadaAutoReport";
        /// <summary>
        /// The application version.
        /// </summary>
        public static readonly string AppVersion = Assembly.GetExecutingAssembly().GetName().Version!.ToString();
        /// <summary>
        /// A log file name.
        /// </summary>
        public const string LogFileName = "ScadaAutoReport.log";


        /// <summary>
        /// Gets the actual start date according to the report configuration.
        /// </summary>
        public static DateTime GetActualStartDate(DateTime nowDT, StartDate startDate, CultureInfo culture)
        {
            // The time part is dropped; Kind is kept.
            DateTime nowDate = nowDT.Date;

            // LastWeek depends on the culture's first day of the week, while PastWeek
            // does not. AddMonths clamps the day: PastMonth from day 31, after a 30-day month,
            // gives day 30. An unknown value throws, and the task is logged as failed.
            return startDate switch
            {
                StartDate.Today => nowDate,
                StartDate.Yesterday => nowDate.AddDays(-1),
                StartDate.PastWeek => nowDate.AddDays(-7),
                StartDate.LastWeek => nowDate.GetWeekStart(culture).AddDays(-7),
                StartDate.PastMonth => nowDate.AddMonths(-1),
                StartDate.LastMonth => nowDate.GetMonthStart().AddMonths(-1),
                _ => throw new NotImplementedException("Unknown start date.")
            };
        }
    }
}
