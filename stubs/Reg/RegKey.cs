// Stand-in for the registration (licence) key checker of the product. It reads a key file but
// never validates a key: every key is refused, so a start always ends at the registration check.
using System.Globalization;

namespace Scada.Reg;

/// <summary>
/// The registration key checker (stand-in): refuses every key.
/// </summary>
public static class RegKey
{
    /// <summary>
    /// Specifies the statuses of a key check.
    /// </summary>
    public enum KeyStatus
    {
        NotValid,
        Ok
    }

    private static string notValidPhrase = "";

    /// <summary>
    /// Sets the language of the messages.
    /// </summary>
    public static void InitPhrases(CultureInfo culture)
    {
        notValidPhrase = culture.Name.StartsWith("ru", StringComparison.OrdinalIgnoreCase) ?
            "Регистрационный ключ не действителен" : "Registration key is not valid";
    }

    /// <summary>
    /// Gets the name of the key file of the product.
    /// </summary>
    public static string GetKeyFileName(string prodCode) => prodCode + "_Reg.xml";

    /// <summary>
    /// Reads the key text.
    /// </summary>
    public static string LoadKey(TextReader reader) => reader.ReadToEnd().Trim();

    /// <summary>
    /// Checks the key: the stand-in refuses every key.
    /// </summary>
    public static KeyStatus ValidateKey(string regKey, string compCode, string prodCode, DateTime date,
        out string logMessage)
    {
        if (notValidPhrase == "")
            InitPhrases(CultureInfo.CurrentCulture);

        logMessage = notValidPhrase;
        return KeyStatus.NotValid;
    }

    /// <summary>
    /// Tells whether the status allows the execution: never in the stand-in.
    /// </summary>
    public static bool IsValid(KeyStatus keyStatus) => false;
}
