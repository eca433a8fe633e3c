using Jwt.Core.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.Tokens;
using Scada.Web.Extensions;
using ScadaWeb.Abstractions;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Text.Json;

namespace Jwt.Core
{
    /// <summary>
    /// Sessions are kept in IMemoryCache keyed by session id, with the access token's expiry time
    /// as the value; with KeepData they are also written to SQLite so they survive a restart.
    /// </summary>
    public class JwtTokenService : IJwtTokenService
    {
        private readonly IMemoryCache _memoryCache;
        private readonly JwtSettings _settings;
        private readonly JwtDb _db;

        public JwtTokenService(IMemoryCache memoryCache, JwtSettings settings, JwtDb db)
        {
            _memoryCache = memoryCache;
            _settings = settings;
            _db = db;
            if (_settings.KeepData)
            {
                // This is fire-and-forget: the constructor returns before the reload finishes, so
                // tokens checked right after startup may not find their session yet. A failed reload
                // stays in the returned task and leaves the cache empty.
                _ = ReloadTokenAsync();
            }

        }

        // 将jti添加到白名单
        public void AddToList(string jti, string sessionId, DateTime validTo,string userId)
        {
            // The entry stays in the cache RefreshExpires seconds past the token's expiry, which is
            // the window in which RefreshToken still accepts the session.
            _memoryCache.Set(sessionId, validTo, validTo.AddSeconds(_settings.RefreshExpires));
            if (_settings.KeepData)
            {
                // 储存
                _db.GetRepository<JwtRefreshTokenEntity>().InsertAsync(new JwtRefreshTokenEntity { SessionId = sessionId, Jti = jti, ValidTo = validTo });
                // 清理
                DateTime limit = DateTime.Now.AddSeconds(-_settings.RefreshExpires);
                // Rows whose ValidTo is older than RefreshExpires seconds ago are removed on every
                // issue, so the table only holds sessions that could still be reloaded.
                _db.GetRepository<JwtRefreshTokenEntity>().DeleteAsync(x => x.ValidTo < limit);
            }
        }

        /// <summary>
        /// Exceptions thrown here are kept in the returned task.
        /// </summary>
        public async Task ReloadTokenAsync()
        {
            var repo = _db.GetRepository<JwtRefreshTokenEntity>();
            DateTime limit = DateTime.Now.AddSeconds(-_settings.RefreshExpires);
            await repo.DeleteAsync(x => x.ValidTo < limit);
            // Rows are taken oldest first, so the newest row of a refreshed session stays cached.
            (await repo.Select.ToListAsync()).OrderBy(x => x.ValidTo).ToList().ForEach(x =>
           {
               // The cache lifetime is rebuilt the same way as in AddToList so that reloaded
               // sessions expire at the same moment as those issued before the restart.
               _memoryCache.Set(x.SessionId, x.ValidTo, x.ValidTo.AddSeconds(_settings.RefreshExpires));
           });
        }
        /// <summary>
        /// 使Token无效
        /// 并返回SessionId
        /// </summary>
        /// <param name="token">有效的AccessToken</param>
        /// <returns> SessionId</returns>
        /// <exception cref="UnauthorizedAccessException">token 验证失败 或者 已经无效</exception>
        public string DeactivateToken(string token)
        {
            // Token lifetime is not checked here, so an expired but correctly signed token can
            // still end its session.
            if (!HasValidSignature(token) || !token.GetClaim("sid", out var sessionId))
            {
                throw new UnauthorizedAccessException("Invalid JWT token.");
            }
            _memoryCache.Remove(sessionId!);
            // This deletes every stored row of the session, covering all refreshed tokens that
            // share that session id.
            _db.GetRepository<JwtRefreshTokenEntity>().Delete(x => x.SessionId == sessionId);
            return sessionId!;
        }
        /// <summary>
        /// 重新生成token
        /// </summary>
        /// <param name="token">原本仍有效的token</param>
        /// <returns>新的token</returns>
        /// <exception cref="UnauthorizedAccessException"></exception>
        public string RefreshToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new UnauthorizedAccessException("Invalid authorization.");
            }

            if (!IsAllowedToRefresh(token))
            {
                throw new UnauthorizedAccessException("Token is either expired or Invalid.");
            }

            // Claims are copied from the old token and the sid is reused, so the session identity
            // continues across the refresh while a new jti and expiry are issued.
            token.GetClaim("sub", out var userId);
            token.GetClaim("name", out var name);
            token.GetClaim("displayName", out var displayName);
            token.GetPayloadValue("roles", out var roles);
            token.GetClaim("sid", out var sessionId);
            return GenerateToken(name!, userId!, displayName!, roles, sessionId!);
        }
        /// <summary>
        /// 判断token是否有效
        /// </summary>
        /// <param name="token">待验证的令牌</param>
        /// <param name="sessionId">Session唯一值</param>
        /// <param name="userId">用户ID</param>
        /// <returns>是否有效</returns>
        public bool IsAllowed(string token, out string? sessionId, out string? userId)
        {
            sessionId = null;
            userId = null;

            // The token's own lifetime is checked as well as the session's newest expiry, so an
            // older token of a refreshed session is refused once it has expired.
            if (ValidateToken(token, out _) != null &&
                token.GetClaim("sid", out sessionId) &&
                token.GetClaim("sub", out userId) &&
                _memoryCache.TryGetValue<DateTime>(sessionId!, out var validTime) && DateTime.Now <= validTime)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断token是否有效
        /// </summary>
        /// <param name="context">HTTP请求上下文</param>
        /// <returns>是否有效</returns>
        public bool IsAllowed(HttpContext context, out string? sessionId)
        {

            if (context.GetJWTToken(out var token) && IsAllowed(token!, out sessionId, out _))
            {
                return true;
            }
            sessionId = null;
            return false;
        }

        /// <summary>
        /// 判断用于刷新的token是否是有效的；
        /// 刷新Token用SessionID做唯一标识
        /// </summary>
        /// <remarks>只要SessionID在有效期内</remarks>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool IsAllowedToRefresh(string token)
        {
            // Only requires the session entry to still be in the cache, so an expired access token
            // can be refreshed until the entry is evicted RefreshExpires seconds after its expiry.
            if (HasValidSignature(token) && token.GetClaim("sid", out var sessionId))
            {
                if (_memoryCache.TryGetValue<DateTime>(sessionId!, out _))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 生成token
        /// </summary>
        /// <param name="username">用户名称</param>
        /// <param name="userId">用户Id</param>
        /// <param name="displayName">用户显示名称</param>
        /// <param name="roles">用户角色列表</param>
        /// <param name="sessionId">session id</param>
        /// <returns>新的token</returns>
        public string GenerateToken(string username, string userId, string displayName, JsonElement roles, string sessionId = "")
        {
            // An empty sessionId starts a new session; RefreshToken passes the existing one to
            // keep it.
            if (sessionId.IsNullOrEmpty())
            {
                sessionId = Guid.NewGuid().ToString();
            }
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_settings.SecretKey));
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);
            var jti = Guid.NewGuid().ToString();
            // 生成token
            var claims = new[]
            {
                new Claim("sub", userId),
                new Claim ("name",username),
                new Claim(JwtRegisteredClaimNames.Jti, jti),
                new Claim("sid", sessionId),
                new Claim("displayName", displayName),
            };
            var validTo = DateTime.Now.AddSeconds(_settings.Expires);
            var token = new JwtSecurityToken(_settings.Issuer,
                _settings.Audience,
                claims,
                expires: validTo,
                signingCredentials: creds);
            // The session is registered before the token string is written, so a caller never
            // receives a token whose session has not yet been cached.
            AddToList(jti, sessionId, validTo,userId);
            // roles is set as a raw JsonElement payload entry, not as a claim, so it keeps its
            // JSON shape; GetPayloadValue reads it back the same way.
            token.Payload["roles"] = roles;
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// 生成token
        /// </summary>
        /// <param name="claims">带有用户信息的一个集合</param>
        /// <returns></returns>
        public string GenerateToken(Claim[] claims, int expiresTime)
        {
            var key = new SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(_settings.SecretKey));
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);
            var token = new JwtSecurityToken(issuer: _settings.Issuer,
            audience: _settings.Audience,
            claims: claims,
            expires: DateTime.Now.AddSeconds(expiresTime),
            signingCredentials: creds);
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// 验证token有效性
        /// </summary>
        /// <param name="token"></param>
        /// <param name="validatedToken"> 验证成功时返回的token对象;如果验证失败，返回null</param>
        /// <returns>ClaimsPrincipal,验证失败时返回null</returns>
        public ClaimsPrincipal? ValidateToken(string token, out Microsoft.IdentityModel.Tokens.SecurityToken validatedToken)
        {
            validatedToken = null!;
            var tokenHandler = new JwtSecurityTokenHandler();
            var key = Encoding.UTF8.GetBytes(this._settings.SecretKey);
            try
            {
                return tokenHandler.ValidateToken(token, new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(key),
                    ValidateIssuer = true,
                    ValidIssuer = this._settings.Issuer,// 发行者
                    ValidateAudience = true,
                    ValidAudience = this._settings.Audience,//使用者
                    ValidateLifetime = true,
                    ClockSkew = TimeSpan.FromSeconds(1)//验证生存期jwt默认300秒的漂移补偿
                }, out validatedToken);

            }
            catch (SecurityTokenExpiredException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Checks signing key, issuer and audience but deliberately not lifetime, so callers can
        /// tell expired-but-genuine tokens apart from forged ones.
        /// </summary>
        private bool HasValidSignature(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }
            try
            {
                new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_settings.SecretKey)),
                    ValidateIssuer = true,
                    ValidIssuer = _settings.Issuer,
                    ValidateAudience = true,
                    ValidAudience = _settings.Audience,
                    ValidateLifetime = false
                }, out _);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
