/*
 * Extension methods that take the bearer token from a request's Authorization header and read
 * claims or payload values from a token. The token is parsed but its signature and lifetime are
 * not checked. GetJWTToken supplies the token string that the other methods read. GetIntClaim
 * builds on GetClaim. On empty input or an unparsable token, each method returns false instead of
 * throwing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Primitives;
using System.IdentityModel.Tokens.Jwt;
using System.Text.Json;

namespace Scada.Web.Extensions
{
    public static class JwtExt
    {

        public static bool GetJWTToken(this HttpContext context, out string? token)
        {
            token = null;
            // 获取Authorization请求头
            string? authHeader = context.Request.Headers["Authorization"].FirstOrDefault();

            if (string.IsNullOrEmpty(authHeader))
            {
                return false;
            }

            // 检查是否为Bearer认证
            if (authHeader.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                // Substring(7) drops the seven-character "Bearer " prefix. For example, "Bearer
                // abc " yields "abc", while "Bearer    " trims to empty and returns false.
                token = authHeader.Substring(7).Trim();
                return !string.IsNullOrEmpty(token);
            }

            return false;
        }

        public static bool GetClaim(this String token, string claimType, out string? claimValue)
        {
            claimValue = null;
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(claimType))
            {
                return false;
            }
            try
            {
                var jwt = new JwtSecurityTokenHandler().ReadJwtToken(token);
                // If the token holds several claims of the same type, only the first one is
                // returned.
                var claim = jwt?.Claims?.FirstOrDefault(c => c.Type == claimType);
                if (claim != null)
                {
                    claimValue = claim.Value;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public static bool GetPayloadValue(this String token, string key, out JsonElement value)
        {
            value = default;
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(key))
            {
                return false;
            }
            try
            {
                var jwt = new JwtSecurityTokenHandler().ReadJwtToken(token);
                if (jwt.Payload.TryGetValue(key, out var raw))
                {
                    // The serialize-and-deserialize round trip turns whatever object the payload
                    // holds into a JsonElement. A roles array, for example, becomes a JsonElement
                    // of kind Array.
                    var json = JsonSerializer.Serialize(raw);
                    value = JsonSerializer.Deserialize<JsonElement>(json);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        public static bool GetIntClaim(this String token, string claimType, out int claimValue)
        {
            // "42" gives 42 and true. A missing claim or a value like "abc" falls through, so
            // claimValue is set to 0 and the method returns false.
            if (token.GetClaim(claimType, out var value) && int.TryParse(value, out claimValue))
            {
                return true;
            }
            claimValue = 0;
            return false;
        }
    }
}
