using Scada.Log;

namespace Scada.Web;

/// <summary>
/// Represents the context of the web application: its directories, taken from the folder of the
/// application, and its log in the log directory.
/// </summary>
public class WebContext : IWebContext
{
    /// <summary>
    /// The log file name.
    /// </summary>
    private const string LogFileName = "ScadaWeb.log";

    public WebContext()
    {
        AppDirs = new AppDirs();
        AppDirs.Init(typeof(WebContext).Assembly);
        Log = new LogFile(LogFormat.Full, Path.Combine(AppDirs.LogDir, LogFileName));
    }

    public AppDirs AppDirs { get; }

    public ILog Log { get; }
}
