namespace Scada.Web.Services;

/// <summary>
/// 登录服务
/// </summary>
public interface ILoginService
{
    /// <summary>
    /// 验证用户名和密码，返回新会话的token
    /// </summary>
    Task<string> LoginAsync(string username, string password);

    /// <summary>
    /// 刷新当前请求的token，返回新的token
    /// </summary>
    Task<string> RefreshAsync();

    /// <summary>
    /// 返回当前请求的token，用于注销
    /// </summary>
    Task<string> LogoutAsync();
}
