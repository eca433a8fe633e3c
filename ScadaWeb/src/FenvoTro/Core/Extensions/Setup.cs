/*
 * Registers the JWT settings, the token service, bearer authentication and the SQLite-backed
 * refresh-token database as singletons. The settings object is built once and shared by dependency
 * injection and the bearer validation parameters.
 */
using Jwt.Core;
using Jwt.Core.Entities;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using ScadaWeb.Abstractions;
using System.Text;

namespace FenvoTro.Core.Extensions
{
    public static class Setup
    {
        public static IServiceCollection AddJwtBearerAndAuthentication(this IServiceCollection services, Func<JwtSettings> getJwtSettings)
        {
            // The factory is called once at registration, so later changes to its source do not
            // reach the registered settings.
            JwtSettings settings = getJwtSettings();
            services.AddSingleton(settings);
            services.AddSingleton<IJwtTokenService, JwtTokenService>();
            services.AddAuthentication(opt =>
            {
                opt.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                opt.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
            }).AddJwtBearer(opt =>
            {
                // ClockSkew is not set here, so the library default applies. This differs from the
                // one-second skew that JwtTokenService.ValidateToken uses.
                opt.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = true,
                    ValidateAudience = true,
                    ValidateLifetime = true,
                    ValidateIssuerSigningKey = true,
                    ValidIssuer = settings.Issuer,
                    ValidAudience = settings.Audience,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(settings.SecretKey))
                };
            });
            services.AddSingleton<JwtDBConfig>();
            services.AddSingleton<JwtDb>();
            return services;
        }
    }
}
