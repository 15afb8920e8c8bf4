using Autodesk.GeometryUtilitiesService.Services;
using System.Net;

namespace Autodesk.GeometryUtilitiesService;

/// <summary>
/// Starts the geometry service for its parent process, as the parameter service is started:
/// the port comes from the "port" setting (e.g. --port=N) or is a free loopback port, and is
/// written to standard output as LISTENING_PORT:n.
/// </summary>
public class Program
{
    static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        // A "port" value that is missing or not an integer falls back to a free port.
        var portStr = builder.Configuration["port"];
        var port = int.TryParse(portStr, out var p) ? p : GetAvailablePort();

        builder.WebHost.ConfigureKestrel(o =>
        {
            o.ListenLocalhost(port, l =>
            {
                l.Protocols = Microsoft.AspNetCore.Server.Kestrel.Core.HttpProtocols.Http1AndHttp2;
            });
        });

        // Meshes and TTMESH payloads exceed the default 4 MB message size.
        builder.Services.AddGrpc(options =>
        {
            options.MaxReceiveMessageSize = null;
            options.MaxSendMessageSize = null;
        });

        // One instance serves every call: its lock, its active cancellation and its clients are
        // shared between calls.
        builder.Services.AddSingleton<GeometryUtilitiesServiceImpl>();

        var app = builder.Build();

        app.UseGrpcWeb();
        app.MapGrpcService<GeometryUtilitiesServiceImpl>().EnableGrpcWeb();

        // Signal our port to the parent process via stdout.
        Console.WriteLine($"LISTENING_PORT:{port}");
        Console.Out.Flush();

        app.Lifetime.ApplicationStopping.Register(() =>
        {
            Console.WriteLine("Geometry Utilities Service shutting down...");
        });

        await app.RunAsync();
    }

    internal static int GetAvailablePort()
    {
        var tempListener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        tempListener.Start();
        var assignedPort = ((IPEndPoint)tempListener.LocalEndpoint).Port;
        tempListener.Stop();
        return assignedPort;
    }
}
