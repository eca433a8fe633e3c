/*
 * Appends log entries to a text file, one UTF-8 line per call, each prefixed with a local
 * timestamp and, in Full format, a bracketed type tag. Every typed write method formats its text,
 * passes through WriteEntry and ends in WriteLine. WriteLine holds a lock, creates the directory
 * when it is needed, and then appends through File.AppendAllText, which opens and closes the file
 * on every entry, so no handle stays open between writes.
 */
using System.Text;

namespace Scada.Log;

/// <summary>
/// Represents a log that appends time-stamped lines to a text file.
/// </summary>
public class LogFile : ILog
{
    /// <summary>
    /// Serializes the appends made through this instance.
    /// </summary>
    private readonly object _lock = new();

    public LogFile(LogFormat logFormat, string fileName)
    {
        Format = logFormat;
        FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
    }

    /// <summary>
    /// Gets the format of log entries.
    /// </summary>
    public LogFormat Format { get; }

    /// <summary>
    /// Gets the log file name.
    /// </summary>
    public string FileName { get; }

    /// <summary>
    /// Writes an entry of the specified type.
    /// </summary>
    private void WriteEntry(string type, string? text)
    {
        string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // An info entry "Started" becomes "yyyy-MM-dd HH:mm:ss <INF> Started" in Full format; in
        // any other format it becomes "yyyy-MM-dd HH:mm:ss Started".
        WriteLine(Format == LogFormat.Full ? $"{time} <{type}> {text}" : $"{time} {text}");
    }

    /// <summary>
    /// Skips string.Format when there are no arguments, so braces in plain text are written
    /// literally instead of raising FormatException.
    /// </summary>
    private static string FormatText(string text, object[] args) =>
        args == null || args.Length == 0 ? text : string.Format(text, args);

    public void WriteAction(string text) => WriteEntry("ACT", text);
    public void WriteAction(string text, params object[] args) => WriteAction(FormatText(text, args));
    public void WriteInfo(string text) => WriteEntry("INF", text);
    public void WriteInfo(string text, params object[] args) => WriteInfo(FormatText(text, args));
    public void WriteWarning(string text) => WriteEntry("WRN", text);
    public void WriteWarning(string text, params object[] args) => WriteWarning(FormatText(text, args));
    public void WriteError(string text) => WriteEntry("ERR", text);
    public void WriteError(string text, params object[] args) => WriteError(FormatText(text, args));

    /// <summary>
    /// Without text, the whole exception string (type, message and stack trace) is written. With
    /// text, the formatted text, a colon and the exception follow each other.
    /// </summary>
    public void WriteError(Exception ex, string? text = null, params object[] args) =>
        WriteError(string.IsNullOrEmpty(text) ? ex.ToString() : FormatText(text, args) + ": " + ex);

    public void Debug(string? text, Exception? ex = null) =>
        WriteEntry("DBG", ex == null ? text : text + ": " + ex);

    public void WriteLine(string text = "")
    {
        lock (_lock)
        {
            string? dir = Path.GetDirectoryName(FileName);

            // A bare file name has no directory part, so nothing is created and the file goes to
            // the current directory.
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);

            File.AppendAllText(FileName, text + Environment.NewLine, Encoding.UTF8);
        }
    }

    public void WriteLine(string text, params object[] args) => WriteLine(FormatText(text, args));

    public void WriteBreak() => WriteLine(new string('-', 80));
}
