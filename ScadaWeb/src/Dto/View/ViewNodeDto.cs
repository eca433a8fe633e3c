namespace Scada.Web.Dto.View;

/// <summary>
/// Represents a node of the view tree.
/// </summary>
public class ViewNodeDto
{
    public Guid ViewId { get; set; }

    public string Title { get; set; } = "";

    public Guid? ParentId { get; set; }
}
