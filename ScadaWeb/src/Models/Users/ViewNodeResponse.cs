/*
 * View node shape with an integer Id, an integer Name and an optional description.
 */
namespace Scada.Web.Models.Users;

public class ViewNodeResponse
{
    public int Id { get; set; }
    public int Name { get; set; }
    public string? Description { get; set; }
}
