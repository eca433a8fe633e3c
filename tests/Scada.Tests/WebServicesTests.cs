/*
 * Checks the web services directly, without HTTP, against the shipped static data, the shipped
 * settings and a bare DefaultHttpContext. The cases cover how roles are filtered, exact-name user
 * lookup, single-use session IDs, the configuration values, the AutoMapper profile for view nodes
 * and how a bearer token is taken from the Authorization header.
 */
using System.Collections.Concurrent;
using System.Reflection;
using AutoMapper;
using DataBaseStorage;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Scada.CustomDataExt.Models;
using Scada.Web;
using Scada.Web.Dto.View;
using Scada.Web.Extensions;
using Scada.Web.Services;

namespace Scada.Tests;

/// <summary>
/// The services of the web application over its shipped static data and settings.
/// </summary>
public class WebServicesTests
{
    /// <summary>
    /// Disabled role 4 and unknown role 99 are dropped; when nothing is left the list falls back to
    /// role 2, and duplicates collapse with 1 before 3 whatever the input order.
    /// </summary>
    [Theory]
    [InlineData(new[] { 1, 4, 99 }, new[] { 1 })]
    [InlineData(new[] { 4, 99 }, new[] { 2 })]
    [InlineData(new[] { 3, 1, 3 }, new[] { 1, 3 })]
    public void RoleService_GetRoleList_DropsDisabledAndUnknown_FallsBackToRole2(int[] roleIds, int[] expected)
    {
        RoleService service = new(new StaticDataContext());
        Assert.Equal(expected, service.GetRoleList(roleIds).Select(r => r.ID));
    }

    [Theory]
    [InlineData("admin", 1)]
    [InlineData("Admin", null)]
    [InlineData("nobody", null)]
    public void UserService_FindByName_MatchesExactName(string name, int? expectedId)
    {
        UserService service = new(new StaticDataContext());
        // The lookup is case-sensitive, so "Admin" does not find "admin".
        Assert.Equal(expectedId, service.FindByName(name)?.UserID);
    }

    [Fact]
    public void DatabaseService_AcceptsSessionOnce_NotExpiredOne()
    {
        DatabaseService service = new();
        service.AddSession("s1");
        Assert.True(service.CheckAndRemoveSid("s1"));
        // A session ID is removed when it is checked, so a second check of "s1" fails.
        Assert.False(service.CheckAndRemoveSid("s1"));

        var cache = (ConcurrentDictionary<string, DateTime>)typeof(DatabaseService)
            .GetField("_sessionCache", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(service)!;
        // A time one hour in the past is written straight into the private cache through
        // reflection and is rejected as expired.
        cache["s2"] = DateTime.UtcNow.AddHours(-1);
        Assert.False(service.CheckAndRemoveSid("s2"));
    }

    [Fact]
    public void WebConfigService_ReadsShippedConfig()
    {
        var setting = new WebConfigService(new WebContext()).WebConfig;
        Assert.Equal("ScadaWeb", setting.Jwt.Issuer);
        Assert.True(setting.Jwt.KeepData);
        Assert.Equal("127.0.0.1", setting.Server.Host);
    }

    [Fact]
    public void AutoMapper_MapsViewMetaToViewNodeDto()
    {
        ServiceCollection services = new();
        AutoMapperExt.AddAutoMapper(services);
        IMapper mapper = services.BuildServiceProvider().GetRequiredService<IMapper>();
        ViewMeta meta = new() { Id = Guid.NewGuid(), Name = "Main", ParentId = Guid.NewGuid() };

        ViewNodeDto dto = mapper.Map<ViewNodeDto>(meta);
        // Id maps to ViewId and Name to Title, while ParentId keeps its name.
        Assert.Equal((meta.Id, meta.Name, meta.ParentId), (dto.ViewId, dto.Title, dto.ParentId));
    }

    /// <summary>
    /// The scheme matches in any case; an empty token after "Bearer ", any other scheme or a
    /// missing header all return false.
    /// </summary>
    [Theory]
    [InlineData("Bearer abc", true, "abc")]
    [InlineData("bearer abc", true, "abc")]
    [InlineData("Bearer ", false, null)]
    [InlineData("Basic abc", false, null)]
    [InlineData(null, false, null)]
    public void JwtExt_GetJWTToken_TakesOnlyBearerToken(string? header, bool expected, string? expectedToken)
    {
        DefaultHttpContext context = new();
        if (header != null)
            context.Request.Headers.Authorization = header;

        Assert.Equal(expected, Scada.Web.Extensions.JwtExt.GetJWTToken(context, out string? token));
        // The token is checked only on success; on failure only the return value is asserted.
        if (expected)
            Assert.Equal(expectedToken, token);
    }
}
