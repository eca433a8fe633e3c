/*
 * Authenticates a user from static user data by comparing the stored password with a hex SHA-256
 * hash of the entered one. On success the token service signs a token that carries the user name,
 * the ID and a JSON array of the user's roles. Refresh and logout both read the Bearer token of
 * the current request and throw UnauthorizedAccessException when there is none. Logout only
 * returns that token and does not deactivate it; SessionLogoutService does that.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Scada.Web.Extensions;
using ScadaWeb.Abstractions;

namespace Scada.Web.Services;

/// <summary>
/// 登录服务：用静态数据中的用户和角色签发会话token
/// </summary>
public class LoginService : ILoginService
{
    private readonly UserService _userService;
    private readonly RoleService _roleService;
    private readonly IJwtTokenService _jwtTokenService;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public LoginService(UserService userService, RoleService roleService, IJwtTokenService jwtTokenService,
        IHttpContextAccessor httpContextAccessor)
    {
        _userService = userService;
        _roleService = roleService;
        _jwtTokenService = jwtTokenService;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// 计算密码的哈希（SHA-256，十六进制）
    /// </summary>
    private static string GetPasswordHash(string password) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));

    /// <summary>
    /// 获取当前请求的Bearer token
    /// </summary>
    private string GetRequestToken()
    {
        return _httpContextAccessor.HttpContext != null && _httpContextAccessor.HttpContext.GetJWTToken(out string? token)
            ? token!
            : throw new UnauthorizedAccessException("Invalid authorization.");
    }

    public Task<string> LoginAsync(string username, string password)
    {
        if (string.IsNullOrEmpty(password))
            throw new ArgumentException("Password is empty.");

        var user = _userService.FindByName(username);

        // An unknown user and a wrong password raise the same message, so the response does not
        // reveal which one failed.
        if (user == null || !string.Equals(user.Password, GetPasswordHash(password), StringComparison.OrdinalIgnoreCase))
            throw new UnauthorizedAccessException("Invalid username or password.");

        // Each role is reduced to ID, Name and DefaultPage, and the JsonElement holds an array of
        // those objects.
        var roles = JsonSerializer.SerializeToElement(_roleService.GetRoleList(user.RoleID)
            .Select(role => new { role.ID, role.Name, role.DefaultPage }));
        return Task.FromResult(_jwtTokenService.GenerateToken(user.Name, user.UserID.ToString(), user.Name, roles));
    }

    public Task<string> RefreshAsync()
    {
        return Task.FromResult(_jwtTokenService.RefreshToken(GetRequestToken()));
    }

    public Task<string> LogoutAsync()
    {
        return Task.FromResult(GetRequestToken());
    }
}
