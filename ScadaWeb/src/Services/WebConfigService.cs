/*
 * Reads the web settings once, at construction, from a JSON file in the config directory. Names
 * match case-insensitively and enums are read by name; a JSON null yields default settings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Scada.Web.Settings;

namespace Scada.Web.Services;

public class WebConfigService
{
    public readonly WebSetting WebConfig;

    public WebConfigService(IWebContext context)
    {
        var filePath = Path.Combine(context.AppDirs.ConfigDir, "BridavelApplictionOptionConfig.json");
        var json = File.ReadAllText(filePath);

        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };
        options.Converters.Add(new JsonStringEnumConverter());

        WebConfig = JsonSerializer.Deserialize<WebSetting>(json, options) ?? new WebSetting();
    }
}
