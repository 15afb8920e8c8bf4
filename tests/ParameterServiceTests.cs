/*
 * Starts the parameter service as a child process and posts a gRPC-Web request to a method the
 * service does not implement. It then sends an interrupt and checks for a clean exit and the
 * shutdown line on standard output.
 */
using System.Net.Http.Headers;
using Xunit;

namespace Tests;

public class ParameterServiceTests
{
    [Fact]
    public async Task StartsOnItsPortAnswersGrpcWebAndStopsOnInterrupt()
    {
        using var service = new ServiceProcess("012_AutodeskParameterService", "Autodesk.ParameterService");
        using var http = new HttpClient();
        service.WaitUntilBound();
        var request = new HttpRequestMessage(HttpMethod.Post, $"http://localhost:{service.Port}/parameters.Service/Get")
        {
            Content = new ByteArrayContent(new byte[5]),
        };
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/grpc-web");
        var response = await http.SendAsync(request);
        // The service declares no RPC: the host answers the call as gRPC-Web, Unimplemented.
        Assert.Equal("12", response.Headers.TryGetValues("grpc-status", out var status) ? status.Single() : null);

        service.Interrupt();
        Assert.True(service.Process.WaitForExit(10000));
        Assert.Equal(0, service.Process.ExitCode);
        // Process exit alone does not mean the reader task has copied all of standard output, so
        // the test waits on it before reading Output.
        await service.Reader.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Contains("Parameter Service shutting down...", service.Output.ToString());
    }
}
