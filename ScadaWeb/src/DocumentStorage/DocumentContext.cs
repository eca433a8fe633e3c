using LiteDB;

namespace DocumentStorage;

/// <summary>
/// Represents the document database of the application, kept in one LiteDB file.
/// </summary>
public class DocumentContext : IDisposable
{
    public DocumentContext(string fileName)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName))!);
        Database = new LiteDatabase(fileName);
    }

    /// <summary>
    /// Gets the database.
    /// </summary>
    public ILiteDatabase Database { get; }

    /// <summary>
    /// Closes the database file.
    /// </summary>
    public void Dispose() => Database.Dispose();
}
