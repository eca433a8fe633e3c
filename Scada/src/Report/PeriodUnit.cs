namespace Scada.Report;

/// <summary>
/// Specifies the units of a report period.
/// <para>Определяет единицы периода отчёта.</para>
/// </summary>
public enum PeriodUnit
{
    Day,
    Month
}
