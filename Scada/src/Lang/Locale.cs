using System.Globalization;
using System.Xml;
using Scada.Extension;

namespace Scada.Lang;

/// <summary>
/// The culture of the application and its phrase dictionaries.
/// <para>Культура приложения и словари фраз.</para>
/// </summary>
public static class Locale
{
    /// <summary>
    /// The culture used when no other is set.
    /// </summary>
    private const string DefaultCultureName = "en-GB";

    static Locale()
    {
        SetCultureToDefault();
    }

    /// <summary>
    /// Gets the current culture.
    /// </summary>
    public static CultureInfo Culture { get; private set; } = null!;

    /// <summary>
    /// Gets a value indicating whether the current culture is Russian.
    /// </summary>
    public static bool IsRussian { get; private set; }

    /// <summary>
    /// Gets the loaded dictionaries: phrases by key, grouped by dictionary key.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> Dictionaries { get; } = [];

    /// <summary>
    /// Sets the culture by name; an empty or unknown name gives the default culture.
    /// </summary>
    public static void SetCulture(string? cultureName)
    {
        try
        {
            Culture = string.IsNullOrEmpty(cultureName) ?
                CultureInfo.GetCultureInfo(CultureExt.ReadDefault()) :
                CultureInfo.GetCultureInfo(cultureName, true);
        }
        catch (CultureNotFoundException)
        {
            Culture = CultureInfo.GetCultureInfo(DefaultCultureName);
        }

        IsRussian = Culture.Name.StartsWith("ru", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Sets the English culture.
    /// </summary>
    public static void SetCultureToEnglish() => SetCulture(DefaultCultureName);

    /// <summary>
    /// Sets the default culture, the one chosen in the IDE or English.
    /// </summary>
    public static void SetCultureToDefault() => SetCulture(null);

    /// <summary>
    /// Loads the dictionaries of the current culture from the file named like
    /// "{fileNamePrefix}.{culture}.xml" in the directory. The English dictionaries are optional,
    /// since English phrases are built in.
    /// </summary>
    public static bool LoadDictionaries(string directory, string fileNamePrefix, out string errMsg)
    {
        string fileName = Path.Combine(directory, fileNamePrefix + "." + Culture.Name + ".xml");

        if (File.Exists(fileName))
            return LoadDictionaries(fileName, out errMsg);

        errMsg = Culture.Name.StartsWith("en", StringComparison.OrdinalIgnoreCase) ? "" :
            (IsRussian ? "Не найден файл словарей: " : "Dictionary file not found: ") + fileName;
        return errMsg == "";
    }

    /// <summary>
    /// Loads the dictionaries from the file:
    /// &lt;Dictionaries&gt;&lt;Dictionary key="..."&gt;&lt;Phrase key="..."&gt;text&lt;/Phrase&gt;...
    /// </summary>
    public static bool LoadDictionaries(string fileName, out string errMsg)
    {
        try
        {
            XmlDocument xmlDoc = new();
            xmlDoc.Load(fileName);

            foreach (XmlElement dictElem in xmlDoc.DocumentElement!.SelectNodes("Dictionary")!)
            {
                string dictKey = dictElem.GetAttribute("key");

                if (!Dictionaries.TryGetValue(dictKey, out Dictionary<string, string>? phrases))
                    Dictionaries.Add(dictKey, phrases = []);

                foreach (XmlElement phraseElem in dictElem.SelectNodes("Phrase")!)
                {
                    phrases[phraseElem.GetAttribute("key")] = phraseElem.InnerText;
                }
            }

            errMsg = "";
            return true;
        }
        catch (Exception ex)
        {
            errMsg = (IsRussian ? "Ошибка при загрузке словарей из файла " : "Error loading dictionaries from file ") +
                fileName + ": " + ex.Message;
            return false;
        }
    }
}
