namespace Scada.Storages;

/// <summary>
/// Defines functionality to read application files by data category and relative path.
/// </summary>
public interface IStorage
{
    /// <summary>
    /// Gets information about the file.
    /// </summary>
    ShortFileInfo GetFileInfo(DataCategory category, string path);

    /// <summary>
    /// Opens the text file for reading.
    /// </summary>
    TextReader OpenText(DataCategory category, string path);
}
