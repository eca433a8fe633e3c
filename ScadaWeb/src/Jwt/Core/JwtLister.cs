/*
 * Authorization handler for JwtlistedPolicy. It succeeds only when the request's bearer token
 * passes IJwtTokenService.IsAllowed, which checks the signature, the lifetime and a live session
 * entry in the cache.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Scada.Web.Extensions;
using ScadaWeb.Abstractions;

namespace Jwt.Core
{
    public class JwtlistedHandler : AuthorizationHandler<JwtlistedRequirement>
    {
        private readonly IJwtTokenService _jwtTokenService;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public JwtlistedHandler(IJwtTokenService jwtTokenService, IHttpContextAccessor httpContextAccessor)
        {
            this._jwtTokenService = jwtTokenService;
            this._httpContextAccessor = httpContextAccessor;
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, JwtlistedRequirement requirement)
        {
            var httpContext = _httpContextAccessor.HttpContext;
            // With no HttpContext or no bearer token, neither Succeed nor Fail is called. The
            // requirement then stays unmet, so the policy is not satisfied.
            if (httpContext != null && httpContext.GetJWTToken(out string? token))
            {
                if (_jwtTokenService.IsAllowed(token!, out _, out _))
                {
                    context.Succeed(requirement);
                }
                else
                {
                    // Fail makes authorization fail even if another handler succeeds for the same
                    // requirement.
                    context.Fail();
                }
            }
            return Task.CompletedTask;
        }
    }

    public class JwtlistedRequirement : IAuthorizationRequirement
    {
        public const string PolicyName = "JwtlistedPolicy";
    }
}
