using System.Data.Common;

namespace Scada.Dbms;

/// <summary>
/// Builds database connection strings.
/// <para>Строит строки соединения с базой данных.</para>
/// </summary>
public static class ConnectionStringBuilder
{
    /// <summary>
    /// Builds a connection string from the options. An explicit connection string is returned as
    /// is; otherwise the string is made of the non-empty options.
    /// </summary>
    public static string BuildConnectionString(DbConnectionOptions options)
    {
        ArgumentNullException.ThrowIfNull(options, nameof(options));

        if (!string.IsNullOrEmpty(options.ConnectionString))
            return options.ConnectionString;

        DbConnectionStringBuilder builder = new();
        AddIfNotEmpty(builder, "Server", options.Server);
        AddIfNotEmpty(builder, "Database", options.Database);
        AddIfNotEmpty(builder, "User ID", options.Username);
        AddIfNotEmpty(builder, "Password", options.Password);
        return builder.ConnectionString;
    }

    /// <summary>
    /// Adds the key and value to the builder if the value is not empty.
    /// </summary>
    private static void AddIfNotEmpty(DbConnectionStringBuilder builder, string key, string value)
    {
        if (!string.IsNullOrEmpty(value))
            builder[key] = value;
    }
}
