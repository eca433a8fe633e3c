/*
 * Configures Swagger generation so operations are grouped by TagsAttribute metadata when present,
 * otherwise by controller name. Every operation is documented as needing a Bearer token in the
 * Authorization header.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Scada.Web.Extensions;

public static class SwaggerExt
{
    public static void ConfigureSettings(this SwaggerGenOptions option)
    {
        option.TagActionsBy(api =>
        {
            // 读取 Endpoint 上的自定义 TagsAttribute
            var metadataTags = api.ActionDescriptor.EndpointMetadata
                .OfType<TagsAttribute>()
                .Select(attr => attr.Tags)
                .FirstOrDefault();
            // Only the first TagsAttribute counts, and an empty tag list falls through to grouping
            // by controller name.
            if (metadataTags != null && metadataTags.Any())
                return metadataTags.ToList();

            // 默认按 Controller 名称分组
            return [api.ActionDescriptor.RouteValues["controller"]];
        });

        option.SwaggerDoc("v1", new OpenApiInfo { Title = "Bridavel Api", Version = "v1" });
        option.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
        {
            Description = "请输入正确的Token格式： Bearer [token]",
            Name = "Authorization",
            In = ParameterLocation.Header,
            Type = SecuritySchemeType.ApiKey,
            BearerFormat = "JWT",
            Scheme = "Bearer"
        });

        // The requirement refers to the scheme by the id "Bearer", so it must match the name given
        // to AddSecurityDefinition above; the empty array lists no scopes.
        option.AddSecurityRequirement(new OpenApiSecurityRequirement
        {
            {
                new OpenApiSecurityScheme
                {
                    Reference = new OpenApiReference { Type = ReferenceType.SecurityScheme, Id = "Bearer" }
                },
                Array.Empty<string>()
            }
        });
    }
};
