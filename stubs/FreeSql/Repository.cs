// Stand-in for the FreeSql ORM (not served here): the repository of an entity table over
// Microsoft.Data.Sqlite. The work is done at once; the returned tasks are already complete.

using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace FreeSql;

/// <summary>
/// Inserts, selects and deletes the entities of one table. Delete predicates are evaluated on the
/// loaded rows, which are then deleted by their row ID.
/// </summary>
public class Repository<T> where T : class, new()
{
    private readonly EntityDatabase _database;
    private readonly string _tableName;
    private readonly PropertyInfo[] _columns;

    internal Repository(EntityDatabase database)
    {
        _database = database;
        _tableName = EntityDatabase.GetTableName(typeof(T));
        _columns = EntityDatabase.GetColumns(typeof(T));
    }

    /// <summary>
    /// Gets the query of all the entities.
    /// </summary>
    public SelectQuery<T> Select => new(this);

    /// <summary>
    /// Inserts the entity. An Id property of type long receives the new row ID.
    /// </summary>
    public Task<T> InsertAsync(T entity)
    {
        PropertyInfo? idProp = _columns.FirstOrDefault(EntityDatabase.IsRowId);
        PropertyInfo[] columns = _columns.Where(p => p != idProp).ToArray();

        using SqliteConnection connection = _database.Open();
        using SqliteCommand command = connection.CreateCommand();
        command.CommandText = $"INSERT INTO \"{_tableName}\" ({string.Join(", ", columns.Select(p => $"\"{p.Name}\""))}) " +
            $"VALUES ({string.Join(", ", columns.Select((p, i) => "$p" + i))}); SELECT last_insert_rowid()";

        for (int i = 0; i < columns.Length; i++)
        {
            command.Parameters.AddWithValue("$p" + i, columns[i].GetValue(entity) ?? DBNull.Value);
        }

        long rowId = (long)command.ExecuteScalar()!;
        idProp?.SetValue(entity, rowId);
        return Task.FromResult(entity);
    }

    /// <summary>
    /// Deletes the entities that match the predicate and returns their number.
    /// </summary>
    public int Delete(Expression<Func<T, bool>> predicate)
    {
        Func<T, bool> match = predicate.Compile();
        List<long> rowIds = ReadRows().Where(row => match(row.Entity)).Select(row => row.RowId).ToList();

        using SqliteConnection connection = _database.Open();
        using SqliteTransaction transaction = connection.BeginTransaction();

        foreach (long rowId in rowIds)
        {
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = $"DELETE FROM \"{_tableName}\" WHERE rowid = $rowId";
            command.Parameters.AddWithValue("$rowId", rowId);
            command.ExecuteNonQuery();
        }

        transaction.Commit();
        return rowIds.Count;
    }

    /// <summary>
    /// Deletes the entities that match the predicate and returns their number.
    /// </summary>
    public Task<int> DeleteAsync(Expression<Func<T, bool>> predicate) => Task.FromResult(Delete(predicate));

    /// <summary>
    /// Reads every row of the table with its row ID.
    /// </summary>
    internal List<(long RowId, T Entity)> ReadRows()
    {
        using SqliteConnection connection = _database.Open();
        using SqliteCommand command = connection.CreateCommand();
        command.CommandText = $"SELECT rowid, {string.Join(", ", _columns.Select(p => $"\"{p.Name}\""))} FROM \"{_tableName}\"";
        using SqliteDataReader reader = command.ExecuteReader();
        List<(long, T)> rows = [];

        while (reader.Read())
        {
            T entity = new();

            for (int i = 0; i < _columns.Length; i++)
            {
                if (!reader.IsDBNull(i + 1))
                {
                    Type type = Nullable.GetUnderlyingType(_columns[i].PropertyType) ?? _columns[i].PropertyType;
                    _columns[i].SetValue(entity, type == typeof(DateTime) ? reader.GetDateTime(i + 1) :
                        type == typeof(Guid) ? reader.GetGuid(i + 1) :
                        Convert.ChangeType(reader.GetValue(i + 1), type));
                }
            }

            rows.Add((reader.GetInt64(0), entity));
        }

        return rows;
    }
}

/// <summary>
/// Represents the query of all the entities of a table.
/// </summary>
public class SelectQuery<T> where T : class, new()
{
    private readonly Repository<T> _repository;

    internal SelectQuery(Repository<T> repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// Reads the entities.
    /// </summary>
    public Task<List<T>> ToListAsync() => Task.FromResult(_repository.ReadRows().Select(row => row.Entity).ToList());
}
