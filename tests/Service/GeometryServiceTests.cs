/*
 * Runs one built copy of the geometry service per test class and calls its gRPC methods over
 * gRPC-Web, checking each reply and the files it writes. The fixture writes the input OBJ files
 * first. It then sets the exchange-folder variable only while Start runs, so the child process
 * inherits it. On dispose it stops the process and deletes the temporary folder. Each test takes a
 * fresh output folder from NewFolder, so files from one call never show up in another test's
 * assertions. The shutdown test starts its own service through Start, because stopping the shared
 * one would break the other tests.
 */
using Autodesk.DataExchange.Geometry.Proto;
using Autodesk.GeometryUtilitiesService.Grpc;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using StandIn.Formats;
using Xunit;
using Client = Autodesk.GeometryUtilitiesService.Grpc.GeometryUtilitiesService.GeometryUtilitiesServiceClient;

namespace Tests;

/// <summary>
/// The geometry service started as its parent starts it, its inputs in a temporary folder, and a
/// gRPC-Web client. The translator stand-in reads exchanges from the folder's "exchanges".
/// </summary>
public sealed class GeometryServiceFixture : IDisposable
{
    /// <summary>
    /// The constructor writes this id as "exchange-1.obj" under the exchanges folder, and tests
    /// expect output files named after it, such as "exchange-1.stp".
    /// </summary>
    public const string ExchangeId = "exchange-1";
    /// <summary>Two OBJ objects of one triangle each.</summary>
    public const string TwoObjects = "o first\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\no second\nv 0 0 1\nv 1 0 1\nv 0 1 1\nf 4 5 6\n";

    /// <summary>
    /// CreateTempSubdirectory adds a unique suffix after "geometry-service-", and Dispose deletes
    /// the folder with everything under it.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("geometry-service-").FullName;
    public ServiceProcess Service { get; }
    public Client Client { get; }

    public GeometryServiceFixture()
    {
        // The file asset for the ConvertSources, GetSourceBodyCount and GeometriesToInternal
        // tests.
        File.WriteAllText(Path.Combine(Folder, "two.obj"), TwoObjects);
        Directory.CreateDirectory(Path.Combine(Folder, "exchanges"));
        // The same two objects serve as exchange "exchange-1", which the exchange conversions and
        // downloads read.
        File.WriteAllText(Path.Combine(Folder, "exchanges", ExchangeId + ".obj"), TwoObjects);
        // The service takes the setting at its start; the test process gets its own back.
        using (new EnvironmentScope(("DESIGNTRANSLATOR_EXCHANGE_FOLDER", Path.Combine(Folder, "exchanges"))))
        {
            (Service, Client) = Start();
        }
    }

    /// <summary>
    /// Static, so the shutdown test can get a service of its own; on success the caller owns both
    /// the process and the client.
    /// </summary>
    public static (ServiceProcess, Client) Start()
    {
        var service = new ServiceProcess("009_AutodeskGeometryUtilitiesService", "Autodesk.GeometryUtilitiesService");
        // Building the channel does not connect, so it can come before the port is bound.
        var channel = GrpcChannel.ForAddress($"http://localhost:{service.Port}", new GrpcChannelOptions
        {
            // The host serves HTTP/1.1 only (no TLS), as gRPC-Web allows.
            HttpHandler = new GrpcWebHandler(GrpcWebMode.GrpcWeb, new HttpClientHandler()) { HttpVersion = new Version(1, 1) },
            MaxReceiveMessageSize = null
        });
        // If the port never binds, the started process is killed and the exception rethrown, so no
        // service is left running.
        try { service.WaitUntilBound(); }
        catch { service.Dispose(); throw; }
        // Intercept wraps the channel, so every unary call made with this client goes through
        // Deadline.
        return (service, new Client(channel.Intercept(new Deadline())));
    }

    /// <summary>Gives each call a deadline of 60 s, so a stuck call fails instead of holding the run.</summary>
    sealed class Deadline : Interceptor
    {
        /// <summary>
        /// Used by the synchronous calls most tests make; the continuation gets a copy of the
        /// context with the deadline set.
        /// </summary>
        public override TResponse BlockingUnaryCall<TRequest, TResponse>(TRequest request, ClientInterceptorContext<TRequest, TResponse> context,
            BlockingUnaryCallContinuation<TRequest, TResponse> continuation) => continuation(request, In60s(context));

        /// <summary>
        /// The cancel test's ConvertSourcesAsync calls pass here, so they too end after 60 s,
        /// longer than the 30 s that test waits.
        /// </summary>
        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(TRequest request, ClientInterceptorContext<TRequest, TResponse> context,
            AsyncUnaryCallContinuation<TRequest, TResponse> continuation) => continuation(request, In60s(context));

        /// <summary>
        /// WithDeadline returns new call options that replace any earlier deadline, so a fresh
        /// context is built around them; the 60 s count from when the call is made.
        /// </summary>
        static ClientInterceptorContext<TRequest, TResponse> In60s<TRequest, TResponse>(ClientInterceptorContext<TRequest, TResponse> context)
            where TRequest : class where TResponse : class =>
            new(context.Method, context.Host, context.Options.WithDeadline(DateTime.UtcNow.AddSeconds(60)));
    }

    /// <summary>
    /// Only joins the paths; it neither creates nor checks the file.
    /// </summary>
    public string InFolder(string name) => Path.Combine(Folder, name);

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each call returns a new, empty folder
    /// inside Folder.
    /// </summary>
    public string NewFolder() => Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>One triangle, in the plain fields.</summary>
    public static MeshDataMsg Triangle() => new()
    {
        Vertices = { 0, 0, 0, 2, 0, 0, 0, 3, 0 },
        FaceCornerCounts = { 3 },
        FaceCorners = { 0, 1, 2 }
    };

    /// <summary>
    /// The process is stopped first, so it no longer writes into the folder while the recursive
    /// delete runs.
    /// </summary>
    public void Dispose()
    {
        Service.Dispose();
        Directory.Delete(Folder, true);
    }
}

/// <summary>
/// xUnit builds one fixture for all tests in this class, so they share a single service process and
/// its client.
/// </summary>
public class GeometryServiceTests : IClassFixture<GeometryServiceFixture>
{
    readonly GeometryServiceFixture _f;
    readonly Client _client;

    public GeometryServiceTests(GeometryServiceFixture f)
    {
        _f = f;
        _client = f.Client;
    }

    [Fact]
    public void PingAnswersHealthy()
    {
        var pong = _client.Ping(new PingRequest());
        Assert.True(pong.Healthy);
        // The service must report exactly this version string.
        Assert.Equal("1.0.0", pong.Version);
    }

    [Fact]
    public void ConvertSourcesTranslatesAssetsAndExchanges()
    {
        var output = _f.NewFolder();
        // One request mixes an exchange spec with an asset spec holding two assets, an inline mesh
        // and an OBJ file.
        var response = _client.ConvertSources(new ConvertSourcesRequest
        {
            Context = new ConversionContext { OutputDirectory = output },
            Specs =
            {
                new ConversionSpecItem { ExchangeSpec = new ExchangeSpecMsg
                {
                    Exchange = new ExchangeInfo { CollectionId = "c", ExchangeId = GeometryServiceFixture.ExchangeId, AccessToken = "t" },
                    TargetFormat = DataFormat.Step
                } },
                new ConversionSpecItem { AssetSpec = new AssetSpecMsg { Assets =
                {
                    new AssetInfoMsg { Id = "mesh", MeshData = GeometryServiceFixture.Triangle() },
                    new AssetInfoMsg { Id = "file", FilePath = _f.InFolder("two.obj") }
                } } }
            }
        });

        Assert.True(response.Success, response.ErrorMessage);
        // Asset results come first, then the exchange results.
        Assert.Equal(new[] { "mesh", "file", "" }, response.Results.Select(r => r.AssetId));
        Assert.All(response.Results, r => Assert.True(r.Success, r.ErrorMessage));
        // Reading back the mesh asset's file gives the nine coordinates of Triangle in the same
        // order; the 0.0 makes the expected array double[].
        Assert.Equal(new[] { 0.0, 0, 0, 2, 0, 0, 0, 3, 0 }, TtMeshFile.Read(response.Results[0].OutputPath).Vertices);
        // two.obj has two objects of one triangle each, so the file asset yields two faces.
        Assert.Equal(2, TtMeshFile.Read(response.Results[1].OutputPath).Faces.Count);
        Assert.Equal(ConversionStatus.Succeeded, response.Results[2].Status);
        // The path is the output directory, the exchange id and ".stp", the suffix following
        // TargetFormat Step.
        Assert.Equal(Path.Combine(output, GeometryServiceFixture.ExchangeId + ".stp"), response.Results[2].OutputPath);
        Assert.True(File.Exists(response.Results[2].OutputPath));
    }

    [Fact]
    public void GetSourceBodyCountCountsTheObjectsOfAnObjFile()
    {
        var response = _client.GetSourceBodyCount(new SourceBodyCountRequest { FilePath = _f.InFolder("two.obj") });
        Assert.True(response.Success, response.ErrorMessage);
        // Each "o" line in two.obj starts a body, which gives 2.
        Assert.Equal(2, response.BodyCount);
    }

    [Fact]
    public void GeometriesToInternalWrapsTheMeshTtmeshAndWritesTheFileTtmesh()
    {
        var output = _f.NewFolder();
        // The mesh in the packed fields: little-endian doubles and 32-bit integers.
        var packed = new MeshDataMsg
        {
            PackedVertices = ByteString.CopyFrom(new double[] { 0, 0, 0, 2, 0, 0, 0, 3, 0 }.SelectMany(BitConverter.GetBytes).ToArray()),
            PackedFaceCorners = ByteString.CopyFrom(new[] { 0, 1, 2 }.SelectMany(BitConverter.GetBytes).ToArray())
        };
        var response = _client.GeometriesToInternal(new GeometriesToInternalRequest
        {
            Context = new ConversionContext { OutputDirectory = output },
            Assets =
            {
                new AssetInfoMsg { Id = "mesh", MeshData = packed },
                new AssetInfoMsg { Id = "file", FilePath = _f.InFolder("two.obj") }
            }
        });

        Assert.True(response.Success, response.ErrorMessage);
        var mesh = response.Results[0];
        Assert.True(mesh.Success, mesh.ErrorMessage);
        Assert.True(mesh.IsMesh);
        // The wrapped bytes parse as a PolygonMesh, whose Tritonmesh payload must match the
        // written file byte for byte.
        var wrapped = PolygonMesh.Parser.ParseFrom(mesh.WrappedGeometryBytes);
        Assert.Equal(MeshOrientation.CounterClockwise, wrapped.Orientation);
        Assert.Equal(File.ReadAllBytes(mesh.OutputPath), wrapped.Tritonmesh.ToByteArray());
        // The packed input decodes to the same vertices as the plain fields.
        Assert.Equal(new[] { 0.0, 0, 0, 2, 0, 0, 0, 3, 0 }, TtMeshFile.Read(mesh.OutputPath).Vertices);
        var file = response.Results[1];
        Assert.True(file.Success, file.ErrorMessage);
        // A file asset's output is named after the input's file name with ".ttmesh", in the output
        // folder.
        Assert.Equal(Path.Combine(output, "two.ttmesh"), file.OutputPath);
        // One body entry for each of the two objects in two.obj.
        Assert.Equal(2, file.BodyInfoList.Count);
        Assert.NotEmpty(file.BodyInfoListFromTarget);
    }

    [Fact]
    public void InternalToGeometriesReturnsTheInlineTtmeshAsAMesh()
    {
        // A unit square of four vertices, split into two triangles along the diagonal from corner
        // 0 to corner 2.
        var source = new TtMeshFile { Vertices = { 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0 } };
        source.Faces.Add(new TtMeshFile.Face { Corners = [0, 1, 2] });
        source.Faces.Add(new TtMeshFile.Face { Corners = [0, 2, 3] });
        var staged = _f.InFolder("inline.ttmesh");
        // The file is written only to get its bytes; the request carries the bytes, not the path.
        source.Write(staged);
        var output = _f.NewFolder();

        var response = _client.InternalToGeometries(new InternalToGeometriesRequest
        {
            Context = new ConversionContext { OutputDirectory = output, WantInMemoryMesh = true },
            Assets = { new AssetInfoMsg { Id = "square", TtmeshBytes = ByteString.CopyFrom(File.ReadAllBytes(staged)) } }
        });

        Assert.True(response.Success, response.ErrorMessage);
        var result = Assert.Single(response.Results);
        Assert.True(result.Success, result.ErrorMessage);
        Assert.True(result.IsMesh);
        Assert.Equal(source.Vertices, result.ResultMeshData.Vertices);
        // The two faces come back as one flat corner list: 0,1,2 then 0,2,3.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, result.ResultMeshData.FaceCorners);
        // The output file takes the asset id as its name.
        Assert.True(File.Exists(Path.Combine(output, "square.ttmesh")));
    }

    [Fact]
    public void DownloadsTheExchangeAsStepIfcAndObj()
    {
        var output = _f.NewFolder();
        // All three downloads write into the same folder; their suffixes keep them apart.
        var step = _client.DownloadExchangeAsSTEP(new DownloadExchangeAsSTEPRequest
        {
            CollectionId = "c", ExchangeId = GeometryServiceFixture.ExchangeId, AccessToken = "t", OutputPath = output,
            Config = new StepDownloadConfig { StepProtocol = STEPProtocol.Ap242 }
        });
        var ifc = _client.DownloadExchangeAsIFC(new DownloadExchangeAsIFCRequest
        {
            CollectionId = "c", ExchangeId = GeometryServiceFixture.ExchangeId, AccessToken = "t", OutputPath = output
        });
        var obj = _client.DownloadExchangeAsOBJ(new DownloadExchangeAsOBJRequest
        {
            CollectionId = "c", ExchangeId = GeometryServiceFixture.ExchangeId, AccessToken = "t", OutputPath = output
        });

        Assert.True(step.Success, step.ErrorMessage);
        Assert.Equal(Path.Combine(output, GeometryServiceFixture.ExchangeId + ".stp"), step.OutputFilePath);
        // A STEP file starts with this ISO 10303-21 header.
        Assert.StartsWith("ISO-10303-21;", File.ReadAllText(step.OutputFilePath));
        Assert.True(ifc.Success, ifc.ErrorMessage);
        Assert.Equal(Path.Combine(output, GeometryServiceFixture.ExchangeId + ".ifc"), ifc.OutputFilePath);
        Assert.True(File.Exists(ifc.OutputFilePath));
        Assert.True(obj.Success, obj.ErrorMessage);
        // The OBJ download answers with the folder, not a file path, so the file is looked up by
        // name below.
        Assert.Equal(output, obj.OutputFilePath);
        Assert.True(File.Exists(Path.Combine(output, GeometryServiceFixture.ExchangeId + ".obj")));
    }

    /// <summary>
    /// Runs once per target format, each time with its own input and output folder.
    /// </summary>
    [Theory]
    [InlineData(DataFormat.Obj, ".obj")]
    [InlineData(DataFormat.Ttmesh, ".ttmesh")]
    public void ConvertSerializedMeshFileWritesTheAskedFormat(DataFormat format, string suffix)
    {
        var mesh = new TtMeshFile { Vertices = { 0, 0, 0, 1, 0, 0, 0, 1, 0 } };
        mesh.Faces.Add(new TtMeshFile.Face { Corners = [0, 1, 2] });
        // Gives "serialized-obj.ttmesh" and "serialized-ttmesh.ttmesh"; for Obj the expected
        // output is the output folder plus "serialized-obj.obj".
        var path = _f.InFolder("serialized-" + suffix.TrimStart('.') + ".ttmesh");
        mesh.Write(path);
        var output = _f.NewFolder();

        var response = _client.ConvertSerializedMeshFile(new ConvertSerializedMeshRequest
        {
            MeshFilePath = path,
            TargetFormat = format,
            Context = new ConversionContext { OutputDirectory = output }
        });

        Assert.True(response.Success, response.ErrorMessage);
        Assert.Equal(Path.Combine(output, Path.GetFileNameWithoutExtension(path) + suffix), response.OutputFilePath);
        Assert.True(File.Exists(response.OutputFilePath));
    }

    [Fact]
    public async Task CancelTranslationStopsARunningConvertSources()
    {
        // An exchange that is a pipe nobody writes: the translator stand-in waits on it until stopped.
        var exchange = Path.Combine(_f.Folder, "exchanges", "waiting.obj");
        // mkfifo makes a named pipe; opening it for reading blocks until a writer opens it, and
        // none does.
        System.Diagnostics.Process.Start("mkfifo", exchange).WaitForExit();
        var call = _client.ConvertSourcesAsync(new ConvertSourcesRequest
        {
            Context = new ConversionContext { OutputDirectory = _f.NewFolder() },
            Specs = { new ConversionSpecItem { ExchangeSpec = new ExchangeSpecMsg
            {
                Exchange = new ExchangeInfo { CollectionId = "c", ExchangeId = "waiting", AccessToken = "t" },
                TargetFormat = DataFormat.Obj
            } } }
        });
        // Waits up to 10 s until the service has a child process, so the cancel has a running
        // translation to stop.
        Assert.True(SpinWait.SpinUntil(() => ServiceProcess.HasChildProcess(_f.Service.Process.Id), 10000));
        // A second call waits for the first; the cancel is the running call's, not the waiting one's.
        var waiting = _client.ConvertSourcesAsync(new ConvertSourcesRequest
        {
            Context = new ConversionContext { OutputDirectory = _f.NewFolder() },
            Specs = { new ConversionSpecItem { ExchangeSpec = new ExchangeSpecMsg
            {
                Exchange = new ExchangeInfo { CollectionId = "c", ExchangeId = GeometryServiceFixture.ExchangeId, AccessToken = "t" },
                TargetFormat = DataFormat.Obj
            } } }
        });
        // The child shows up a moment before ProcessManager tracks it, and the second call needs a moment to arrive.
        await Task.Delay(500);

        // The cancel request carries no call id; it acts on whatever is running.
        Assert.True(_client.CancelTranslation(new CancelTranslationRequest()).Acknowledged);
        var response = await call.ResponseAsync.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.False(response.Success);
        // The cancelled call ends with a failure reply and no results, not with an RpcException.
        Assert.Empty(response.Results);
        // The queued call for exchange-1 runs after the cancel and succeeds, so the cancel did not
        // reach it.
        Assert.True((await waiting.ResponseAsync.WaitAsync(TimeSpan.FromSeconds(30))).Success);
    }

    [Fact]
    public void AMissingMeshFileIsAnsweredAsNotFound()
    {
        // Never created, so the service has to report it missing.
        var missing = _f.InFolder("missing.ttmesh");
        var response = _client.ConvertSerializedMeshFile(new ConvertSerializedMeshRequest
        {
            MeshFilePath = missing,
            TargetFormat = DataFormat.Obj,
            Context = new ConversionContext { OutputDirectory = _f.NewFolder() }
        });
        Assert.False(response.Success);
        // The message must match exactly: the fixed text followed by the path as sent.
        Assert.Equal("Mesh file not found: " + missing, response.ErrorMessage);
    }
}

/// <summary>
/// Kept out of the fixture class, so shutting down stops only this test's own service.
/// </summary>
public class GeometryServiceShutdownTests
{
    [Fact]
    public void ShutdownStopsTheProcess()
    {
        var (service, client) = GeometryServiceFixture.Start();
        // Disposing kills the process if an assertion fails before it exits.
        using (service)
        {
            Assert.True(client.Shutdown(new ShutdownRequest()).Acknowledged);
            // WaitForExit returns false if the process is still running after 10 s.
            Assert.True(service.Process.WaitForExit(10000));
            Assert.Equal(0, service.Process.ExitCode);
            // Reader finishes once standard output closes, so Output holds every line before it is
            // searched.
            Assert.True(service.Reader.Wait(5000));
            Assert.Contains("Geometry Utilities Service shutting down...", service.Output.ToString());
        }
    }
}
