namespace Scada.Log;

/// <summary>
/// Defines functionality to write a log.
/// </summary>
public interface ILog
{
    /// <summary>
    /// Writes an action to the log.
    /// </summary>
    void WriteAction(string text);

    /// <summary>
    /// Writes a formatted action to the log.
    /// </summary>
    void WriteAction(string text, params object[] args);

    /// <summary>
    /// Writes an informational message to the log.
    /// </summary>
    void WriteInfo(string text);

    /// <summary>
    /// Writes a formatted informational message to the log.
    /// </summary>
    void WriteInfo(string text, params object[] args);

    /// <summary>
    /// Writes a warning to the log.
    /// </summary>
    void WriteWarning(string text);

    /// <summary>
    /// Writes a formatted warning to the log.
    /// </summary>
    void WriteWarning(string text, params object[] args);

    /// <summary>
    /// Writes an error to the log.
    /// </summary>
    void WriteError(string text);

    /// <summary>
    /// Writes a formatted error to the log.
    /// </summary>
    void WriteError(string text, params object[] args);

    /// <summary>
    /// Writes an exception to the log, with an optional formatted text before it.
    /// </summary>
    void WriteError(Exception ex, string? text = null, params object[] args);

    /// <summary>
    /// Writes a debug message to the log, with an optional exception.
    /// </summary>
    void Debug(string? text, Exception? ex = null);

    /// <summary>
    /// Writes a line of text as it is.
    /// </summary>
    void WriteLine(string text = "");

    /// <summary>
    /// Writes a formatted line of text as it is.
    /// </summary>
    void WriteLine(string text, params object[] args);

    /// <summary>
    /// Writes a delimiter line.
    /// </summary>
    void WriteBreak();
}
