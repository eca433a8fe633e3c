using System.Globalization;
using Scada.Client;
using Scada.Data.Tables;

namespace Scada.Report
{
    /// <summary>
    /// Represents the context in which reports are generated.
    /// <para>Представляет контекст генерации отчётов.</para>
    /// </summary>
    public class ReportContext : IReportContext
    {
        /// <inheritdoc/>
        public required ConfigDataset ConfigDatabase { get; init; }

        /// <inheritdoc/>
        public required ScadaClient ScadaClient { get; init; }

        /// <inheritdoc/>
        public string ConnectionString { get; init; } = "";

        /// <inheritdoc/>
        public CultureInfo Culture { get; init; } = CultureInfo.InvariantCulture;

        /// <inheritdoc/>
        public TimeZoneInfo TimeZone { get; init; } = TimeZoneInfo.Local;

        /// <inheritdoc/>
        public string Username { get; init; } = "";

        /// <inheritdoc/>
        public string ConfigDir { get; init; } = "";

        /// <inheritdoc/>
        public string TemplateDir { get; init; } = "";

        /// <inheritdoc/>
        public string? CssPath { get; init; }
    }
}
