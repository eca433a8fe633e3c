// Stand-in for the SCADA Server (a whole server program, not rebuilt here): it serves only the
// gRPC contract that the web application calls, IWebInteractionContract, on in-memory state.

using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using ProtoBuf.Grpc.Server;
using Scada.Client;

namespace Scada.Server;

/// <summary>
/// Starts the stand-in. The server's host and port come from ScadaServer.json beside the program;
/// a port given as the first argument takes the place of the one in the settings. As the web
/// application expects, the gRPC service listens at the port + 1.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        string settingsPath = Path.Combine(AppContext.BaseDirectory, "ScadaServer.json");
        ConnectionOptions options = JsonSerializer.Deserialize<ConnectionOptions>(File.ReadAllText(settingsPath))!;

        if (args.Length > 0)
            options.Port = int.Parse(args[0]);

        CreateApp(options.Host, options.Port + 1).Run();
    }

    /// <summary>
    /// Creates the application that serves the contract over HTTP/2 without TLS at the host and port.
    /// </summary>
    public static WebApplication CreateApp(string host, int grpcPort)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Parse(host), grpcPort, listen => listen.Protocols = HttpProtocols.Http2));
        builder.Services.AddCodeFirstGrpc();
        builder.Services.AddSingleton<WebInteractionService>();

        WebApplication app = builder.Build();
        app.MapGrpcService<WebInteractionService>();
        return app;
    }
}
