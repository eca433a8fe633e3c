/*
 * Login request body carrying a login name, a password and role ids.
 */
using Scada.Data.Entities;

namespace Scada.Web.Models.Cmds;

/// <summary>
/// 身份认证请求
/// </summary>
public class AuthRequest
{
    public string LoginName { get; set; }
    public string Pwd { get; set; }
    public List<int> Roles { get; set; }
}
