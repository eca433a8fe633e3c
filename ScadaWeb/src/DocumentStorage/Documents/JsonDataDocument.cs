namespace DocumentStorage.Documents;

/// <summary>
/// Represents JSON data that follows a JSON schema.
/// </summary>
public class JsonDataDocument : BaseDocument
{
    /// <summary>
    /// Gets or sets the JSON data.
    /// </summary>
    public string DataJson { get; set; } = "";

    /// <summary>
    /// Gets or sets the identifier of the schema of the data.
    /// </summary>
    public Guid SchemaId { get; set; }
}
