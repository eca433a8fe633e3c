namespace DocumentStorage.Documents;

/// <summary>
/// Base for the named documents kept in the document database.
/// </summary>
public class BaseDocument
{
    /// <summary>
    /// Gets or sets the document identifier, given on insert.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the document name.
    /// </summary>
    public string Name { get; set; } = "";

    /// <summary>
    /// Gets or sets the time the document was last stored.
    /// </summary>
    public DateTime UpdateTime { get; set; }
}
