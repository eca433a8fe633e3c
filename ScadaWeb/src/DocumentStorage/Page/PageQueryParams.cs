namespace DocumentStorage.Page;

/// <summary>
/// Represents the page of documents to query.
/// </summary>
public class PageQueryParams
{
    /// <summary>
    /// Gets or sets the page number, starting from 1.
    /// </summary>
    public int PageNumber { get; set; } = 1;

    /// <summary>
    /// Gets or sets the number of documents on a page.
    /// </summary>
    public int PageSize { get; set; } = 10;
}
