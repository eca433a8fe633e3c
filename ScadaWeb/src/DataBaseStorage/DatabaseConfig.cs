namespace DataBaseStorage;

/// <summary>
/// Describes a database: its type, its connection and the entities whose tables it holds.
/// </summary>
public abstract class DatabaseConfig
{
    private readonly List<Type> _entityTypes = [];
    private bool _initialized;

    /// <summary>
    /// Gets the database type.
    /// </summary>
    public abstract FreeSql.DataType DbType { get; }

    /// <summary>
    /// Gets the connection string.
    /// </summary>
    public abstract string ConnectionString { get; }

    /// <summary>
    /// Gets a value indicating whether the tables are created from the entities on startup.
    /// </summary>
    public virtual bool AutoSyncStructure => false;

    /// <summary>
    /// Prepares the database and adds its entities.
    /// </summary>
    protected virtual void Init()
    {
    }

    /// <summary>
    /// Adds the entity whose table the database holds.
    /// </summary>
    protected void AddEntity<T>() where T : class => _entityTypes.Add(typeof(T));

    /// <summary>
    /// Gets the entity types, initializing the configuration on the first call.
    /// </summary>
    public Type[] GetEntityTypes()
    {
        if (!_initialized)
        {
            _initialized = true;
            Init();
        }

        return _entityTypes.ToArray();
    }
}
