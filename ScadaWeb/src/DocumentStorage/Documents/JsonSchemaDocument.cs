namespace DocumentStorage.Documents;

/// <summary>
/// Represents a JSON schema.
/// </summary>
public class JsonSchemaDocument : BaseDocument
{
    /// <summary>
    /// Gets or sets the JSON schema.
    /// </summary>
    public string SchemaJson { get; set; } = "";
}
