namespace Scada.Web.Lang;

/// <summary>
/// The phrases used by the web application.
/// </summary>
public static class WebPhrases
{
    /// <summary>
    /// The error in a web API method, formatted with the method name.
    /// </summary>
    public static string ErrorInWebApi { get; } = "Error in web API {0}";
}
