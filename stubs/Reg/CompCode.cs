// Stand-in for the computer code of the registration checker: the code is the machine name.
using System.Globalization;

namespace Scada.Reg;

/// <summary>
/// The computer code (stand-in).
/// </summary>
public static class CompCode
{
    /// <summary>
    /// Sets the language of the messages; the stand-in has none.
    /// </summary>
    public static void InitPhrases(CultureInfo culture)
    {
    }

    /// <summary>
    /// Gets the code of this computer.
    /// </summary>
    public static string GetCurCompCode() => Environment.MachineName;
}
