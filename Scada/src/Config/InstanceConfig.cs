using System.Xml;
using Scada.Lang;

namespace Scada.Config;

/// <summary>
/// Represents the configuration of the system instance, read from
/// Config/ScadaInstanceConfig.xml in the instance directory.
/// <para>Представляет конфигурацию экземпляра системы.</para>
/// </summary>
public class InstanceConfig
{
    /// <summary>
    /// The name of the default configuration file.
    /// </summary>
    public const string DefaultFileName = "ScadaInstanceConfig.xml";

    /// <summary>
    /// Gets or sets the culture name; empty means the default culture.
    /// </summary>
    public string Culture { get; set; } = "";

    /// <summary>
    /// Gets or sets the log directory; empty means the application's own.
    /// </summary>
    public string LogDir { get; set; } = "";

    /// <summary>
    /// Gets the full name of the configuration file in the instance directory.
    /// </summary>
    public static string GetConfigFileName(string instanceDir)
    {
        return Path.Combine(instanceDir, "Config", DefaultFileName);
    }

    /// <summary>
    /// Loads the configuration from the specified file.
    /// </summary>
    public bool Load(string fileName, out string errMsg)
    {
        try
        {
            XmlDocument xmlDoc = new();
            xmlDoc.Load(fileName);
            Culture = xmlDoc.DocumentElement!.GetChildAsString("Culture", Culture);
            LogDir = xmlDoc.DocumentElement!.GetChildAsString("LogDir", LogDir);
            errMsg = "";
            return true;
        }
        catch (Exception ex)
        {
            errMsg = ScadaUtils.BuildErrorMessage(ex, CommonPhrases.LoadConfigError);
            return false;
        }
    }
}
