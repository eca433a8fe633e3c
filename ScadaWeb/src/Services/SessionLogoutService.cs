/*
 * Ends a session by passing its token to the token service for deactivation. The work is
 * synchronous, so the returned task is already complete.
 */
using ScadaWeb.Abstractions;
using ScadaWeb.Abstractions.FenvoTro;

namespace Scada.Web.Services;

/// <summary>
/// 会话注销服务：通过令牌服务使会话失效
/// </summary>
public class SessionLogoutService : ISessionLogoutService
{
    private readonly IJwtTokenService _jwtTokenService;

    public SessionLogoutService(IJwtTokenService jwtTokenService)
    {
        _jwtTokenService = jwtTokenService;
    }

    public Task LogoutAsync(string token)
    {
        _jwtTokenService.DeactivateToken(token);
        return Task.CompletedTask;
    }
}
