/*
 * User profile shape holding a numeric id, username, role name and time zone text.
 */
namespace Scada.Web.Models.Users;

public class UserProfileResponse
{
    public int UserID { get; set; }
    public string Username { get; set; }
    public string RoleName { get; set; }
    public string TimeZone { get; set; }
}
