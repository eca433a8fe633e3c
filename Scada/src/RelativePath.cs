namespace Scada;

/// <summary>
/// Specifies the top folders of the system.
/// </summary>
public enum TopFolder
{
    /// <summary>
    /// The configuration database folder.
    /// </summary>
    Base
}

/// <summary>
/// Specifies the application folders inside a top folder.
/// </summary>
public enum AppFolder
{
    /// <summary>
    /// The top folder itself.
    /// </summary>
    Root
}

/// <summary>
/// Represents a path to a file relative to an application folder.
/// <para>Представляет относительный путь к файлу.</para>
/// </summary>
public class RelativePath(TopFolder topFolder, AppFolder appFolder, string path)
{
    /// <summary>
    /// Gets the top folder.
    /// </summary>
    public TopFolder TopFolder { get; } = topFolder;

    /// <summary>
    /// Gets the application folder.
    /// </summary>
    public AppFolder AppFolder { get; } = appFolder;

    /// <summary>
    /// Gets the path relative to the application folder.
    /// </summary>
    public string Path { get; } = path;
}
