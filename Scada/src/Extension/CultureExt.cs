/*
 * Maps the language code saved in a settings file under the user's application-data folder to a
 * culture name, falling back to en-GB.
 */
using System.IO;

namespace Scada.Extension;

/// <summary>
/// 文化相关扩展方法
/// </summary>
internal static class CultureExt
{
    /// <summary>
    /// 读取IDE设置的默认语言
    /// </summary>
    internal static string ReadDefault()
    {
        // 读取Bridavel IDE设置过的默认语言
        string ideLang = "";
        // A missing or unreadable file is ignored, leaving the empty code, which maps to en-GB.
        try
        {
            // The whole file text is compared exactly below, so a trailing newline or space also
            // falls through to en-GB.
            ideLang = File.ReadAllText(
                   Path.Combine(
                       Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                       "Bridavel IDE",
                       "defaultLang"
                   )
               );
        }
        catch (Exception)
        {
            // ignored
        }

        // 映射为文化名称
        var cultureName = ideLang switch
        {
            "1033" => "en-GB",
            "2052" => "zh-Hans",
            "1049" => "ru-RU",
            _ => "en-GB"
        };
        return cultureName;
    }
}
