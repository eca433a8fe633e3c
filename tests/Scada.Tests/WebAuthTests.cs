using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Jwt.Core.Entities;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Scada.Web.Models;

namespace Scada.Tests;

/// <summary>
/// The Auth API of the web application, run through its Program. The tests share the JWT
/// database file, so they stay in one class and run one after another.
/// </summary>
public class WebAuthTests
{
    internal static async Task<string> LoginAsync(HttpClient client)
    {
        HttpResponseMessage response = await client.PostAsJsonAsync("Api/Auth/Login",
            new { Username = "admin", Password = "scada" });
        ApiResult<string>? result = await response.Content.ReadFromJsonAsync<ApiResult<string>>();
        Assert.True(result!.IsSuccess, result.Message);
        return result.Data!;
    }

    private static Task<HttpResponseMessage> PostAsync(HttpClient client, string url, string? token)
    {
        HttpRequestMessage request = new(HttpMethod.Post, url);

        if (token != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        return client.SendAsync(request);
    }

    [Fact]
    public async Task Login_ReturnsTokenWithUserSessionAndRoles()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        JwtSecurityToken jwt = new JwtSecurityTokenHandler().ReadJwtToken(await LoginAsync(factory.CreateClient()));

        Assert.Equal("1", jwt.Subject);
        Assert.Equal("admin", jwt.Claims.First(c => c.Type == "name").Value);
        Assert.NotEmpty(jwt.Claims.First(c => c.Type == "sid").Value);
        Assert.Contains("Administrator", jwt.Payload["roles"].ToString());
    }

    [Theory]
    [InlineData("{\"username\":\"admin\",\"password\":\"wrong\"}")]
    [InlineData("{\"username\":\"nobody\",\"password\":\"scada\"}")]
    [InlineData("{\"username\":\"admin\",\"password\":\"\"}")]
    [InlineData("")]
    public async Task Login_Refused_ReturnsFailWithMessage(string body)
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        HttpResponseMessage response = await factory.CreateClient().PostAsync("Api/Auth/Login",
            new StringContent(body, Encoding.UTF8, "application/json"));
        ApiResult<string>? result = await response.Content.ReadFromJsonAsync<ApiResult<string>>();

        Assert.False(result!.IsSuccess);
        Assert.NotEmpty(result.Message);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("not.a.token")]
    public async Task ProtectedCall_WithoutValidToken_Is401(string? token)
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        HttpResponseMessage response = await PostAsync(factory.CreateClient(), "Api/Auth/Logout", token);
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task Refresh_ReturnsNewTokenOfSameSession()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        HttpClient client = factory.CreateClient();
        string token = await LoginAsync(client);
        ApiResult<string>? result = await (await PostAsync(client, "Api/Auth/Refresh", token))
            .Content.ReadFromJsonAsync<ApiResult<string>>();

        JwtSecurityTokenHandler handler = new();
        JwtSecurityToken oldJwt = handler.ReadJwtToken(token), newJwt = handler.ReadJwtToken(result!.Data);
        Assert.Equal(oldJwt.Claims.First(c => c.Type == "sid").Value, newJwt.Claims.First(c => c.Type == "sid").Value);
        Assert.NotEqual(oldJwt.Id, newJwt.Id);
    }

    [Fact]
    public async Task Logout_EndsSession_TokenRefusedAfterwards()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        HttpClient client = factory.CreateClient();
        string token = await LoginAsync(client);

        ApiResult? result = await (await PostAsync(client, "Api/Auth/Logout", token)).Content.ReadFromJsonAsync<ApiResult>();
        Assert.True(result!.IsSuccess);
        Assert.Equal(HttpStatusCode.Forbidden, (await PostAsync(client, "Api/Auth/Logout", token)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await PostAsync(client, "Api/Auth/Refresh", token)).StatusCode);
    }

    [Fact]
    public async Task KeepData_RestartedServiceFindsSession_OutdatedRowsDeleted()
    {
        string token;

        using (WebApplicationFactory<Scada.Web.Program> factory = new())
        {
            token = await LoginAsync(factory.CreateClient());
            await factory.Services.GetRequiredService<JwtDb>().GetRepository<JwtRefreshTokenEntity>().InsertAsync(
                new JwtRefreshTokenEntity { Jti = "old", SessionId = "old", ValidTo = DateTime.Now.AddDays(-30) });
        }

        using (WebApplicationFactory<Scada.Web.Program> factory = new())
        {
            HttpClient client = factory.CreateClient();
            ApiResult? result = await (await PostAsync(client, "Api/Auth/Logout", token)).Content.ReadFromJsonAsync<ApiResult>();
            Assert.True(result!.IsSuccess);

            List<JwtRefreshTokenEntity> rows = await factory.Services.GetRequiredService<JwtDb>()
                .GetRepository<JwtRefreshTokenEntity>().Select.ToListAsync();
            Assert.DoesNotContain(rows, row => row.SessionId == "old");
        }
    }

    [Fact]
    public async Task SwaggerJson_ShowsTitleAndBearerScheme()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = new();
        using JsonDocument doc = JsonDocument.Parse(await factory.CreateClient().GetStringAsync("/swagger/v1/swagger.json"));

        Assert.Equal("Bridavel Api", doc.RootElement.GetProperty("info").GetProperty("title").GetString());
        Assert.True(doc.RootElement.GetProperty("components").GetProperty("securitySchemes").TryGetProperty("Bearer", out _));
    }
}
