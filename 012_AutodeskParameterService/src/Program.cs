using Autodesk.ParameterService.Services;
using Grpc.AspNetCore.Web;
using Google.Protobuf;
using System.Text.Json;
using System.Net;
using System.Net.Sockets;

namespace Autodesk.ParameterService;

public class Program
{
    static async Task Main(string[] args)
    {
        // Configure the Kestrel server to listen on a dynamic or configurable port.
        // This is necessary for the TypeScript API layer to discover this service process.


        var builder = WebApplication.CreateBuilder(args);

        // Get port from command-line argument first, then environment variable, or pick a random available port.
        var portStr = builder.Configuration["port"];
        // A "port" value that is missing or not an integer falls back to a free port; a parsed
        // value is used as is, with no range check.
        var port = int.TryParse(portStr, out var p) ? p : GetAvailablePort();

        // Configure the server to accept both HTTP/1.1 and HTTP/2
        builder.WebHost.ConfigureKestrel(o =>
        {
            // Binding to localhost keeps the service reachable only from this machine.
            o.ListenLocalhost(port, l =>
            {
                // Both protocols are enabled because gRPC-Web can arrive over HTTP/1.1, while
                // plain gRPC needs HTTP/2.
                l.Protocols = Microsoft.AspNetCore.Server.Kestrel.Core.HttpProtocols.Http1AndHttp2;
            });
        });

        // Configure gRPC to allow large messages
        builder.Services.AddGrpc(options =>
        {
            options.MaxReceiveMessageSize = null; // Disable receive size limit
            options.MaxSendMessageSize = null;    // Disable send size limit
        });

        // Register the gRPC service implementation (Singleton is vital for state)
        builder.Services.AddSingleton<ParameterServiceImpl>();

        var app = builder.Build();

        // Enable gRPC-Web for all services in this app
        app.UseGrpcWeb();

        // Map the gRPC service method and enable gRPC-Web for it
        app.MapGrpcService<ParameterServiceImpl>().EnableGrpcWeb();

        // Signal our port to the parent TypeScript process via stdout
        Console.WriteLine($"LISTENING_PORT:{port}");
        // Flushed at once so the parent reads the port line without waiting for buffered output.
        Console.Out.Flush();

        app.Lifetime.ApplicationStopping.Register(() =>
        {
            Console.WriteLine("Parameter Service shutting down...");
        });

        await app.RunAsync();
    }

    internal static int GetAvailablePort()
    {
        var tempListener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        tempListener.Start();
        var assignedPort = ((System.Net.IPEndPoint)tempListener.LocalEndpoint).Port;
        // The port is only reserved while the probe listener runs, so another process could take
        // it before Kestrel binds.
        tempListener.Stop(); // Stop the temp listener so Kestrel can bind to this port

        return assignedPort;
    }
}
