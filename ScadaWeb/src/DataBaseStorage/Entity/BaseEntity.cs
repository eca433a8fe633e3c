namespace DataBaseStorage.Entity;

/// <summary>
/// Base for the entities kept in a database table.
/// </summary>
public class BaseEntity
{
    /// <summary>
    /// Gets or sets the row identifier, given by the database on insert.
    /// </summary>
    public long Id { get; set; }
}
