/*
 * Plain username and password pair with no validation of its own.
 */
namespace Scada.Web.Models.Login;

public class CredentialsDTO
{
    public string Username { get; set; }
    public string Password { get; set; }
}
