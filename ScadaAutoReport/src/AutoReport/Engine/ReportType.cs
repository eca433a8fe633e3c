using Scada.AutoReport.Config;
using Scada.Report;

namespace Scada.AutoReport.Engine;

/// <summary>
/// The report type.
/// <para>Тип отчёта.</para>
/// </summary>
internal class ReportType
{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public ReportType(ReportTypeConfig config)
    {
        Config = config ?? throw new ArgumentNullException(nameof(config));
        // Left null here; callers assign the builder through the init accessor when the type is
        // resolved.
        BuilderType = null;
        // Copied into a set so membership checks are fast and duplicates in the configuration
        // collapse.
        SupportedFormats = new HashSet<OutputFormat>(config.SupportedFormats);
    }


    /// <summary>
    /// Gets the report type configuration.
    /// </summary>
    public ReportTypeConfig Config { get; }

    /// <summary>
    /// Gets the type of the report builder class.
    /// </summary>
    public Type? BuilderType { get; init; }


    /// <summary>
    /// Gets the formats supported by the report.
    /// </summary>
    public HashSet<OutputFormat> SupportedFormats { get; }
}
