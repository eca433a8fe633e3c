using DataBaseStorage;
using DocumentStorage;
using FenvoTro.Core.Extensions;
using Jwt.Core;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Scada.Log;
using Scada.Web.Code;
using Scada.Web.Extensions;
using Scada.Web.Services;
using ScadaWeb.Abstractions.FenvoTro;
using ScadaWeb.Abstractions.Main;

namespace Scada.Web;

/// <summary>
/// Starts the web application: its context, settings, JWT sign-in and controllers.
/// The address to listen at comes from the "Urls" setting of appsettings.json or the command line.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        WebContext webContext = new();
        builder.Logging.AddProvider(new ScadaLoggerProvider(webContext.Log));
        WebConfigService webConfigService = new(webContext);
        AddServices(builder.Services, webContext, webConfigService);

        WebApplication app = builder.Build();
        app.UseSwagger();
        app.UseSwaggerUI();
        app.Use(async (context, next) =>
        {
            // The API controllers rethrow a refused authorization to be answered here
            try
            {
                await next(context);
            }
            catch (UnauthorizedAccessException) when (!context.Response.HasStarted)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            }
        });
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapControllers();
        webContext.Log.WriteAction("Web application started");
        app.Run();
    }

    /// <summary>
    /// Registers the services of the application. Each part of the application adds its own here.
    /// </summary>
    private static void AddServices(IServiceCollection services, WebContext webContext, WebConfigService webConfigService)
    {
        services.AddSingleton<IWebContext>(webContext);
        services.AddSingleton(webConfigService);
        services.AddMemoryCache();
        services.AddHttpContextAccessor();

        // JWT sign-in: a request is admitted only while its session lives
        services.AddJwtBearerAndAuthentication(() => webConfigService.WebConfig.Jwt);
        services.AddSingleton<IAuthorizationHandler, JwtlistedHandler>();
        services.AddAuthorization(options =>
        {
            AuthorizationPolicy policy = new AuthorizationPolicyBuilder(JwtBearerDefaults.AuthenticationScheme)
                .RequireAuthenticatedUser()
                .AddRequirements(new JwtlistedRequirement())
                .Build();
            options.AddPolicy(JwtlistedRequirement.PolicyName, policy);
            options.DefaultPolicy = policy;
        });

        // The controllers check their input and answer with ApiResult themselves
        services.AddControllers().ConfigureApiBehaviorOptions(options => options.SuppressModelStateInvalidFilter = true);
        services.AddSwaggerGen(options => options.ConfigureSettings());
        AutoMapperExt.AddAutoMapper(services);

        services.AddSingleton<StaticDataContext>();
        services.AddSingleton<UserService>();
        services.AddSingleton<RoleService>();
        services.AddScoped<ILoginService, LoginService>();
        services.AddScoped<ISessionLogoutService, SessionLogoutService>();

        // JSON documents, in one LiteDB file in the Data folder beside the config
        services.AddSingleton(_ => new DocumentContext(Path.Combine(webContext.AppDirs.ExeDir, "Data", "Documents.db")));
        services.AddSingleton<JsonDataDocumentService>();
        services.AddSingleton<JsonSchemaDocumentService>();

        // Commands, sent as the signed-in user to the SCADA Server
        services.AddSingleton<IWebInteraction>(_ => new WebInteraction(webConfigService.WebConfig.Server, webContext.Log));
        services.AddScoped<IUserContext, UserContext>();
        services.AddScoped<IAccessRightsControl, AccessRightsControl>();
        services.AddScoped<ICommandService, CommandService>();
    }
}
