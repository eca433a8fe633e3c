// Stand-in for the FreeSql ORM (not served here): names the table of an entity.

namespace FreeSql.DataAnnotations;

/// <summary>
/// Sets the name of the table that holds the entity; without it the table takes the type name.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class TableAttribute : Attribute
{
    public string? Name { get; set; }
}
