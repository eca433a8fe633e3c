using Jwt.Core;
using Scada.Client;

namespace Scada.Web.Settings;

/// <summary>
/// Represents the settings of the web application, read from BridavelApplictionOptionConfig.json.
/// </summary>
public class WebSetting
{
    /// <summary>
    /// Gets or sets the settings of the JWT sign-in.
    /// </summary>
    public JwtSettings Jwt { get; set; } = new();

    /// <summary>
    /// Gets or sets the connection to the SCADA Server.
    /// </summary>
    public ConnectionOptions Server { get; set; } = new();
}
