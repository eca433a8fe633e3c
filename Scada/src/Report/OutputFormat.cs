namespace Scada.Report;

/// <summary>
/// Specifies the output formats of reports. The file extension is the lower-case name.
/// <para>Определяет форматы вывода отчётов.</para>
/// </summary>
public enum OutputFormat
{
    Html,
    Pdf,
    Xlsx,
    Csv
}
