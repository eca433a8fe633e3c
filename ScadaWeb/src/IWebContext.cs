using Scada.Log;

namespace Scada.Web;

/// <summary>
/// Defines the context of the web application.
/// </summary>
public interface IWebContext
{
    /// <summary>
    /// Gets the application directories.
    /// </summary>
    AppDirs AppDirs { get; }

    /// <summary>
    /// Gets the application log.
    /// </summary>
    ILog Log { get; }
}
