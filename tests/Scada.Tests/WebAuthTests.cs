/*
 * Runs the web application's Auth API in process through WebApplicationFactory and checks the
 * token life cycle. Login issues a JWT with user, session and role claims; refresh keeps the
 * session but issues a new token id; logout ends the session, after which the same token is
 * refused. Stored sessions are found again after a restart. Other tests build JwtTokenService
 * directly on a memory cache, optionally with a controllable clock, to test expiry and refresh
 * windows without waiting, and check that database faults surface as exceptions and that the
 * database opens independently of the working directory.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Jwt.Core;
using Jwt.Core.Entities;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using Scada.Web.Models;

namespace Scada.Tests;

/// <summary>
/// The Auth API of the web application, run through its Program. The tests share the JWT
/// database file, so they stay in one class and run one after another, apart from the others,
/// as one of them changes the working directory.
/// </summary>
[CollectionDefinition(nameof(WebAuthTests), DisableParallelization = true)]
[Collection(nameof(WebAuthTests))]
public class WebAuthTests
{
    /// <summary>
    /// A settable clock handed to MemoryCacheOptions, so cache expiry can be advanced without
    /// waiting.
    /// </summary>
    private sealed class Clock : ISystemClock
    {
        public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// Points the JWT database at a chosen file by overriding the connection string.
    /// </summary>
    private sealed class FileJwtDBConfig(string fileName) : JwtDBConfig
    {
        public override string ConnectionString => $"Data Source={fileName}";
    }

    /// <summary>
    /// The roles argument for GenerateToken, serialized once as a JSON array holding 1.
    /// </summary>
    private static readonly JsonElement Roles = JsonSerializer.SerializeToElement(new[] { 1 });

    /// <summary>
    /// A negative Expires is used below to issue a token that has already expired.
    /// </summary>
    private static JwtSettings Settings(int expires, int refreshExpires, bool keepData = false) => new()
    {
        SecretKey = "TheSecretKeyOfTheJwtTokenServiceTests2026!", Issuer = "i", Audience = "a",
        Expires = expires, RefreshExpires = refreshExpires, KeepData = keepData
    };

    /// <summary>
    /// Fails the test with the server's message if login is refused, and otherwise returns the
    /// token string.
    /// </summary>
    internal static async Task<string> LoginAsync(HttpClient client)
    {
        HttpResponseMessage response = await client.PostAsJsonAsync("Api/Auth/Login",
            new { Username = "admin", Password = "scada" });
        ApiResult<string>? result = await response.Content.ReadFromJsonAsync<ApiResult<string>>();
        Assert.True(result!.IsSuccess, result.Message);
        return result.Data!;
    }

    /// <summary>
    /// Sends a POST with no body and adds a Bearer header only when a token is given, so null
    /// exercises the unauthenticated path.
    /// </summary>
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
        // The token is decoded without validation, just to inspect its claims.
        JwtSecurityToken jwt = new JwtSecurityTokenHandler().ReadJwtToken(await LoginAsync(factory.CreateClient()));

        // Subject holds the user id, and the payload also carries the name, a non-empty session id
        // and the role names.
        Assert.Equal("1", jwt.Subject);
        Assert.Equal("admin", jwt.Claims.First(c => c.Type == "name").Value);
        Assert.NotEmpty(jwt.Claims.First(c => c.Type == "sid").Value);
        Assert.Contains("Administrator", jwt.Payload["roles"].ToString());
    }

    /// <summary>
    /// Wrong password, unknown user, empty password and an empty body each give a failed ApiResult
    /// with a non-empty message.
    /// </summary>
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
        // Logout needs authentication, so a missing or malformed token gets 401.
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
        // The session id claim carries over to the new token, while the token id changes.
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
        // After logout, the same token gets 403 from Logout but 401 from Refresh.
        Assert.Equal(HttpStatusCode.Forbidden, (await PostAsync(client, "Api/Auth/Logout", token)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await PostAsync(client, "Api/Auth/Refresh", token)).StatusCode);
    }

    [Fact]
    public async Task KeepData_RestartedServiceFindsSession_OutdatedRowsDeleted()
    {
        string token;

        // The first service logs in and inserts a refresh row already past its validity; the
        // database file stays after disposal.
        using (WebApplicationFactory<Scada.Web.Program> factory = new())
        {
            token = await LoginAsync(factory.CreateClient());
            await factory.Services.GetRequiredService<JwtDb>().GetRepository<JwtRefreshTokenEntity>().InsertAsync(
                new JwtRefreshTokenEntity { Jti = "old", SessionId = "old", ValidTo = DateTime.Now.AddDays(-30) });
        }

        // A second service starts on the same database. A successful logout shows the session was
        // found again, and the outdated row must be gone.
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

        // The generated OpenAPI document must carry the API title and a Bearer security scheme.
        Assert.Equal("Bridavel Api", doc.RootElement.GetProperty("info").GetProperty("title").GetString());
        Assert.True(doc.RootElement.GetProperty("components").GetProperty("securitySchemes").TryGetProperty("Bearer", out _));
    }

    [Fact]
    public void ExpiredTokenOfRefreshedSession_IsRefused_NewTokenAllowed()
    {
        // The first token is issued already expired, then Expires is raised so the refreshed token
        // is valid.
        JwtSettings settings = Settings(-60, 86400);
        // The database argument is null! here, and KeepData is false in these settings.
        JwtTokenService service = new(new MemoryCache(new MemoryCacheOptions()), settings, null!);
        string oldToken = service.GenerateToken("admin", "1", "admin", Roles);
        settings.Expires = 600;
        string newToken = service.RefreshToken(oldToken);

        // The old token is refused after refresh even though its session continues, while the new
        // token resolves to user 1.
        Assert.False(service.IsAllowed(oldToken, out _, out _));
        Assert.True(service.IsAllowed(newToken, out _, out string? userId));
        Assert.Equal("1", userId);
    }

    [Fact]
    public void ExpiredToken_RefreshableForRefreshExpiresOnly()
    {
        Clock clock = new();
        JwtTokenService service = new(new MemoryCache(new MemoryCacheOptions { Clock = clock }), Settings(600, 86400), null!);
        string token = service.GenerateToken("admin", "1", "admin", Roles);

        // 1300 seconds after issue the token can still be refreshed; a further day on, it cannot.
        clock.UtcNow += TimeSpan.FromSeconds(1300);
        Assert.True(service.IsAllowedToRefresh(token));
        clock.UtcNow += TimeSpan.FromDays(1);
        Assert.False(service.IsAllowedToRefresh(token));
    }

    [Fact]
    public async Task KeepData_FailingDatabase_ReloadFaultsWithoutEndingProcess()
    {
        // The file is created empty and the JwtDb is built on it; it is then overwritten with text
        // that is not a database, so opening it fails.
        string fileName = Path.GetTempFileName();
        JwtDb db = new(new FileJwtDBConfig(fileName));
        File.WriteAllText(fileName, "not a database");

        JwtTokenService service = new(new MemoryCache(new MemoryCacheOptions()), Settings(600, 86400, true), db);
        // The fault surfaces as a SqliteException from the returned task.
        await Assert.ThrowsAsync<SqliteException>(service.ReloadTokenAsync);
        File.Delete(fileName);
    }

    [Fact]
    public async Task JwtDb_OtherWorkingDirectory_OpensDatabaseInBaseDirectory()
    {
        string workDir = Directory.GetCurrentDirectory();
        // The working directory moves to a fresh temp folder, and pools are cleared so a new
        // connection resolves the path again.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        SqliteConnection.ClearAllPools();
        try
        {
            // The default config is used while the working directory points elsewhere, and the
            // insert must still succeed.
            JwtDb db = new(new JwtDBConfig());
            await db.GetRepository<JwtRefreshTokenEntity>().InsertAsync(
                new JwtRefreshTokenEntity { Jti = "cwd", SessionId = "cwd", ValidTo = DateTime.Now.AddDays(-30) });
        }
        finally
        {
            // Restored in finally, because the working directory is process-wide and other tests
            // depend on it.
            Directory.SetCurrentDirectory(workDir);
        }
    }
}
