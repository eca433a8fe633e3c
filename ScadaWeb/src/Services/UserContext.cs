/*
 * Resolves the current request's user on every read of UserEntity. It takes the Bearer token,
 * reads its integer sub claim as the user ID, and finds that user in the user service's list.
 */
using Microsoft.AspNetCore.Http;
using Scada.Data.Entities;
using Scada.Web.Extensions;

namespace Scada.Web.Services;

/// <summary>
/// 当前请求的登录用户：用户ID取自Bearer token的sub声明
/// </summary>
public class UserContext : IUserContext
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly UserService _userService;

    public UserContext(IHttpContextAccessor httpContextAccessor, UserService userService)
    {
        _httpContextAccessor = httpContextAccessor;
        _userService = userService;
    }

    public User UserEntity
    {
        get
        {
            string? token = null;
            // A missing HTTP context, a missing token, a non-integer sub claim or an unknown ID
            // all end in the same UnauthorizedAccessException.
            return _httpContextAccessor.HttpContext?.GetJWTToken(out token) == true &&
                token!.GetIntClaim("sub", out int userID) &&
                _userService.Users.FirstOrDefault(user => user.UserID == userID) is User user
                ? user
                : throw new UnauthorizedAccessException("Invalid authorization.");
        }
    }
}
