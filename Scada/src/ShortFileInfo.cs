namespace Scada;

/// <summary>
/// Represents short information about a file.
/// </summary>
public class ShortFileInfo
{
    public bool Exists { get; set; }

    public DateTime LastWriteTime { get; set; }

    public long Length { get; set; }
}
