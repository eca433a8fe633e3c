using DocumentStorage.Documents;
using DocumentStorage.Page;
using LiteDB;

namespace DocumentStorage.Repository;

/// <summary>
/// Stores the documents of one type in their collection of the document database.
/// </summary>
public class GenericDocumentRepository<T> where T : BaseDocument
{
    /// <summary>
    /// The collection of the documents.
    /// </summary>
    protected readonly ILiteCollection<T> _collection;

    public GenericDocumentRepository(DocumentContext context)
    {
        _collection = context.Database.GetCollection<T>();
    }

    /// <summary>
    /// Gets the document by its identifier, or null if it is not found.
    /// </summary>
    public T? GetById(Guid id) => _collection.FindById(id);

    /// <summary>
    /// Gets all the documents.
    /// </summary>
    public List<T> GetAll() => _collection.FindAll().ToList();

    /// <summary>
    /// Inserts the document, giving it a new identifier and the update time.
    /// </summary>
    public void Insert(T document)
    {
        document.Id = Guid.NewGuid();
        document.UpdateTime = DateTime.Now;
        _collection.Insert(document);
    }

    /// <summary>
    /// Updates the document and its update time. Returns true if the document was found.
    /// </summary>
    public bool Update(T document)
    {
        document.UpdateTime = DateTime.Now;
        return _collection.Update(document);
    }

    /// <summary>
    /// Deletes the document. Returns true if the document was found.
    /// </summary>
    public bool Delete(Guid id) => _collection.Delete(id);

    /// <summary>
    /// Gets the page of the documents, newest first, and the total number of documents.
    /// </summary>
    public PageResult<T> GetPaged(PageQueryParams query)
    {
        return new PageResult<T>
        {
            Items = _collection.Query()
                .OrderByDescending(x => x.UpdateTime)
                .Skip((query.PageNumber - 1) * query.PageSize)
                .Limit(query.PageSize)
                .ToList(),
            Total = _collection.Count()
        };
    }

    /// <summary>
    /// Checks whether a document other than the excluded one has the name.
    /// </summary>
    public bool ExistsByName(string name, Guid? excludeId = null)
    {
        Guid id = excludeId ?? Guid.Empty;
        return _collection.Exists(x => x.Name == name && x.Id != id);
    }
}
