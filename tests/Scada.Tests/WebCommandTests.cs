/*
 * Runs the web application's command API and its SCADA Server connection end to end against a real
 * gRPC server hosted in the same process. ScadaServerFixture starts that server once per test
 * class on a free loopback port, and every test builds its own web host through CreateWeb, which
 * points the web configuration at that port. Commands go in over HTTP with a login token and are
 * checked by reading the channel values back through IWebInteraction. The tests share one server,
 * so each uses its own channel numbers (101, 301, 501, 601 and so on) and values written by one
 * test never show up in another.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using DataBaseStorage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Scada.Data.Entities;
using Scada.Data.Models;
using Scada.Web.Code;
using Scada.Web.Dto.Command;
using Scada.Web.Models;
using Scada.Web.Services;
using ScadaWeb.Abstractions;

namespace Scada.Tests;

/// <summary>
/// Hosts the SCADA Server stand-in in-process at a free gRPC port for the tests of a class.
/// </summary>
public sealed class ScadaServerFixture : IAsyncLifetime
{
    private WebApplication? _app;

    /// <summary>
    /// Picked once when the fixture is constructed, before InitializeAsync, so the server and every
    /// web host in the class agree on the same port.
    /// </summary>
    public int GrpcPort { get; } = FreePort();

    public static int FreePort()
    {
        // Binding to port 0 lets the operating system choose an unused port; the listener is
        // stopped again right away so the port is free for the real server.
        TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public Task InitializeAsync()
    {
        // The server is bound to the loopback address only, so nothing outside the test process
        // can reach it.
        _app = Scada.Server.Program.CreateApp("127.0.0.1", GrpcPort);
        return _app.StartAsync();
    }

    /// <summary>
    /// Relies on xUnit calling InitializeAsync before DisposeAsync, which guarantees _app is set
    /// here.
    /// </summary>
    public async Task DisposeAsync() => await _app!.DisposeAsync();
}

/// <summary>
/// The command API and the SCADA Server interaction of the web application, run through its
/// Program against the stand-in server.
/// </summary>
public class WebCommandTests : IClassFixture<ScadaServerFixture>
{
    private readonly ScadaServerFixture _server;

    /// <summary>
    /// xUnit injects the one fixture instance shared by all tests of this class, so the server
    /// starts once and is not restarted between tests.
    /// </summary>
    public WebCommandTests(ScadaServerFixture server) => _server = server;

    /// <summary>
    /// Denies the commands to one channel and records the users asked about.
    /// </summary>
    private sealed class DenyingAccessRights(int deniedCnlNum) : IAccessRightsControl
    {
        /// <summary>
        /// The user IDs in call order, so a test can check which user the command checks ran for
        /// and how many times they ran.
        /// </summary>
        public List<int> UserIds { get; } = [];
        public bool CanAccessView(int viewId) => true;
        public bool CanAccessView(int userId, int viewId) => true;

        public bool CanIssueCommand(int userId, int cnlNum)
        {
            UserIds.Add(userId);
            return cnlNum != deniedCnlNum;
        }
    }

    /// <summary>
    /// Creates the web application whose SCADA Server connection dials the gRPC port.
    /// </summary>
    private static WebApplicationFactory<Scada.Web.Program> CreateWeb(int grpcPort, Action<IServiceCollection>? services = null)
    {
        // ConfigureTestServices runs after the application's own registrations, so a test's
        // services can replace an existing one such as IAccessRightsControl.
        WebApplicationFactory<Scada.Web.Program> factory = new WebApplicationFactory<Scada.Web.Program>()
            .WithWebHostBuilder(builder => builder.ConfigureTestServices(services ?? (_ => { })));
        // Reading factory.Services builds the host; the port is then written into the WebConfig
        // object that the web's server connection uses.
        factory.Services.GetRequiredService<WebConfigService>().WebConfig.Server.Port = grpcPort - 1;
        return factory;
    }

    private static async Task<HttpResponseMessage> SendCommandAsync(HttpClient client, string? token,
        params (int CnlNum, double Value)[] commands)
    {
        // Every request carries RequestId "req-1", which SendAsAdminAsync expects to find echoed
        // back in the response.
        HttpRequestMessage request = new(HttpMethod.Post, "Api/Command/SendCommand")
        {
            Content = JsonContent.Create(new { RequestId = "req-1", Commands = commands.Select(c => new { c.CnlNum, c.Value }) })
        };

        // With a null token no Authorization header is sent at all, which is the unauthenticated
        // case tested for a 401.
        if (token != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        return await client.SendAsync(request);
    }

    private static async Task<CommandResponseDto> SendAsAdminAsync(WebApplicationFactory<Scada.Web.Program> factory,
        params (int CnlNum, double Value)[] commands)
    {
        HttpClient client = factory.CreateClient();
        // Logs in through WebAuthTests.LoginAsync on the same client and sends its token as the
        // bearer token.
        HttpResponseMessage response = await SendCommandAsync(client, await WebAuthTests.LoginAsync(client), commands);
        ApiResult<CommandResponseDto>? result = await response.Content.ReadFromJsonAsync<ApiResult<CommandResponseDto>>();
        // Only the API envelope has to succeed here; a failure of a single command is reported in
        // its own per-command result and is checked by the caller.
        Assert.True(result!.IsSuccess, result.Message);
        Assert.Equal("req-1", result.Data!.RequestId);
        return result.Data;
    }

    /// <summary>
    /// GetCurrentData is called with false and its list ID is ignored; a channel with no current
    /// value has a null payload, which comes out as null in the array.
    /// </summary>
    private static double?[] ReadValues(WebApplicationFactory<Scada.Web.Program> factory, params int[] cnlNums) =>
        factory.Services.GetRequiredService<IWebInteraction>().GetCurrentData(cnlNums, false, out _)!
            .Select(cnlData => cnlData.Payload?.Double).ToArray();

    [Fact]
    public async Task SendCommand_WithToken_SendsCommands_ValuesReadBack()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = CreateWeb(_server.GrpcPort);
        CommandResponseDto response = await SendAsAdminAsync(factory, (101, 12.5), (102, -3));

        Assert.Equal(2, response.Results.Count);
        Assert.All(response.Results, result => Assert.True(result.IsSuccessful, result.ErrorMessage));
        // Reading back through the web's own server connection shows that the commands reached the
        // server, not just that the API accepted them.
        Assert.Equal([12.5, -3], ReadValues(factory, 101, 102));
    }

    [Fact]
    public async Task SendCommand_NotAllowedChannel_IsNotSent_ResultSaysSo()
    {
        // Channel 302 is refused and every other channel is allowed; the instance is kept so its
        // recorded user IDs can be checked afterwards.
        DenyingAccessRights accessRights = new(302);
        using WebApplicationFactory<Scada.Web.Program> factory = CreateWeb(_server.GrpcPort,
            services => services.AddSingleton<IAccessRightsControl>(accessRights));
        CommandResponseDto response = await SendAsAdminAsync(factory, (301, 1), (302, 2));

        Assert.True(response.Results[0].IsSuccessful);
        Assert.False(response.Results[1].IsSuccessful);
        Assert.Contains("302", response.Results[1].ErrorMessage);
        // 302 was never sent, so the server has no value for it and it reads back as null.
        Assert.Equal([1, null], ReadValues(factory, 301, 302));
        // Both checks ran for user 1, the logged-in admin, once per command in request order.
        Assert.Equal([1, 1], accessRights.UserIds);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("99")]
    public async Task SendCommand_WithoutTokenOrKnownUser_Is401(string? userId)
    {
        using WebApplicationFactory<Scada.Web.Program> factory = CreateWeb(_server.GrpcPort);
        // The null case sends no header; the "99" case is a correctly issued token for a user ID
        // that is not in the static data, and both must get 401.
        string? token = userId == null ? null : factory.Services.GetRequiredService<IJwtTokenService>()
            .GenerateToken("ghost", userId, "ghost", JsonSerializer.SerializeToElement(Array.Empty<int>()));

        HttpResponseMessage response = await SendCommandAsync(factory.CreateClient(), token, (401, 1));
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task SendCommand_ServerStopped_ResultSaysConnectionFailed()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = CreateWeb(ScadaServerFixture.FreePort());
        // A freshly chosen free port has no server listening on it, so the connection is refused.
        CommandResult result = Assert.Single((await SendAsAdminAsync(factory, (501, 1))).Results);

        Assert.False(result.IsSuccessful);
        // The HTTP call itself still succeeds; the connection failure shows up only in the single
        // command's result.
        Assert.Equal("Connection failed", result.ErrorMessage);
    }

    [Fact]
    public void GetCurrentData_ByNumsThenByListId_ReturnsCurrentDataOfSameChannels()
    {
        using WebApplicationFactory<Scada.Web.Program> factory = CreateWeb(_server.GrpcPort);
        IWebInteraction webInteraction = factory.Services.GetRequiredService<IWebInteraction>();

        // Asking by channel numbers registers a channel list on the server and returns its ID,
        // which must be positive.
        CnlData[] data = webInteraction.GetCurrentData([601, 602], false, out long cnlListID)!;
        Assert.Equal([601, 602], data.Select(cnlData => cnlData.CnlNum));
        Assert.True(cnlListID > 0);

        webInteraction.SendCommand(new TeleCommand { CnlNum = 602, CmdVal = 7 }, Protocol.WriteCommandFlags.None);
        // Asking again by list ID returns the same channels in the same order, now with 7 on 602
        // from the command sent just before.
        data = webInteraction.GetCurrentData(ref cnlListID)!;
        Assert.Equal([601, 602], data.Select(cnlData => cnlData.CnlNum));
        // 601 is written by no test, so it still has no value.
        Assert.Equal([null, 7], data.Select(cnlData => cnlData.Payload?.Double));

        // An ID 1000 past the registered one is unknown and gives an empty array, not null.
        long unknownListID = cnlListID + 1000;
        Assert.Empty(webInteraction.GetCurrentData(ref unknownListID)!);
    }

    [Theory]
    [InlineData(1, "admin")]
    [InlineData(99, null)]
    public void GetUserByID_ReturnsStaticUserOrNull(int userID, string? expectedName)
    {
        using WebApplicationFactory<Scada.Web.Program> factory = CreateWeb(_server.GrpcPort);
        // ID 1 is the static "admin" user; an unknown ID gives null rather than throwing.
        Assert.Equal(expectedName, factory.Services.GetRequiredService<IWebInteraction>().GetUserByID(userID)?.Name);
    }

    // Roles of the static data: 1 Administrator, 3 Guest, 4 Disabled (not enabled).
    [Theory]
    [InlineData(1, true, true, true)]
    [InlineData(3, true, true, false)]
    [InlineData(4, true, false, false)]
    [InlineData(1, false, false, false)]
    public void AccessRightsControl_GrantsByUserAndRole(int roleId, bool userEnabled, bool canView, bool canCommand)
    {
        // A fresh StaticDataContext is used with one extra user, ID 5, whose role and enabled flag
        // come from the case.
        StaticDataContext staticData = new();
        staticData.User.Add(new User { ID = 5, Name = "user", RoleID = roleId, Enabled = userEnabled });
        AccessRightsControl control = new(null!, null!, null!, null!, staticData);

        Assert.Equal(canView, control.CanAccessView(5, 1));
        Assert.Equal(canCommand, control.CanIssueCommand(5, 101));
        // A user ID missing from the static data is refused both viewing and commands.
        Assert.False(control.CanAccessView(99, 1) || control.CanIssueCommand(99, 101));
    }
}
