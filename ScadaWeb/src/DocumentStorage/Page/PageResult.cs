namespace DocumentStorage.Page;

/// <summary>
/// Represents one page of documents and the total number of documents.
/// </summary>
public class PageResult<T>
{
    /// <summary>
    /// Gets or sets the documents of the page.
    /// </summary>
    public List<T> Items { get; set; } = [];

    /// <summary>
    /// Gets or sets the total number of documents.
    /// </summary>
    public int Total { get; set; }
}
