namespace Scada.Report
{
    /// <summary>
    /// Represents report utilities.
    /// <para>Представляет утилиты для отчётов.</para>
    /// </summary>
    public static class ReportUtils
    {
        /// <summary>
        /// Gets the end time of the period that begins at the start time. A negative period ends
        /// at the start time, which is then moved back to the beginning of the period.
        /// </summary>
        public static DateTime GetEndTime(ref DateTime startTime, int period, PeriodUnit periodUnit)
        {
            DateTime endTime = periodUnit switch
            {
                PeriodUnit.Day => startTime.AddDays(period),
                PeriodUnit.Month => startTime.AddMonths(period),
                _ => throw new ArgumentException("Unknown period unit.", nameof(periodUnit))
            };

            if (endTime < startTime)
                (startTime, endTime) = (endTime, startTime);

            return endTime;
        }

        /// <summary>
        /// Builds a report file name like "Prefix_2024-01-31_08-00-00.html".
        /// </summary>
        public static string BuildFileName(string prefix, DateTime generateTime, OutputFormat format)
        {
            return prefix + "_" + generateTime.ToString("yyyy-MM-dd_HH-mm-ss") + "." +
                format.ToString().ToLowerInvariant();
        }
    }
}
