using System.Globalization;

namespace Scada;

/// <summary>
/// The helper methods to get values from a dictionary of arguments.
/// <para>Вспомогательные методы для получения значений из словаря аргументов.</para>
/// </summary>
public static partial class ScadaUtils
{
    /// <summary>
    /// Gets the argument value as a string.
    /// </summary>
    public static string GetValueAsString(this IDictionary<string, string> args, string key, string defaultValue = "")
    {
        return args.TryGetValue(key, out string? value) ? value : defaultValue;
    }

    /// <summary>
    /// Gets the argument value as an integer, or the default value if it is missing or invalid.
    /// </summary>
    public static int GetValueAsInt(this IDictionary<string, string> args, string key, int defaultValue = 0)
    {
        return args.TryGetValue(key, out string? value) &&
            int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue) ?
            intValue : defaultValue;
    }

    /// <summary>
    /// Gets the argument value as a date and time of the specified kind, or the minimum value if it
    /// is missing or invalid.
    /// </summary>
    public static DateTime GetValueAsDateTime(this IDictionary<string, string> args, string key, DateTimeKind kind)
    {
        return args.TryGetValue(key, out string? value) &&
            DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime dateTime) ?
            DateTime.SpecifyKind(dateTime, kind) : DateTime.SpecifyKind(DateTime.MinValue, kind);
    }
}
