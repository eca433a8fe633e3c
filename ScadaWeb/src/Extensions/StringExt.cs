namespace Scada.Web.Extensions;

/// <summary>
/// Extensions of strings.
/// </summary>
public static class StringExt
{
    /// <summary>
    /// Indicates whether the string is null or empty.
    /// </summary>
    public static bool IsNullOrEmpty(this string? value) => string.IsNullOrEmpty(value);
}
