using Scada.Config;

namespace Scada.Report
{
    /// <summary>
    /// Represents the arguments of a report.
    /// <para>Представляет аргументы отчёта.</para>
    /// </summary>
    public class ReportArgs
    {
        /// <summary>
        /// Gets or sets the start time of the report period, UTC.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time of the report period, UTC.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the code of the archive to retrieve data.
        /// </summary>
        public string ArchiveCode { get; set; } = "";

        /// <summary>
        /// Gets or sets the output format.
        /// </summary>
        public OutputFormat Format { get; set; }

        /// <summary>
        /// Gets the custom arguments.
        /// </summary>
        public OptionList CustomArgs { get; } = [];
    }
}
