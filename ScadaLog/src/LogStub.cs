/*
 * Implements the log interface with empty methods, so code that needs a log can run with nothing
 * recorded. Instance is one shared object; sharing it is harmless because the stub keeps no state
 * and every call returns at once.
 */
namespace Scada.Log;

/// <summary>
/// Represents a log that drops every message.
/// </summary>
public class LogStub : ILog
{
    /// <summary>
    /// Gets the shared instance.
    /// </summary>
    public static LogStub Instance { get; } = new();

    public void WriteAction(string text) { }
    public void WriteAction(string text, params object[] args) { }
    public void WriteInfo(string text) { }
    public void WriteInfo(string text, params object[] args) { }
    public void WriteWarning(string text) { }
    public void WriteWarning(string text, params object[] args) { }
    public void WriteError(string text) { }
    public void WriteError(string text, params object[] args) { }
    public void WriteError(Exception ex, string? text = null, params object[] args) { }
    public void Debug(string? text, Exception? ex = null) { }
    public void WriteLine(string text = "") { }
    public void WriteLine(string text, params object[] args) { }
    public void WriteBreak() { }
}
