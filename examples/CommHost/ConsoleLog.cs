/*
 * Prints log entries to the console with a "  [log] " prefix. Actions and info print as they are,
 * while warnings and errors get a "Warning: " or "Error: " label. Every method ends in the single
 * WriteLine(string), so changing that line changes all console output.
 */
using Scada.Log;

namespace CommHost
{
    /// <summary>
    /// Represents a log that writes to the console.
    /// </summary>
    internal class ConsoleLog : ILog
    {
        /// <summary>
        /// An empty argument array returns the text untouched, so braces in plain messages are not
        /// formatted.
        /// </summary>
        private static string Format(string text, object[] args) =>
            args.Length == 0 ? text : string.Format(text, args);

        public void WriteAction(string text) => WriteLine(text);
        public void WriteAction(string text, params object[] args) => WriteLine(text, args);
        public void WriteInfo(string text) => WriteLine(text);
        public void WriteInfo(string text, params object[] args) => WriteLine(text, args);
        public void WriteWarning(string text) => WriteLine("Warning: " + text);
        public void WriteWarning(string text, params object[] args) => WriteWarning(Format(text, args));
        public void WriteError(string text) => WriteLine("Error: " + text);
        public void WriteError(string text, params object[] args) => WriteError(Format(text, args));
        public void WriteError(Exception ex, string? text = null, params object[] args) =>
            WriteError(string.IsNullOrEmpty(text) ? ex.ToString() : Format(text, args) + ": " + ex);
        /// <summary>
        /// Text and exception are joined with no separator, and a null text prints only the
        /// exception.
        /// </summary>
        public void Debug(string? text, Exception? ex = null) => WriteLine(text + ex);
        public void WriteLine(string text = "") => Console.WriteLine("  [log] " + text);
        public void WriteLine(string text, params object[] args) => WriteLine(Format(text, args));
        public void WriteBreak() => WriteLine(new string('-', 40));
    }
}
