using System.Globalization;
using Scada.Client;
using Scada.Data.Tables;

namespace Scada.Report
{
    /// <summary>
    /// Defines the context in which reports are generated.
    /// <para>Определяет контекст генерации отчётов.</para>
    /// </summary>
    public interface IReportContext
    {
        /// <summary>
        /// Gets the configuration database.
        /// </summary>
        ConfigDataset ConfigDatabase { get; }

        /// <summary>
        /// Gets the client of the SCADA Server.
        /// </summary>
        ScadaClient ScadaClient { get; }

        /// <summary>
        /// Gets the database connection string.
        /// </summary>
        string ConnectionString { get; }

        /// <summary>
        /// Gets the report culture.
        /// </summary>
        CultureInfo Culture { get; }

        /// <summary>
        /// Gets the report time zone.
        /// </summary>
        TimeZoneInfo TimeZone { get; }

        /// <summary>
        /// Gets the name of the user of the SCADA Server.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// Gets the configuration directory.
        /// </summary>
        string ConfigDir { get; }

        /// <summary>
        /// Gets the directory of the report templates.
        /// </summary>
        string TemplateDir { get; }

        /// <summary>
        /// Gets the path to the CSS file.
        /// </summary>
        string? CssPath { get; }
    }
}
