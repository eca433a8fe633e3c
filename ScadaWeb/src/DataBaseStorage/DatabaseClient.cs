using FreeSql;

namespace DataBaseStorage;

/// <summary>
/// Represents a connection to the database described by the configuration.
/// </summary>
public class DatabaseClient<TConfig> where TConfig : DatabaseConfig
{
    private readonly EntityDatabase _database;

    public DatabaseClient(TConfig config)
    {
        Config = config;
        Type[] entityTypes = config.GetEntityTypes();
        _database = new EntityDatabase(config.DbType, config.ConnectionString);

        if (config.AutoSyncStructure)
            _database.SyncStructure(entityTypes);
    }

    /// <summary>
    /// Gets the database configuration.
    /// </summary>
    public TConfig Config { get; }

    /// <summary>
    /// Gets the repository of the entity.
    /// </summary>
    public Repository<T> GetRepository<T>() where T : class, new() => _database.GetRepository<T>();
}
