namespace Scada.AutoReport.Engine;

/// <summary>
/// The task arguments.
/// <para>Аргументы задачи.</para>
/// </summary>
internal class TaskArgs
{
    /// <summary>
    /// Gets or sets the report start time.
    /// </summary>
    public DateTime StartTime { get; set; } = DateTime.MinValue;


    /// <summary>
    /// Gets or sets the report end time.
    /// </summary>
    public DateTime EndTime{ get; set; } = DateTime.MinValue;
}
