/*
 * Serves gRPC geometry conversion calls by driving two lazily created clients (ConversionAPI and
 * SDK), a per-call translation handler or a DesignTranslator translator, and then copying their
 * results into protobuf responses. Every RPC except Ping, Shutdown and CancelTranslation runs
 * through Execute, which holds one serial lock for the whole call, so only one conversion and one
 * client configuration is active at a time. Execute publishes a linked cancellation source in
 * _activeCts under _ctsLock. CancelTranslation cancels that source without waiting for the serial
 * lock, which also fires ProcessManager.CancelAll. Exceptions raised by an operation come back as
 * responses with Success false rather than as gRPC errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.DesignTranslator;
using Autodesk.GeometryUtilities.ConversionAPI;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.SDK;
using Autodesk.GeometryUtilitiesService.Grpc;
using FDX.Proto;
using Grpc.Core;
using Microsoft.Extensions.Hosting;
using ConversionAPI = Autodesk.GeometryUtilities.ConversionAPI;
using SDK = Autodesk.GeometryUtilities.SDK;
using ConversionStatus = Autodesk.GeometryUtilitiesService.Grpc.ConversionStatus;
using ConversionContext = Autodesk.GeometryUtilitiesService.Grpc.ConversionContext;
using GuSDKAssetInfo = Autodesk.GeometryUtilities.SDK.AssetInfo;
using GuSDKBodyInfo = Autodesk.GeometryUtilities.SDK.BodyInfo;
using GuSDKBodyType = Autodesk.GeometryUtilities.SDK.BodyType;
using DataFormat = Autodesk.GeometryUtilities.ConversionAPI.DataFormat;
using static Autodesk.GeometryUtilitiesService.Services.Helpers.MeshHelpers;
using SourceBodyCountRequest = Autodesk.GeometryUtilitiesService.Grpc.SourceBodyCountRequest;
using SourceBodyCountResponse = Autodesk.GeometryUtilitiesService.Grpc.SourceBodyCountResponse;
using SourceBodyInfoRequest = Autodesk.GeometryUtilitiesService.Grpc.SourceBodyInfoRequest;
using SourceBodyInfoResponse = Autodesk.GeometryUtilitiesService.Grpc.SourceBodyInfoResponse;
using StylesInfoRequest = Autodesk.GeometryUtilitiesService.Grpc.StylesInfoRequest;
using StylesInfoResponse = Autodesk.GeometryUtilitiesService.Grpc.StylesInfoResponse;
using SourceInfoRequest = Autodesk.GeometryUtilitiesService.Grpc.SourceInfoRequest;
using SourceInfoResponse = Autodesk.GeometryUtilitiesService.Grpc.SourceInfoResponse;
using DownloadExchangeAsSTEPRequest = Autodesk.GeometryUtilitiesService.Grpc.DownloadExchangeAsSTEPRequest;
using DownloadExchangeAsSTEPResponse = Autodesk.GeometryUtilitiesService.Grpc.DownloadExchangeAsSTEPResponse;
using DownloadExchangeAsIFCRequest = Autodesk.GeometryUtilitiesService.Grpc.DownloadExchangeAsIFCRequest;
using DownloadExchangeAsIFCResponse = Autodesk.GeometryUtilitiesService.Grpc.DownloadExchangeAsIFCResponse;
using DownloadExchangeAsOBJRequest = Autodesk.GeometryUtilitiesService.Grpc.DownloadExchangeAsOBJRequest;
using DownloadExchangeAsOBJResponse = Autodesk.GeometryUtilitiesService.Grpc.DownloadExchangeAsOBJResponse;
using ConvertSerializedMeshRequest = Autodesk.GeometryUtilitiesService.Grpc.ConvertSerializedMeshRequest;
using ConvertSerializedMeshResponse = Autodesk.GeometryUtilitiesService.Grpc.ConvertSerializedMeshResponse;
using ConvertSourcesRequest = Autodesk.GeometryUtilitiesService.Grpc.ConvertSourcesRequest;
using ConvertSourcesResponse = Autodesk.GeometryUtilitiesService.Grpc.ConvertSourcesResponse;
using ConversionResult = Autodesk.GeometryUtilitiesService.Grpc.ConversionResult;
using ConversionSpecItem = Autodesk.GeometryUtilitiesService.Grpc.ConversionSpecItem;
using PingRequest = Autodesk.GeometryUtilitiesService.Grpc.PingRequest;
using PingResponse = Autodesk.GeometryUtilitiesService.Grpc.PingResponse;
using ShutdownRequest = Autodesk.GeometryUtilitiesService.Grpc.ShutdownRequest;
using ShutdownResponse = Autodesk.GeometryUtilitiesService.Grpc.ShutdownResponse;
using CancelTranslationRequest = Autodesk.GeometryUtilitiesService.Grpc.CancelTranslationRequest;
using CancelTranslationResponse = Autodesk.GeometryUtilitiesService.Grpc.CancelTranslationResponse;
using Autodesk.GeometryUtilitiesService.Services.Handlers;
using Autodesk.GeometryUtilitiesService.Services.Helpers;
using Microsoft.Extensions.Logging;

namespace Autodesk.GeometryUtilitiesService.Services
{
    /// <summary>
    /// gRPC geometry conversion service with ping, shutdown, and cancellation of in-flight operations.
    /// </summary>
    /// <remarks>
    /// Concurrency model: operations execute serially under a lock on the calling thread.
    /// Cancellation via per-request CancellationTokenSource (active CTS registry).
    /// </remarks>
    public class GeometryUtilitiesServiceImpl : Grpc.GeometryUtilitiesService.GeometryUtilitiesServiceBase
    {
        /// <summary>
        /// Used only by Shutdown to ask the host to stop.
        /// </summary>
        private readonly IHostApplicationLifetime _lifetime;
        private readonly ILogger<GeometryUtilitiesServiceImpl> _logger;
        /// <summary>
        /// Reported by Ping. Nothing else reads it.
        /// </summary>
        private const string Version = "1.0.0";
        /// <summary>
        /// Active per-request cancellation token source. Set by BeginCancellableOperation before action
        /// executes. CancelTranslation RPC reads this and calls Cancel() to abort the operation.
        /// Cleared by EndCancellableOperation in finally. Protected by _ctsLock for atomic swap.
        /// </summary>
        private volatile CancellationTokenSource? _activeCts;
        /// <summary>
        /// Lock to ensure operations execute serially.
        /// </summary>
        private readonly Lock _lock = new();
        /// <summary>
        /// Lazy&lt;T&gt; with a factory uses its default thread-safe mode, so the client is built
        /// once, on first use, and the same instance is then shared by every later RPC. Because of
        /// that sharing, each call reconfigures it with Helpers.ConversionHelpers.Configure before
        /// converting.
        /// </summary>
        private readonly Lazy<ConversionAPI.Client> _conversionClient = new(() => new ConversionAPI.Client());
        /// <summary>
        /// Shared in the same way by GeometriesToInternal, the asset branch of ConvertSources,
        /// InternalToGeometries and PopulateBodyInfo, which reads output files through it.
        /// </summary>
        private readonly Lazy<SDK.Client> _sdkClient = new(() => new SDK.Client());
        /// <summary>
        /// This lock is separate from _lock on purpose: CancelTranslation must read _activeCts
        /// while a running operation is still holding the serial _lock for its whole duration.
        /// </summary>
        private readonly object _ctsLock = new();

        /// <summary>
        /// Both dependencies are stored as given. No clients are created here; they are created on
        /// first property access.
        /// </summary>
        public GeometryUtilitiesServiceImpl(IHostApplicationLifetime lifetime, ILogger<GeometryUtilitiesServiceImpl> logger)
        {
            _lifetime = lifetime;
            _logger = logger;
        }

        /// <summary>
        /// Reading either property forces the Lazy factory on first access.
        /// </summary>
        private ConversionAPI.Client ConversionClient => _conversionClient.Value;
        private SDK.Client SDKClient => _sdkClient.Value;

        #region Heterogeneous Batch Conversion

        /// <summary>
        /// Execute a heterogeneous batch of conversions in a single RPC call.
        /// Exchange specs are converted together via ConversionAPI.ConvertSources;
        /// asset specs are processed by GeometryTranslationHandler.
        /// </summary>
        public override Task<ConvertSourcesResponse> ConvertSources(
            ConvertSourcesRequest request, ServerCallContext context)
        {
            // Asset specs are translated immediately, inside the loop. Exchange specs are only
            // collected and then run as one batch afterwards. As a result, Results lists every
            // asset result first, in spec order, followed by the exchange results. If anything
            // throws, the onError callback discards the partial results and returns only Success
            // false and the message.
            return Execute(ct =>
            {
                // The top-level Success stays true even when individual ConversionResult entries
                // fail. Only an exception or a cancellation sets it to false.
                var response = new ConvertSourcesResponse { Success = true };

                // Separate specs into groups
                var exchangeApiSpecs = new List<ConversionSpec>();
                // Kept index-aligned with exchangeApiSpecs so that result i can look up its id.
                // Every entry is an empty string, so exchange results carry an empty AssetId.
                var exchangeApiSpecIds = new List<string>();

                // A spec item whose oneof is not set matches neither case, and the switch has no
                // default, so that item produces no result at all.
                foreach (var specItem in request.Specs)
                {
                    switch (specItem.SpecCase)
                    {
                        case ConversionSpecItem.SpecOneofCase.ExchangeSpec:
                            // Each exchange spec is copied field by field into a ConversionAPI
                            // spec. An unrecognized target format falls back to Step in
                            // ConvertDataFormat.
                            exchangeApiSpecs.Add(new ExchangeConversionSpec
                            {
                                Exchange = new Exchange
                                {
                                    CollectionId = specItem.ExchangeSpec.Exchange.CollectionId,
                                    ExchangeId = specItem.ExchangeSpec.Exchange.ExchangeId,
                                    AccessToken = specItem.ExchangeSpec.Exchange.AccessToken
                                },
                                TargetFormat = ConvertDataFormat(specItem.ExchangeSpec.TargetFormat)
                            });
                            // Appended in step with the Add above, so both lists keep the same
                            // length.
                            exchangeApiSpecIds.Add(string.Empty);
                            break;

                        case ConversionSpecItem.SpecOneofCase.AssetSpec:
                            // Process asset specs through the geometry translation handler
                            var handler = new GeometryTranslationHandler(SDKClient, _logger);
                            // A new handler is created for each asset spec item but shares the
                            // single SDK client. It receives the request-wide context and the
                            // cancellation token, and its results are copied into ConversionResult
                            // one for one.
                            var assetResults = handler.ProcessBatch(specItem.AssetSpec.Assets, request.Context, ct);
                            foreach (var ar in assetResults)
                            {
                                response.Results.Add(new ConversionResult
                                {
                                    AssetId = ar.Id,
                                    Success = ar.Success,
                                    OutputPath = ar.OutputPath,
                                    ErrorMessage = ar.ErrorMessage,
                                    IsMesh = ar.IsMesh,
                                    MeshFilePath = ar.MeshFilePath
                                });
                            }
                            break;
                    }
                }

                // This checkpoint sits between the asset phase and the exchange batch, so a
                // cancellation that arrives during asset work skips the ConversionAPI call
                // entirely.
                ct.ThrowIfCancellationRequested();

                // Process all exchange conversions in one call
                if (exchangeApiSpecs.Count > 0)
                {
                    var clientConvert = ConversionClient;
                    // Applies the request context to the shared client. A different earlier
                    // request may have configured this client differently.
                    Helpers.ConversionHelpers.Configure(clientConvert, request.Context);
                    // Materialized once so that the index loop below can pair each target with the
                    // spec at the same position.
                    var fileTargets = clientConvert.ConvertSources(exchangeApiSpecs.AsEnumerable()).ToList();
                    ct.ThrowIfCancellationRequested();

                    // Results are matched to specs purely by position in the returned sequence,
                    // not by any id.
                    for (int i = 0; i < fileTargets.Count; i++)
                    {
                        var result = new ConversionResult();
                        // Guards against the client returning more targets than specs. Any extra
                        // target gets an empty id.
                        result.AssetId = i < exchangeApiSpecIds.Count ? exchangeApiSpecIds[i] : string.Empty;

                        // Only a FileTargetSpec carries a path and status. Any other type becomes
                        // a failed result with a fixed message.
                        if (fileTargets[i] is FileTargetSpec fileTarget)
                        {
                            // Success is true only for Succeed. ConvertStatus reports Failed or
                            // Unknown for every other value.
                            result.Success = fileTarget.Status == ConversionAPI.ConversionStatus.Succeed;
                            result.Status = ConvertStatus(fileTarget.Status);
                            result.OutputPath = fileTarget.Path ?? string.Empty;

                            // Opens the written file through the SDK client to list its bodies and
                            // also attaches any styles reported on the target. See
                            // PopulateBodyInfo.
                            PopulateBodyInfoFromTarget(result, fileTarget, SDKClient);

                            // An OBJ output with a path is flagged as a mesh, and MeshFilePath is
                            // set to the same path as OutputPath.
                            if (fileTarget.TargetFormat == DataFormat.Obj && !string.IsNullOrEmpty(fileTarget.Path))
                            {
                                result.IsMesh = true;
                                result.MeshFilePath = fileTarget.Path;
                            }
                        }
                        else
                        {
                            result.Success = false;
                            result.Status = ConversionStatus.Failed;
                            result.ErrorMessage = "Unknown target spec type";
                        }

                        response.Results.Add(result);
                    }
                }

                return response;
            }, ex => new ConvertSourcesResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }
        #endregion

        #region Source Info Methods

        /// <summary>
        /// Get the number of bodies in a CAD source file.
        /// </summary>
        public override Task<SourceBodyCountResponse> GetSourceBodyCount(
            SourceBodyCountRequest request, ServerCallContext context)
        {
            // The file path is passed to the client unchecked. A missing or unreadable file
            // surfaces as an exception, which onError turns into Success false.
            return Execute(ct =>
            {
                var client = ConversionClient;
                // This RPC carries no context, so a null typed as ConversionContext is passed. The
                // client still gets reset from whatever settings a previous RPC applied.
                Helpers.ConversionHelpers.Configure(client, (ConversionContext?)null);
                var source = new FileSourceSpec { Path = request.FilePath };
                var bodyCount = client.SourceBodyCount(source);
                return new SourceBodyCountResponse { Success = true, BodyCount = bodyCount };
            }, ex => new SourceBodyCountResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        /// <summary>
        /// Returns a successful response without body info.
        /// </summary>
        public override Task<SourceBodyInfoResponse> GetSourceBodyInfo(
            SourceBodyInfoRequest request, ServerCallContext context)
        {
            // The request is not read. The call still goes through Execute, so it waits for any
            // running conversion and returns Success false if the RPC was already cancelled.
            return Execute(ct =>
            {
                return new SourceBodyInfoResponse { Success = true };
            }, ex => new SourceBodyInfoResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        /// <summary>
        /// Returns a successful response without style info.
        /// </summary>
        public override Task<StylesInfoResponse> GetStylesInfo(
            StylesInfoRequest request, ServerCallContext context)
        {
            // The request is not read. Like every Execute call, it queues behind the serial lock.
            return Execute(ct =>
            {
                return new StylesInfoResponse { Success = true };
            }, ex => new StylesInfoResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        /// <summary>
        /// Returns a successful response without source info.
        /// </summary>
        public override Task<SourceInfoResponse> GetSourceInfo(
            SourceInfoRequest request, ServerCallContext context)
        {
            // The request is not read, and the response carries no fields beyond Success.
            return Execute(ct =>
            {
                return new SourceInfoResponse { Success = true };
            }, ex => new SourceInfoResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        #endregion

        #region Geometry Conversion

        /// <summary>
        /// Convert external BRep or FPD geometry to internal format (SMB or TTMESH).
        /// Uses GeometryTranslationHandler.
        /// </summary>
        public override Task<GeometriesToInternalResponse> GeometriesToInternal(
            GeometriesToInternalRequest request, ServerCallContext context)
        {
            // All per-asset work, including cancellation checks, happens inside the handler. This
            // method only wraps its results, and Success stays true even if some assets failed.
            return Execute(ct =>
            {
                var handler = new GeometryTranslationHandler(SDKClient, _logger);
                var results = handler.ProcessBatch(request.Assets, request.Context, ct);

                var response = new GeometriesToInternalResponse { Success = true };
                response.Results.AddRange(results);
                return response;
            }, ex => new GeometriesToInternalResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        /// <summary>
        /// Convert internal TTMESH or SMB geometry to external format using SDK.Client.InternalToGeometries.
        ///
        /// Input per asset:
        ///   - <see cref="Grpc.AssetInfoMsg.TtmeshBytes"/>: inline TTMESH bytes, staged to disk before translation.
        ///   - <see cref="Grpc.AssetInfoMsg.FilePath"/>: pre-staged TTMESH or SMB on disk.
        ///
        /// Output: when <see cref="ConversionContext.WantInMemoryMesh"/> is true, the resulting
        /// mesh is also serialized into <c>AssetResultMsg.ResultMeshData</c>.
        /// </summary>
        public override Task<InternalToGeometriesResponse> InternalToGeometries(
            InternalToGeometriesRequest request, ServerCallContext context)
        {
            // The flow is: stage inline TTMESH bytes under OutputDirectory, run one SDK batch,
            // then map the results back to request order in parallel, optionally attaching a
            // serialized mesh.
            return Execute(ct =>
            {
                // request.Context.OutputDirectory must be set by the caller.
                var outputDir = request.Context?.OutputDirectory;
                // A null or empty directory throws. Execute turns that into a failed response
                // carrying this message.
                if (string.IsNullOrEmpty(outputDir))
                {
                    throw new InvalidOperationException(
                        "InternalToGeometries: request.Context.OutputDirectory must be set by the SDK Client.");
                }

                // Must run before staging, because BuildSDKAssetInfosForLoad writes files into
                // this directory. It does nothing if the directory already exists.
                Directory.CreateDirectory(outputDir);

                // Build SDK AssetInfo for each asset:
                //   - inline TTMESH bytes are staged to disk and used as the source path;
                //   - otherwise the caller's FilePath is used directly.
                var sdkAssets = BuildSDKAssetInfosForLoad(
                    request.Assets, outputDir,
                    wantInMemoryMesh: request.Context?.WantInMemoryMesh ?? false,
                    logger: _logger);

                // Track staged ttmesh input paths for mesh lookup after the SDK call.
                var wantInMemoryMesh = request.Context?.WantInMemoryMesh ?? false;
                // This map is filled only when in-memory meshes are wanted. It exists solely for
                // the staged-file check further down.
                Dictionary<string, string>? ttmeshInputPaths = null;
                if (wantInMemoryMesh)
                {
                    ttmeshInputPaths = new Dictionary<string, string>(sdkAssets.Count);
                    for (int i = 0; i < request.Assets.Count; i++)
                    {
                        var asset = request.Assets[i];
                        // The pattern is true only for a non-null, non-empty byte string, the same
                        // test BuildSDKAssetInfosForLoad uses for staging. That makes these paths
                        // exactly the files it wrote.
                        if (asset.TtmeshBytes is { IsEmpty: false })
                        {
                            var assetId = asset.Id ?? string.Empty;
                            // Uses the same helper, directory and id as the staging step, so it
                            // yields the same full path. With duplicate ids, the last asset's path
                            // is kept.
                            ttmeshInputPaths[assetId] = GetStagedMeshPath(outputDir, assetId);
                        }
                    }
                }

                // Batch translate via SDK client
                Helpers.ConversionHelpers.Configure(SDKClient, request.Context);
                // Enumerated once into a list before the parallel loop. A cancellation during this
                // blocking call reaches the translators through ProcessManager.CancelAll, and the
                // check that follows turns it into a failed response.
                var sdkResults = SDKClient.InternalToGeometries(sdkAssets).ToList();
                ct.ThrowIfCancellationRequested();

                // Build results in parallel
                var results = new AssetResultMsg[sdkAssets.Count];
                // Maps each id to its request position so results can be written back in request
                // order. With ids a, b, a, the map is {a: 2, b: 1}: both a results land in slot 2,
                // and slot 0 stays null and is skipped at the end.
                var idToIndex = new Dictionary<string, int>(sdkAssets.Count);
                for (int i = 0; i < request.Assets.Count; i++)
                {
                    idToIndex[request.Assets[i].Id ?? string.Empty] = i;
                }

                // Each iteration writes only results[idx], so no lock is needed for the array.
                // Output order follows the request order, not the order in which results finish.
                Parallel.ForEach(sdkResults, sdkResult =>
                {
                    var resultId = sdkResult.Id ?? string.Empty;
                    // An SDK result whose id matches no request asset is dropped silently.
                    if (!idToIndex.TryGetValue(resultId, out var idx)) return;

                    var resultMsg = new AssetResultMsg
                    {
                        Id = resultId,
                        Success = sdkResult.IsSuccessfullyTranslated,
                        OutputPath = sdkResult.OutputPath ?? string.Empty,
                        ErrorMessage = sdkResult.TranslationErrorMessage ?? string.Empty
                    };

                    // Use the mesh carried in the result geometry, if any.
                    Mesh? resultMesh = sdkResult.Geometry as Mesh;
                    // This branch is reached when inline bytes were staged and a mesh was
                    // requested, but the SDK returned no Mesh. It only logs. The result is still
                    // returned, with IsMesh false and no ResultMeshData.
                    if (resultMesh == null
                        && wantInMemoryMesh
                        && ttmeshInputPaths != null
                        && ttmeshInputPaths.TryGetValue(resultId, out var stagedPath)
                        && File.Exists(stagedPath))
                    {
                        _logger?.LogError(
                            "ttmesh in-memory read fallback is not available on GUSDK 0.7.x for asset {AssetId}: " +
                            "asset will be returned without mesh geometry. Caller must round-trip through " +
                            "Client.GeometriesToInternal with a source format the SDK can translate.",
                            resultId);
                    }

                    // resultMesh is non-null only when the SDK result's Geometry is a Mesh
                    // instance. Any other geometry type counts as no mesh.
                    if (resultMesh != null)
                    {
                        // Apply a mesh-level diffuse color from the first style, if present.
                        var inputStyle = sdkResult.Styles?.FirstOrDefault();
                        // Only the first style is considered, and only when it targets the whole
                        // mesh and has a diffuse color. The mesh object is changed in place before
                        // serialization, so the serialized data carries the color.
                        if (inputStyle != null
                            && inputStyle.UsedFor == ColorSourceType.MeshColor
                            && inputStyle.DiffuseColor != null)
                        {
                            var dc = inputStyle.DiffuseColor;
                            resultMesh.MeshColor = new Autodesk.GeometryUtilities.PrimitivesAPI.Color(
                                dc.Red, dc.Green, dc.Blue, dc.Alpha);
                        }

                        // Mark as a mesh result.
                        resultMsg.IsMesh = true;

                        // IsMesh is already set at this point. Mesh data is serialized only when
                        // the caller asked for it, which keeps responses small otherwise.
                        if (wantInMemoryMesh)
                        {
                            resultMsg.ResultMeshData = SerializeMeshToMsg(resultMesh);
                        }
                    }

                    // Populate body info and styles from SDK result
                    PopulateBodyInfoFromSDKResult(resultMsg, sdkResult);
                    // Runs after PopulateBodyInfoFromSDKResult and appends one more BodyInfoMsg
                    // per extracted style. BodyInfoList can therefore mix source bodies and style
                    // entries.
                    PopulateStylesFromSDKResult(resultMsg, sdkResult);

                    // Written last, so a slot is either fully built or still null.
                    results[idx] = resultMsg;
                });

                // As elsewhere, Success reflects only that no exception occurred. Per-asset
                // outcomes are in each result's Success and ErrorMessage.
                var response = new InternalToGeometriesResponse { Success = true };
                foreach (var r in results)
                {
                    // Skips slots that no SDK result filled: unmatched ids, or positions that lost
                    // their place to a duplicate id.
                    if (r != null) response.Results.Add(r);
                }

                return response;
            }, ex => new InternalToGeometriesResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }
        #endregion

        #region Download Exchange Methods

        /// <summary>
        /// Download an Exchange as STEP file.
        /// </summary>
        public override Task<DownloadExchangeAsSTEPResponse> DownloadExchangeAsSTEP(
            DownloadExchangeAsSTEPRequest request, ServerCallContext context)
        {
            // Builds a fresh context on every call instead of using one from the request. Output
            // goes to request.OutputPath, the run is not parallel, and the translator timeout is a
            // fixed value.
            return Execute(ct =>
            {
                var client = ConversionClient;

                // Apply the STEP assembly, protocol and label options onto the ConversionContext.
                var ctx = new ConversionContext
                {
                    OutputDirectory = request.OutputPath,
                    LogFilePath = request.LogFilePath,
                    RunInParallel = false,
                    TranslatorFileTimeoutPeriod = 7200,
                };
                // Without Config, the three STEP options keep the context's default values.
                if (request.Config != null)
                {
                    ctx.StepFlattenAssembly = request.Config.IsFlatStepAssembly;
                    ctx.StepProtocol = request.Config.StepProtocol;
                    ctx.ExchangeWantAssetIdAsLabel = request.Config.WantAssetIdAsLabel;
                }
                // Applied to the shared client, replacing settings left by earlier RPCs.
                Helpers.ConversionHelpers.Configure(client, ctx);

                var spec = new ExchangeConversionSpec
                {
                    Exchange = new Exchange
                    {
                        CollectionId = request.CollectionId,
                        ExchangeId = request.ExchangeId,
                        AccessToken = request.AccessToken
                    },
                    TargetFormat = DataFormat.Step
                };

                // Checked before the blocking conversion so that an already-requested cancellation
                // skips it.
                ct.ThrowIfCancellationRequested();
                // A one-element batch. Only the first returned target is inspected.
                var results = client.ConvertSources(new List<ConversionSpec> { spec });
                var result = results.FirstOrDefault();
                ct.ThrowIfCancellationRequested();

                // All three conditions must hold. An empty result sequence, a non-file target, a
                // failed status or an empty path all lead to the generic failure response below,
                // without an exception.
                if (result is FileTargetSpec fileTarget &&
                    fileTarget.Status == ConversionAPI.ConversionStatus.Succeed &&
                    !string.IsNullOrEmpty(fileTarget.Path))
                {
                    // Returns the file path reported by the converter, not request.OutputPath.
                    return new DownloadExchangeAsSTEPResponse
                    {
                        Success = true,
                        OutputFilePath = fileTarget.Path
                    };
                }

                return new DownloadExchangeAsSTEPResponse
                {
                    Success = false,
                    ErrorMessage = "STEP conversion failed or output path is invalid"
                };
            }, ex => new DownloadExchangeAsSTEPResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        /// <summary>
        /// Download an Exchange as IFC file.
        /// </summary>
        public override Task<DownloadExchangeAsIFCResponse> DownloadExchangeAsIFC(
            DownloadExchangeAsIFCRequest request, ServerCallContext context)
        {
            return Execute(ct =>
            {
                var client = ConversionClient;
                // Unlike STEP, no request options are read. Parameters are always requested, and
                // all geometry is converted to faceted BRep.
                var ctx = new ConversionContext
                {
                    OutputDirectory = request.OutputPath,
                    LogFilePath = request.LogFilePath,
                    RunInParallel = false,
                    TranslatorFileTimeoutPeriod = 7200,
                    ExchangeWantParameters = true,
                    IfcGeometryConversion = IFCGeometryConversion.AllToFacetedBrep
                };
                // Replaces any STEP-specific settings that a previous call left on the shared
                // client.
                Helpers.ConversionHelpers.Configure(client, ctx);

                var spec = new ExchangeConversionSpec
                {
                    Exchange = new Exchange
                    {
                        CollectionId = request.CollectionId,
                        ExchangeId = request.ExchangeId,
                        AccessToken = request.AccessToken
                    },
                    TargetFormat = DataFormat.Ifc
                };

                ct.ThrowIfCancellationRequested();
                var results = client.ConvertSources(new List<ConversionSpec> { spec });
                var result = results.FirstOrDefault();
                ct.ThrowIfCancellationRequested();

                // Uses the same three-part success test as the STEP download.
                if (result is FileTargetSpec fileTarget &&
                    fileTarget.Status == ConversionAPI.ConversionStatus.Succeed &&
                    !string.IsNullOrEmpty(fileTarget.Path))
                {
                    return new DownloadExchangeAsIFCResponse
                    {
                        Success = true,
                        OutputFilePath = fileTarget.Path
                    };
                }

                return new DownloadExchangeAsIFCResponse
                {
                    Success = false,
                    ErrorMessage = "IFC conversion failed or output path is invalid"
                };
            }, ex => new DownloadExchangeAsIFCResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        /// <summary>
        /// Download an Exchange as OBJ file.
        /// Uses DesignTranslator's Translator directly.
        /// </summary>
        public override Task<DownloadExchangeAsOBJResponse> DownloadExchangeAsOBJ(
            DownloadExchangeAsOBJRequest request, ServerCallContext context)
        {
            // Bypasses the ConversionAPI client completely. Helpers.ConversionHelpers.Configure is
            // not called, and the translator is built from the exchange URL, the token and the
            // output folder.
            return Execute(ct =>
            {
                // Builds the exchange address from the two ids. The access token is passed
                // separately below.
                var url = ConversionAPI.DX.ExchangeUrl(request.CollectionId, request.ExchangeId);
                var producerOptions = new DXProducerOptions
                {
                    Url = url,
                    AccessToken = request.AccessToken
                };
                var consumerOptions = new OBJConsumerOptions
                {
                    OutputFolder = request.OutputPath
                };
                var translator = new Autodesk.DesignTranslator.Translator
                {
                    ProducerOptions = producerOptions,
                    ConsumerOptions = consumerOptions,
                    LogFile = request.LogFilePath
                };

                ct.ThrowIfCancellationRequested();
                // A blocking call. It can be cut short only by the ProcessManager.CancelAll
                // registration in Execute, because the token is checked just before and after it.
                var result = translator.Run(false);

                // Only an empty or null return is treated as failure. The returned text is not
                // otherwise inspected.
                if (string.IsNullOrEmpty(result))
                    throw new InvalidOperationException("DesignTranslator.Run() returned empty for OBJ conversion");

                ct.ThrowIfCancellationRequested();

                // Returns the requested output folder, not a path taken from the translator's
                // result.
                return new DownloadExchangeAsOBJResponse
                {
                    Success = true,
                    OutputFilePath = request.OutputPath
                };
            }, ex => new DownloadExchangeAsOBJResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        /// <summary>
        /// Convert a serialized mesh file (.ttmesh or .smb) to another format using ConversionAPI.
        /// </summary>
        public override Task<ConvertSerializedMeshResponse> ConvertSerializedMeshFile(
            ConvertSerializedMeshRequest request, ServerCallContext context)
        {
            return Execute(ct =>
            {
                // A missing file yields a failure response directly, without an exception and
                // without logging. The extension is not checked here.
                if (!File.Exists(request.MeshFilePath))
                {
                    return new ConvertSerializedMeshResponse
                    {
                        Success = false,
                        ErrorMessage = $"Mesh file not found: {request.MeshFilePath}"
                    };
                }

                var client = ConversionClient;
                Helpers.ConversionHelpers.Configure(client, request.Context);
                // The source format is left for the client to work out from the path. An
                // unrecognized target format becomes Step through ConvertDataFormat.
                var spec = new AssetConversionSpec
                {
                    Source = new FileSourceSpec
                    {
                        Path = request.MeshFilePath
                    },
                    TargetFormat = ConvertDataFormat(request.TargetFormat)
                };

                ct.ThrowIfCancellationRequested();
                var results = client.ConvertSources(new List<ConversionSpec> { spec });
                var result = results.FirstOrDefault();
                ct.ThrowIfCancellationRequested();

                // Unlike the download methods, an empty output path still counts as success and is
                // returned as an empty string.
                if (result is FileTargetSpec fileTarget &&
                    fileTarget.Status == ConversionAPI.ConversionStatus.Succeed)
                {
                    return new ConvertSerializedMeshResponse
                    {
                        Success = true,
                        OutputFilePath = fileTarget.Path ?? string.Empty
                    };
                }

                return new ConvertSerializedMeshResponse
                {
                    Success = false,
                    ErrorMessage = "Mesh conversion failed"
                };
            }, ex => new ConvertSerializedMeshResponse
            {
                Success = false,
                ErrorMessage = ex.Message
            }, context);
        }

        #endregion

        #region Ping & Shutdown

        /// <summary>
        /// Not routed through Execute, so it answers at once even while a conversion holds the
        /// serial lock.
        /// </summary>
        public override Task<PingResponse> Ping(PingRequest request, ServerCallContext context)
        {
            return Task.FromResult(new PingResponse
            {
                Healthy = true,
                Version = Version
            });
        }

        public override Task<ShutdownResponse> Shutdown(ShutdownRequest request, ServerCallContext context)
        {
            // Fire-and-forget: the acknowledgement is returned first, and StopApplication runs on
            // a pool thread after a 100 ms delay.
            _ = Task.Run(async () =>
            {
                await Task.Delay(100);
                _lifetime.StopApplication();
            });

            return Task.FromResult(new ShutdownResponse { Acknowledged = true });
        }

        /// <summary>
        /// Cancels the in-flight translation by signalling the active CancellationTokenSource.
        /// The running operation observes it at its next cancellation checkpoint and the original
        /// RPC returns a failure response.
        /// </summary>
        public override Task<CancelTranslationResponse> CancelTranslation(
            CancelTranslationRequest request, ServerCallContext context)
        {
            // Not serialized with conversions, so it can run while Execute holds _lock. The
            // request is ignored, and Acknowledged is true even when nothing is running.
            CancellationTokenSource? active;
            // Only the read happens under _ctsLock. Cancel runs outside the lock, because it
            // synchronously invokes registered callbacks, including ProcessManager.CancelAll.
            lock (_ctsLock) { active = _activeCts; }
            try
            {
                // Cancelling the linked source fires the token the operation holds. The operation
                // then hits its next ThrowIfCancellationRequested, or its translator processes are
                // stopped, and Execute reports the fixed cancellation message.
                active?.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // CTS already disposed by EndCancellableOperation; treat as no-op.
            }

            return Task.FromResult(new CancelTranslationResponse { Acknowledged = true });
        }

        #endregion

        #region Execute Wrapper (with per-request cancellation + serial lock)

        /// <summary>
        /// Creates a CancellationTokenSource linked to the RPC's CancellationToken and registers it as the
        /// active one, so the CancelTranslation RPC can cancel it. ThrowIfCancellationRequested()
        /// checkpoints between blocking phases enable prompt abort.
        /// </summary>
        private CancellationToken BeginCancellableOperation(ServerCallContext context)
        {
            // Called only from Execute while it holds _lock, so no other operation can be between
            // Begin and End at the same moment.
            lock (_ctsLock)
            {
                // After a completed Execute the field is already null, so this disposes only a
                // source left behind by a call that never reached its finally block.
                _activeCts?.Dispose();
                // Linked to the RPC's own token, so a client disconnect or deadline cancels the
                // operation just as CancelTranslation does.
                _activeCts = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
                return _activeCts.Token;
            }
        }

        /// <summary>
        /// Clears the field only if it still points at this operation's source, and then disposes
        /// that source outside the lock.
        /// </summary>
        private void EndCancellableOperation(CancellationTokenSource? cts)
        {
            lock (_ctsLock)
            {
                // Only clear if this is still the active CTS.
                if (ReferenceEquals(_activeCts, cts)) _activeCts = null;
            }
            // A CancelTranslation that read the field just before it was cleared may call Cancel
            // on this disposed source. That is why CancelTranslation catches
            // ObjectDisposedException.
            try { cts?.Dispose(); }
            catch (ObjectDisposedException) { /* already disposed */ }
        }

        /// <summary>
        /// Runs the action synchronously on the calling thread and returns an already-completed
        /// Task. A second RPC therefore blocks its thread on _lock until the first finishes.
        /// </summary>
        private Task<T> Execute<T>(Func<CancellationToken, T> action, Func<Exception, T> onError, ServerCallContext context)
        {
            // The operation registers as the active one only once it holds the serial lock, so a
            // waiting call neither replaces nor disposes the running call's source.
            using var scope = _lock.EnterScope();
            // Registration happens only after the serial lock is taken. If the token is already
            // cancelled when the callback is registered, .NET runs ProcessManager.CancelAll
            // immediately.
            var ct = BeginCancellableOperation(context);
            // Cancelling stops the translator processes the operation waits on, so that it returns.
            using var stopTranslators = ct.Register(ProcessManager.CancelAll);
            CancellationTokenSource? localCts;
            // Captures the source created by Begin above, so the finally block ends exactly this
            // operation's registration.
            lock (_ctsLock) { localCts = _activeCts; }
            try
            {
                // Catches a cancellation that arrived before the action starts, for example a
                // client that disconnected while the call waited on the lock.
                ct.ThrowIfCancellationRequested();
                // Returns once the action has fully completed. Task.FromResult only wraps the
                // value.
                return Task.FromResult(action(ct));
            }
            catch (OperationCanceledException)
            {
                // Every OperationCanceledException, whether from a checkpoint, the handler or the
                // client, is reported with this fixed message and is not logged.
                return Task.FromResult(onError(new OperationCanceledException("Translation was cancelled")));
            }
            catch (Exception ex)
            {
                // Logs the full exception before the per-RPC callback turns its message into a
                // failed response.
                _logger.LogError(ex, "Execute failed: {ExceptionType}", ex.GetType().Name);
                return Task.FromResult(onError(ex));
            }
            finally
            {
                // Runs before the using declarations unwind. The source is disposed first, then
                // the callback registration, then the serial lock.
                if (localCts is not null)
                    EndCancellableOperation(localCts);
            }
        }
        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Example: with directory /out and asset id a, the result is /out/a.ttmesh. The id ../x
        /// resolves to /x.ttmesh, which lacks the prefix and throws; an empty id gives
        /// /out/.ttmesh.
        /// </summary>
        private static string GetStagedMeshPath(string outputDirectory, string assetId)
        {
            var baseDir = Path.GetFullPath(outputDirectory);
            var path = Path.GetFullPath(Path.Combine(baseDir, assetId + ".ttmesh"));
            // The separator is appended so that a sibling folder such as /out2 cannot pass a
            // prefix test against /out.
            var prefix = Path.EndsInDirectorySeparator(baseDir) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            // The comparison is ordinal, so case differences in the path cause a mismatch even on
            // case-insensitive file systems.
            if (!path.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    $"Asset id '{assetId}' does not resolve to a file inside the output directory.");
            }
            return path;
        }

        /// <summary>
        /// Builds one SDK asset per request asset, in request order. Inline TTMESH bytes become
        /// staged files, while other assets keep their caller-supplied FilePath.
        /// </summary>
        private static List<GuSDKAssetInfo> BuildSDKAssetInfosForLoad(
            Google.Protobuf.Collections.RepeatedField<AssetInfoMsg> assets,
            string outputDirectory, bool wantInMemoryMesh, ILogger logger)
        {
            // Indexed by request position so that the parallel loop below can fill slots
            // independently and keep the original order.
            var sdkAssets = new GuSDKAssetInfo[assets.Count];

            #pragma warning disable CS0618

            // Iterations run concurrently, including the file writes. An exception in any
            // iteration reaches Execute as an AggregateException and fails the whole RPC.
            Parallel.For(0, assets.Count, i =>
            {
                var asset = assets[i];
                // Null strings become empty strings. Id must be set before staging, because the
                // staged file name is derived from it.
                var sdkAsset = new GuSDKAssetInfo
                {
                    Id = asset.Id ?? string.Empty,
                    DisplayAngleUnits = asset.DisplayAngleUnits ?? string.Empty,
                    DisplayLengthUnits = asset.DisplayLengthUnits ?? string.Empty,
                    LengthUnits = asset.LengthUnits ?? string.Empty
                };

                // Stage inline TTMESH bytes to disk so the SDK can read them as the source path;
                // otherwise use the caller-supplied FilePath.
                bool stageInline = asset.TtmeshBytes is { IsEmpty: false };
                if (stageInline)
                {
                    // Throws if the id would place the file outside outputDirectory. Duplicate ids
                    // write to the same file.
                    var path = GetStagedMeshPath(outputDirectory, sdkAsset.Id);
                    // Overwrites any existing file of the same name.
                    File.WriteAllBytes(path, asset.TtmeshBytes.ToByteArray());
                    sdkAsset.Path = path;
                }
                else
                {
                    // A missing FilePath becomes an empty path, which is passed to the SDK as is.
                    sdkAsset.Path = asset.FilePath ?? string.Empty;
                }

                // Populate polygon style index map
                if (asset.PolygonStyleIndex.Count > 0)
                {
                    // A fresh map is created only when entries exist. Otherwise the SDK asset
                    // keeps its default.
                    sdkAsset.PolygonStyleIndex = new Google.Protobuf.Collections.MapField<ulong, ulong>();
                    sdkAsset.PolygonStyleIndex.Add(asset.PolygonStyleIndex);
                }

                // Populate sub-entity styles
                if (asset.SubEntityStylesBytes is { IsEmpty: false })
                {
                    try
                    {
                        // A malformed payload is logged and skipped. The asset is still
                        // translated, just without sub-entity styles.
                        sdkAsset.SubEntStyles = SubEntitySyles.Parser.ParseFrom(asset.SubEntityStylesBytes);
                    }
                    catch (Google.Protobuf.InvalidProtocolBufferException ex)
                    {
                        logger?.LogWarning(ex,
                            "Asset {AssetId}: SubEntityStylesBytes parse failed; per-face BRep styles skipped.",
                            asset.Id);
                    }
                }

                // Convert proto StyleInfoMsg list to SDK StyleInfo list
                if (asset.Styles.Count > 0)
                {
                    // UsedFor is cast from the integer without range checks. Transparency and all
                    // four color channels are copied unchanged.
                    sdkAsset.Styles = new List<StyleInfo>(asset.Styles.Count);
                    foreach (var style in asset.Styles)
                    {
                        sdkAsset.Styles.Add(new StyleInfo
                        {
                            RenderStyleId = style.RenderStyleId ?? string.Empty,
                            UsedFor = (ColorSourceType)style.UsedFor,
                            Transparency = style.Transparency,
                            DiffuseColor = new Autodesk.GeometryUtilities.PrimitivesAPI.Color
                            {
                                Red = style.DiffuseColorRed,
                                Green = style.DiffuseColorGreen,
                                Blue = style.DiffuseColorBlue,
                                Alpha = style.DiffuseColorAlpha
                            }
                        });
                    }
                }

                // Seed an empty Mesh geometry only when TTMESH bytes were staged and the caller
                // opted into in-memory mesh output.
                if (stageInline && wantInMemoryMesh)
                {
                    // The empty Mesh is set only in this one case. Every other asset leaves
                    // Geometry at its default.
                    sdkAsset.Geometry = new Mesh();
                }

                sdkAssets[i] = sdkAsset;
            });

            #pragma warning restore CS0618

            // Copies the filled array into a new list, in the same order.
            return new List<GuSDKAssetInfo>(sdkAssets);
        }

        /// <summary>
        /// Builds one SDK asset per request asset, sequentially. Each uses the caller's FilePath
        /// directly and gets a rebuilt Mesh when MeshData carries a payload.
        /// </summary>
        private static List<GuSDKAssetInfo> BuildSDKAssetInfos(Google.Protobuf.Collections.RepeatedField<AssetInfoMsg> assets)
        {
            var sdkAssets = new List<GuSDKAssetInfo>();
            foreach (var asset in assets)
            {
                var sdkAsset = new GuSDKAssetInfo
                {
                    Id = asset.Id ?? string.Empty,
                    Path = asset.FilePath ?? string.Empty,
                    DisplayAngleUnits = asset.DisplayAngleUnits ?? string.Empty,
                    DisplayLengthUnits = asset.DisplayLengthUnits ?? string.Empty,
                    LengthUnits = asset.LengthUnits ?? string.Empty
                };

                // The null check runs first, so HasMeshPayload only ever sees a non-null message.
                if (asset.MeshData != null && MeshHelpers.HasMeshPayload(asset.MeshData))
                {
                    sdkAsset.Geometry = ReconstructMesh(asset.MeshData);
                }

                sdkAssets.Add(sdkAsset);
            }
            return sdkAssets;
        }

        /// <summary>
        /// Populate AssetResultMsg body info from SDK AssetInfo result.
        /// </summary>
        private static void PopulateBodyInfoFromSDKResult(AssetResultMsg msg, GuSDKAssetInfo sdkResult)
        {
            // Body info from source
            if (sdkResult.BodyInfoList != null)
            {
                // Body types are copied as the raw integer value of the SDK enum.
                // PopulateBodyInfo, by contrast, maps them to 0, 1 or 2.
                foreach (var bodyInfo in sdkResult.BodyInfoList)
                {
                    msg.BodyInfoList.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }

            // Body info from target (post-translation)
            if (sdkResult.BodyInfoListFromTarget != null)
            {
                // Fills the list of bodies read from the translated output, kept separate from the
                // source list above.
                foreach (var bodyInfo in sdkResult.BodyInfoListFromTarget)
                {
                    msg.BodyInfoListFromTarget.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }
        }

        /// <summary>
        /// Populate ConversionResult body info from an SDK AssetInfo result.
        /// </summary>
        private static void PopulateBodyInfoFromSDKResult(ConversionResult result, GuSDKAssetInfo sdkResult)
        {
            // Body info from source
            if (sdkResult.BodyInfoList != null)
            {
                // Same copying as the AssetResultMsg overload, with the raw enum value as
                // BodyType.
                foreach (var bodyInfo in sdkResult.BodyInfoList)
                {
                    result.BodyInfoList.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }

            // Body info from target (post-translation)
            if (sdkResult.BodyInfoListFromTarget != null)
            {
                // Target-side bodies go to BodyInfoListFromTarget. A null list adds nothing.
                foreach (var bodyInfo in sdkResult.BodyInfoListFromTarget)
                {
                    result.BodyInfoListFromTarget.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }
        }

        /// <summary>
        /// Populate AssetResultMsg style/body info from the mesh in an SDK AssetInfo result.
        /// Used by InternalToGeometries.
        /// </summary>
        private static void PopulateStylesFromSDKResult(AssetResultMsg msg, GuSDKAssetInfo sdkResult)
        {
            // Does nothing unless the result's geometry is a Mesh.
            var mesh = sdkResult.Geometry as Mesh;
            if (mesh == null) return;

            var styleInfos = new List<StyleInfo>();
            var indexMapping = new Google.Protobuf.Collections.MapField<ulong, ulong>();
            // A false return is only written to standard error. Any styles already collected are
            // still used, and the index mapping and IdSetSet are discarded.
            if (!MeshUtils.GetStylesAndIndexMapping(mesh, styleInfos, new IdSetSet(), indexMapping))
            {
                Console.Error.WriteLine($"[WARN] MeshUtils.GetStylesAndIndexMapping returned false for asset {msg.Id}");
            }

            foreach (var si in styleInfos)
            {
                // Each style becomes its own BodyInfoMsg, with the style id as body id and
                // BodyType 1.
                msg.BodyInfoList.Add(new BodyInfoMsg
                {
                    Id = si.RenderStyleId ?? string.Empty,
                    BodyType = 1,
                    Styles =
                    {
                        new StyleInfoMsg
                        {
                            // Null text and colors become empty strings and zeros. A missing
                            // diffuse color therefore reports alpha 0.
                            RenderStyleId = si.RenderStyleId ?? string.Empty,
                            UsedFor = (int)si.UsedFor,
                            Transparency = si.Transparency ?? 0,
                            DiffuseColorRed = si.DiffuseColor?.Red ?? 0,
                            DiffuseColorGreen = si.DiffuseColor?.Green ?? 0,
                            DiffuseColorBlue = si.DiffuseColor?.Blue ?? 0,
                            DiffuseColorAlpha = si.DiffuseColor?.Alpha ?? 0
                        }
                    }
                });
            }

            // Also serialize the styles as JSON
            if (styleInfos.Count > 0)
            {
                // The JSON keeps transparency as given, so it can be null, while the message
                // fields above use 0.
                msg.SerializedStylesJson = System.Text.Json.JsonSerializer.Serialize(
                    styleInfos.Select(s => new
                    {
                        styleId = s.RenderStyleId,
                        usedFor = (int)s.UsedFor,
                        transparency = s.Transparency,
                        r = s.DiffuseColor?.Red ?? 0,
                        g = s.DiffuseColor?.Green ?? 0,
                        b = s.DiffuseColor?.Blue ?? 0,
                        a = s.DiffuseColor?.Alpha ?? 0
                    }));
            }
        }

        /// <summary>
        /// Populate ConversionResult style/body info from an SDK AssetInfo result (ConvertSources path).
        /// </summary>
        private static void PopulateStylesFromSDKResult(ConversionResult result, GuSDKAssetInfo sdkResult)
        {
            // Same extraction as the AssetResultMsg overload, but without the JSON copy.
            var mesh = sdkResult.Geometry as Mesh;
            if (mesh == null) return;

            var styleInfos = new List<StyleInfo>();
            var indexMapping = new Google.Protobuf.Collections.MapField<ulong, ulong>();
            // A false return only prints a warning. The styles already collected are still added.
            if (!MeshUtils.GetStylesAndIndexMapping(mesh, styleInfos, new IdSetSet(), indexMapping))
            {
                Console.Error.WriteLine($"[WARN] MeshUtils.GetStylesAndIndexMapping returned false for asset {result.AssetId}");
            }

            foreach (var si in styleInfos)
            {
                result.BodyInfoList.Add(new BodyInfoMsg
                {
                    Id = si.RenderStyleId ?? string.Empty,
                    BodyType = 1,
                    Styles =
                    {
                        new StyleInfoMsg
                        {
                            RenderStyleId = si.RenderStyleId ?? string.Empty,
                            UsedFor = (int)si.UsedFor,
                            Transparency = si.Transparency ?? 0,
                            DiffuseColorRed = si.DiffuseColor?.Red ?? 0,
                            DiffuseColorGreen = si.DiffuseColor?.Green ?? 0,
                            DiffuseColorBlue = si.DiffuseColor?.Blue ?? 0,
                            DiffuseColorAlpha = si.DiffuseColor?.Alpha ?? 0
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Populate ConversionResult style/body info from a Mesh object.
        /// </summary>
        private static void PopulateStylesFromMesh(ConversionResult result, Mesh mesh)
        {
            // Same style extraction as PopulateStylesFromSDKResult, but it takes the mesh directly
            // instead of reading it from an SDK result.
            var styleInfos = new List<StyleInfo>();
            var indexMapping = new Google.Protobuf.Collections.MapField<ulong, ulong>();
            if (!MeshUtils.GetStylesAndIndexMapping(mesh, styleInfos, new IdSetSet(), indexMapping))
            {
                Console.Error.WriteLine($"[WARN] MeshUtils.GetStylesAndIndexMapping returned false for asset {result.AssetId}");
            }

            foreach (var si in styleInfos)
            {
                result.BodyInfoList.Add(new BodyInfoMsg
                {
                    Id = si.RenderStyleId ?? string.Empty,
                    BodyType = 1,
                    Styles =
                    {
                        new StyleInfoMsg
                        {
                            RenderStyleId = si.RenderStyleId ?? string.Empty,
                            UsedFor = (int)si.UsedFor,
                            Transparency = si.Transparency ?? 0,
                            DiffuseColorRed = si.DiffuseColor?.Red ?? 0,
                            DiffuseColorGreen = si.DiffuseColor?.Green ?? 0,
                            DiffuseColorBlue = si.DiffuseColor?.Blue ?? 0,
                            DiffuseColorAlpha = si.DiffuseColor?.Alpha ?? 0
                        }
                    }
                });
            }
        }

        private static DataFormat ConvertDataFormat(Autodesk.GeometryUtilitiesService.Grpc.DataFormat format)
        {
            // The mapping is one to one for the six known formats. Every other value, including
            // the enum's default, becomes Step.
            return format switch
            {
                Autodesk.GeometryUtilitiesService.Grpc.DataFormat.Step => DataFormat.Step,
                Autodesk.GeometryUtilitiesService.Grpc.DataFormat.Ifc => DataFormat.Ifc,
                Autodesk.GeometryUtilitiesService.Grpc.DataFormat.Obj => DataFormat.Obj,
                Autodesk.GeometryUtilitiesService.Grpc.DataFormat.Svf => DataFormat.Svf,
                Autodesk.GeometryUtilitiesService.Grpc.DataFormat.Smb => DataFormat.Smb,
                Autodesk.GeometryUtilitiesService.Grpc.DataFormat.Ttmesh => DataFormat.Ttmesh,
                _ => DataFormat.Step
            };
        }

        private static DataFormat ConvertDataFormatFromString(string format)
        {
            // The comparison ignores case: obj, Obj and OBJ all map to Obj. Unknown text becomes
            // Step, and a null argument throws.
            return format.ToUpperInvariant() switch
            {
                "STEP" => DataFormat.Step,
                "IFC" => DataFormat.Ifc,
                "OBJ" => DataFormat.Obj,
                "SVF" => DataFormat.Svf,
                "SMB" => DataFormat.Smb,
                "TTMESH" => DataFormat.Ttmesh,
                _ => DataFormat.Step
            };
        }

        private static ConversionStatus ConvertStatus(ConversionAPI.ConversionStatus status)
        {
            // Only Succeed and Failed have direct counterparts. Every other status is reported as
            // Unknown.
            return status switch
            {
                ConversionAPI.ConversionStatus.Succeed => ConversionStatus.Succeeded,
                ConversionAPI.ConversionStatus.Failed => ConversionStatus.Failed,
                _ => ConversionStatus.Unknown
            };
        }

        private static DataFormat InferSourceFormat(string filePath)
        {
            // The extension is lower-cased first: model.STEP gives .step, which maps to Step. A
            // path without an extension gives an empty string and Unknown.
            var ext = System.IO.Path.GetExtension(filePath).ToLowerInvariant();
            return ext switch
            {
                ".obj" => DataFormat.Obj,
                ".stp" or ".step" => DataFormat.Step,
                ".ifc" => DataFormat.Ifc,
                ".meshbin" => DataFormat.MeshBin,
                ".ttmesh" => DataFormat.Ttmesh,
                ".smb" => DataFormat.Smb,
                ".svf" => DataFormat.Svf,
                _ => DataFormat.Unknown
            };
        }

        private static DataFormat GetInternalTargetFormat(DataFormat sourceFormat)
        {
            // Obj and Smb map to Ttmesh, Step and Ifc map to Smb, and anything else, including
            // Unknown, maps to Ttmesh.
            return sourceFormat switch
            {
                DataFormat.Obj => DataFormat.Ttmesh,
                DataFormat.Smb => DataFormat.Ttmesh,
                DataFormat.Step or DataFormat.Ifc => DataFormat.Smb,
                _ => DataFormat.Ttmesh
            };
        }

        private static DataFormat GetOutputTargetFormat(DataFormat sourceFormat)
        {
            // Only Smb maps to Step. Ttmesh and every other format map to Obj.
            return sourceFormat switch
            {
                DataFormat.Smb => DataFormat.Step,
                DataFormat.Ttmesh => DataFormat.Obj,
                _ => DataFormat.Obj
            };
        }

        private static void PopulateBodyInfoFromTarget(AssetResultMsg msg, FileTargetSpec fileTarget, SDK.Client sdkClient)
        {
            // Both overloads pass their two body lists to the shared PopulateBodyInfo, so the
            // behavior is identical for either message type.
            PopulateBodyInfo(msg.BodyInfoList, msg.BodyInfoListFromTarget, fileTarget, sdkClient);
        }

        private static void PopulateBodyInfoFromTarget(ConversionResult msg, FileTargetSpec fileTarget, SDK.Client sdkClient)
        {
            PopulateBodyInfo(msg.BodyInfoList, msg.BodyInfoListFromTarget, fileTarget, sdkClient);
        }

        private static void PopulateBodyInfo(
            Google.Protobuf.Collections.RepeatedField<BodyInfoMsg> bodyInfoList,
            Google.Protobuf.Collections.RepeatedField<BodyInfoMsg> bodyInfoListFromTarget,
            FileTargetSpec fileTarget, SDK.Client sdkClient)
        {
            // Only an output file that exists on disk is opened. The SDK reads its bodies into the
            // target list.
            if (!string.IsNullOrEmpty(fileTarget.Path) && System.IO.File.Exists(fileTarget.Path))
            {
                try
                {
                    // Every exception from reading the file is swallowed. A failure just leaves
                    // the target list without these bodies.
                    var bodyInfos = sdkClient.GetSourceFileInfo(fileTarget.Path);
                    foreach (var bodyInfo in bodyInfos)
                    {
                        bodyInfoListFromTarget.Add(new BodyInfoMsg
                        {
                            Id = bodyInfo.BodyId ?? string.Empty,
                            BodyType = bodyInfo.Type switch
                            {
                                GuSDKBodyType.Solid => 0,
                                GuSDKBodyType.Sheet => 1,
                                _ => 2
                            }
                        });
                    }
                }
                catch { /* Body info extraction is best-effort */ }
            }

            // All target-level styles are gathered into a single BodyInfoMsg with an empty id. It
            // is added only when at least one style exists.
            if (fileTarget.Styles != null && fileTarget.Styles.Any())
            {
                // BodyType is 1 for a Ttmesh target and 0 for every other format.
                var bodyInfo = new BodyInfoMsg
                {
                    Id = string.Empty,
                    BodyType = fileTarget.TargetFormat == DataFormat.Ttmesh ? 1 : 0
                };

                foreach (var style in fileTarget.Styles)
                {
                    // A missing diffuse color defaults here to alpha 255, while the style helpers
                    // above default to 0.
                    bodyInfo.Styles.Add(new StyleInfoMsg
                    {
                        RenderStyleId = style.RenderStyleId ?? string.Empty,
                        UsedFor = (int)style.UsedFor,
                        Transparency = style.Transparency ?? 0,
                        DiffuseColorRed = style.DiffuseColor?.Red ?? 0,
                        DiffuseColorGreen = style.DiffuseColor?.Green ?? 0,
                        DiffuseColorBlue = style.DiffuseColor?.Blue ?? 0,
                        DiffuseColorAlpha = style.DiffuseColor?.Alpha ?? 255
                    });
                }

                if (fileTarget.SubEntStyles != null)
                {
                    // Only the keys are used, each becoming a style entry with that entity id and
                    // UsedFor 1. The values are not read.
                    foreach (var kvp in fileTarget.SubEntStyles)
                    {
                        bodyInfo.Styles.Add(new StyleInfoMsg
                        {
                            EntityId = kvp.Key ?? string.Empty,
                            UsedFor = 1
                        });
                    }
                }

                // Goes to the source-side list, next to no body entries from the target file.
                bodyInfoList.Add(bodyInfo);
            }
        }

        /// <summary>
        /// Forwards to MeshHelpers. Used by BuildSDKAssetInfos when MeshData carries a payload.
        /// </summary>
        private static Mesh ReconstructMesh(MeshDataMsg md) => MeshHelpers.ReconstructMesh(md);
        #endregion
    }
}
