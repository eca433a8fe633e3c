/*
 * Verification request carrying a session string and a list of role ids.
 */
namespace Scada.Web.Models.Cmds;
/// <summary>
/// 客户端发送验证请求
/// </summary>
public class AuthorRequest
{
    public string Session { get; set; }
    public List<int> Roles { get; set; }
}
