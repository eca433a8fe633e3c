using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using System.Text.Json;

namespace ScadaWeb.Abstractions
{
    /// <summary>
    /// 令牌服务：签发、刷新、验证和注销会话令牌
    /// </summary>
    public interface IJwtTokenService
    {
        /// <summary>
        /// 将会话添加到白名单
        /// </summary>
        void AddToList(string jti, string sessionId, DateTime validTo, string userId);

        /// <summary>
        /// 从数据库重新加载会话
        /// </summary>
        Task ReloadTokenAsync();

        /// <summary>
        /// 使Token无效并返回SessionId
        /// </summary>
        string DeactivateToken(string token);

        /// <summary>
        /// 重新生成token
        /// </summary>
        string RefreshToken(string token);

        /// <summary>
        /// 判断token是否有效
        /// </summary>
        bool IsAllowed(string token, out string? sessionId, out string? userId);

        /// <summary>
        /// 判断请求的token是否有效
        /// </summary>
        bool IsAllowed(HttpContext context, out string? sessionId);

        /// <summary>
        /// 判断用于刷新的token是否是有效的
        /// </summary>
        bool IsAllowedToRefresh(string token);

        /// <summary>
        /// 生成token
        /// </summary>
        string GenerateToken(string username, string userId, string displayName, JsonElement roles, string sessionId = "");

        /// <summary>
        /// 根据声明生成token
        /// </summary>
        string GenerateToken(Claim[] claims, int expiresTime);

        /// <summary>
        /// 验证token有效性
        /// </summary>
        ClaimsPrincipal? ValidateToken(string token, out SecurityToken validatedToken);
    }
}
