namespace Scada.Log;

/// <summary>
/// Specifies the formats of log entries.
/// </summary>
public enum LogFormat
{
    /// <summary>
    /// Time, message type and text.
    /// </summary>
    Full,

    /// <summary>
    /// Time and text.
    /// </summary>
    Simple
}
