// Stand-in for the FreeSql ORM (not served here): a database of entity tables over
// Microsoft.Data.Sqlite. Only SQLite is supported.

using System.Data.Common;
using System.Reflection;
using FreeSql.DataAnnotations;
using Microsoft.Data.Sqlite;

namespace FreeSql;

/// <summary>
/// Specifies the database types.
/// </summary>
public enum DataType
{
    Sqlite
}

/// <summary>
/// Represents a database whose tables hold entities, one column per public read-write property.
/// </summary>
public class EntityDatabase
{
    private readonly string _connectionString;

    public EntityDatabase(DataType dataType, string connectionString)
    {
        if (dataType != DataType.Sqlite)
            throw new NotSupportedException("Only SQLite is supported.");

        // "Version=3" of the SQLite connection strings is the only file format here and is not a
        // keyword of Microsoft.Data.Sqlite.
        DbConnectionStringBuilder builder = new() { ConnectionString = connectionString };
        builder.Remove("Version");
        _connectionString = builder.ConnectionString;
    }

    /// <summary>
    /// Opens a new connection to the database.
    /// </summary>
    internal SqliteConnection Open()
    {
        SqliteConnection connection = new(_connectionString);
        connection.Open();
        return connection;
    }

    /// <summary>
    /// Gets the table name of the entity type.
    /// </summary>
    internal static string GetTableName(Type entityType) =>
        entityType.GetCustomAttribute<TableAttribute>()?.Name ?? entityType.Name;

    /// <summary>
    /// Gets the properties stored as columns.
    /// </summary>
    internal static PropertyInfo[] GetColumns(Type entityType) =>
        entityType.GetProperties().Where(p => p.CanRead && p.CanWrite).ToArray();

    /// <summary>
    /// Tells whether the property is the Id of type long that holds the row ID.
    /// </summary>
    internal static bool IsRowId(PropertyInfo property) => property.Name == "Id" && property.PropertyType == typeof(long);

    /// <summary>
    /// Creates the tables of the entity types that do not exist yet.
    /// </summary>
    public void SyncStructure(params Type[] entityTypes)
    {
        using SqliteConnection connection = Open();

        foreach (Type entityType in entityTypes)
        {
            IEnumerable<string> columns = GetColumns(entityType).Select(p => $"\"{p.Name}\" " +
                (IsRowId(p) ? "INTEGER PRIMARY KEY" : GetColumnType(p.PropertyType)));
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = $"CREATE TABLE IF NOT EXISTS \"{GetTableName(entityType)}\" ({string.Join(", ", columns)})";
            command.ExecuteNonQuery();
        }
    }

    private static string GetColumnType(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type == typeof(int) || type == typeof(long) || type == typeof(bool) ? "INTEGER" :
            type == typeof(double) || type == typeof(float) ? "REAL" : "TEXT";
    }

    /// <summary>
    /// Gets the repository of the entity type.
    /// </summary>
    public Repository<T> GetRepository<T>() where T : class, new() => new(this);
}
