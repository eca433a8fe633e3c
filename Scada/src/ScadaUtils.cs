namespace Scada;

/// <summary>
/// The class provides helper methods for the whole system.
/// <para>Класс, предоставляющий вспомогательные методы для всей системы.</para>
/// </summary>
public static partial class ScadaUtils
{
    /// <summary>
    /// Builds an error message from the formatted text and the exception message.
    /// </summary>
    public static string BuildErrorMessage(Exception ex, string? text = "", params object[] args)
    {
        if (string.IsNullOrEmpty(text))
            return ex.Message;

        string message = args == null || args.Length == 0 ? text : string.Format(text, args);
        return message + ":" + Environment.NewLine + ex.Message;
    }

    /// <summary>
    /// Adds a trailing directory separator to the path if it has none.
    /// </summary>
    public static string NormalDir(string? path)
    {
        path = path?.Trim() ?? "";
        return path == "" || Path.EndsInDirectorySeparator(path) ? path : path + Path.DirectorySeparatorChar;
    }
}
