/*
 * Turns a batch of gRPC asset messages into one SDK GeometriesToInternal call and maps the SDK's
 * answers back to one AssetResultMsg per input asset, in input order. Assets carrying a mesh
 * payload are rebuilt as Mesh geometry, and all other assets are sent by file path. The SDK call
 * runs on its own large-stack thread, and the caller blocks until it finishes. Each returned
 * result is matched to its input slot by Id. Mesh results are delivered as a PolygonMesh proto
 * that wraps the .ttmesh file bytes together with the style data that StyleHelpers first writes
 * onto the message. Any slot left without a result is filled with a failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.GeometryUtilitiesService.Grpc;
using Autodesk.DataExchange.Geometry.Proto;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.SDK;
using Autodesk.GeometryUtilitiesService.Services.Helpers;
using Google.Protobuf;
using Microsoft.Extensions.Logging;

namespace Autodesk.GeometryUtilitiesService.Services.Handlers;

/// <summary>
/// Translates batches of tessellated or file-based input to internal format through the SDK client.
/// </summary>
internal sealed class GeometryTranslationHandler
{
    /// <summary>
    /// Used twice per batch: ConversionHelpers.Configure sets it up with the context, then
    /// GeometriesToInternal runs on the worker thread.
    /// </summary>
    private readonly Client _sdkClient;
    private readonly ILogger _logger;

    public GeometryTranslationHandler(Client sdkClient, ILogger logger)
    {
        _sdkClient = sdkClient;
        _logger = logger;
    }

    /// <summary>
    /// Translate a batch of asset messages to internal format using a single SDK session.
    /// Each asset's payload is either a mesh blob or a file path.
    /// All assets in a single batch have already been grouped by translation settings.
    /// </summary>
    public AssetResultMsg[] ProcessBatch(
        Google.Protobuf.Collections.RepeatedField<AssetInfoMsg> assets,
        ConversionContext context,
        CancellationToken ct)
    {
        // Build AssetInfo list: mesh-blob assets produce Mesh geometry;
        // other assets produce AssetInfo with Path.
        var sdkAssets = new List<AssetInfo>(assets.Count);
        // Keeps the input meshes by Id so that post-processing can fall back to the mesh that was
        // sent in when the SDK returns no Mesh geometry. Its count also gives the mesh/file split
        // that is logged. With duplicate Ids, the later mesh replaces the earlier one.
        var meshByAssetId = new Dictionary<string, Mesh>();

        for (int i = 0; i < assets.Count; i++)
        {
            var m = assets[i];
            // A null Id becomes the empty string, and that same form is the key in both
            // dictionaries and in the SDK result lookup.
            var assetId = m.Id ?? string.Empty;
            var sdkAsset = new AssetInfo
            {
                Id = assetId,
                DisplayAngleUnits = m.DisplayAngleUnits,
                DisplayLengthUnits = m.DisplayLengthUnits,
                LengthUnits = m.LengthUnits
            };

            // A usable mesh payload wins over FilePath: when both are present, the path is not
            // sent.
            if (m.MeshData != null && MeshHelpers.HasMeshPayload(m.MeshData))
            {
                var mesh = MeshHelpers.ReconstructMesh(m.MeshData);
                sdkAsset.Geometry = mesh;
                meshByAssetId[assetId] = mesh;
            }
            else
            {
                sdkAsset.Path = m.FilePath ?? string.Empty;
            }

            sdkAssets.Add(sdkAsset);
        }

        var logFile = context?.LogFilePath;
        // Writes each message to the logger and, when the context names a log file, also appends a
        // timestamped line to that file. Any failure to write the file is swallowed, so logging
        // can never abort the batch.
        void Log(string message)
        {
            _logger.LogInformation(message);
            if (!string.IsNullOrEmpty(logFile))
            {
                try { File.AppendAllText(logFile, $"[{DateTime.Now:M/d/yyyy h:mm:ss tt}] [Info] [Handler] {message}\n"); }
                catch { }
            }
        }

        Log($"GeometriesToInternal: {sdkAssets.Count} assets ({meshByAssetId.Count} mesh, {sdkAssets.Count - meshByAssetId.Count} file)");

        var timer = Stopwatch.StartNew();

        // Ensure output directory exists — fail fast if the caller didn't configure the client.
        var outputDir = context?.OutputDirectory;
        // Checked before any SDK work, so a missing output directory fails the whole batch with an
        // exception rather than giving per-asset errors.
        if (string.IsNullOrEmpty(outputDir))
        {
            throw new InvalidOperationException(
                "GeometriesToInternal: context.OutputDirectory must be set by the SDK Client.");
        }
        Directory.CreateDirectory(outputDir);

        Log($"[Timing] Reconstruct+classify: {timer.ElapsedMilliseconds}ms");

        var finalResults = new AssetResultMsg[assets.Count];
        // Maps each Id to its input position. With duplicate Ids the last position wins, so the
        // earlier slot gets no SDK result and ends up as the "Not returned by GUSDK" placeholder.
        var finalResultIndexById = new Dictionary<string, int>(assets.Count);
        for (int i = 0; i < assets.Count; i++)
            finalResultIndexById[assets[i].Id ?? string.Empty] = i;

        // --- SDK translation on a dedicated thread ---
        ConversionHelpers.Configure(_sdkClient, context);
        timer.Restart();
        List<AssetInfo>? sdkResults = null;
        Exception? sdkException = null;
        // Runs the SDK call on a new thread with a 64 MB stack. Because Join blocks right after
        // Start, the call stays synchronous for the caller. The results and any exception travel
        // back through the captured locals, which are read only after Join returns.
        var sdkThread = new Thread(() =>
        {
            try { sdkResults = _sdkClient.GeometriesToInternal(sdkAssets).ToList(); }
            catch (Exception ex) { sdkException = ex; }
        }, maxStackSize: 64 * 1024 * 1024)
        {
            IsBackground = true,
            Name = "GUSDKTranslation"
        };
        sdkThread.Start();
        sdkThread.Join();
        // Rethrows the SDK's exception on the calling thread and keeps its original stack trace.
        if (sdkException != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(sdkException).Throw();

        // Cancellation is checked only after the SDK call has returned, so a cancelled request
        // still waits for the whole translation to finish.
        ct.ThrowIfCancellationRequested();

        Log($"[Timing] SDKClient.GeometriesToInternal: {timer.ElapsedMilliseconds}ms for {sdkAssets.Count} assets");
        timer.Restart();

        // --- Post-processing ---
        foreach (var sdkResult in sdkResults!)
        {
            var sdkId = sdkResult.Id ?? string.Empty;
            // SDK results whose Id matches no input asset are dropped.
            if (!finalResultIndexById.TryGetValue(sdkId, out var index))
                continue;

            var msg = new AssetResultMsg { Id = sdkId };

            // Mesh result: geometry returned by the SDK, otherwise the mesh that was sent in.
            Mesh? resultMesh;
            // Geometry returned by the SDK is preferred. The input mesh is used only when the
            // result carries no Mesh.
            if (sdkResult.Geometry is Mesh geometryMesh)
                resultMesh = geometryMesh;
            else if (meshByAssetId.TryGetValue(sdkId, out var originalMesh))
                resultMesh = originalMesh;
            else
                resultMesh = null;

            if (resultMesh != null)
            {
                // Mesh result — deliver via WrappedGeometryBytes (PolygonMesh proto with the .ttmesh inside)
                // and report the .ttmesh file's path in output_path.
                var outputPath = sdkResult.OutputPath ?? string.Empty;
                // A mesh result can succeed only if the SDK's OutputPath names a file that exists.
                // The path is reported even when the result fails.
                var fileExists = !string.IsNullOrEmpty(outputPath) && File.Exists(outputPath);
                msg.IsMesh = true;
                msg.OutputPath = outputPath;
                if (!fileExists)
                {
                    msg.Success = false;
                    msg.ErrorMessage = string.IsNullOrEmpty(outputPath)
                        ? $"Mesh {sdkId}: GUSDK did not produce an output file (OutputPath empty)"
                        : $"Mesh {sdkId}: ttmesh file not found at '{outputPath}'";
                    Log(msg.ErrorMessage);
                }
                else
                {
                    // Must run before BuildPolygonMeshProto, because that method reads
                    // PolygonStylesBytes and PolygonStyleIndex from this message.
                    StyleHelpers.PopulateStylesFromMesh(msg, resultMesh);
                    try
                    {
                        var ttmeshBytes = File.ReadAllBytes(outputPath);
                        msg.WrappedGeometryBytes = BuildPolygonMeshProto(ttmeshBytes, msg);
                        msg.Success = msg.WrappedGeometryBytes != null && msg.WrappedGeometryBytes.Length > 0;
                        if (!msg.Success)
                        {
                            msg.ErrorMessage = $"Mesh {sdkId}: BuildPolygonMeshProto returned empty bytes";
                        }
                    }
                    catch (Exception ex)
                    {
                        msg.Success = false;
                        msg.ErrorMessage = $"Mesh {sdkId}: failed to build WrappedGeometryBytes: {ex.Message}";
                        Log(msg.ErrorMessage);
                    }
                }
                Log($"Mesh {sdkId}: success={msg.Success}, wrappedBytes={msg.WrappedGeometryBytes?.Length ?? 0}");
            }
            else if (sdkResult.IsSuccessfullyTranslated &&
                     !string.IsNullOrEmpty(sdkResult.OutputPath) &&
                     File.Exists(sdkResult.OutputPath))
            {
                // A file result succeeds only when the SDK reports success and its output file
                // exists on disk.
                msg.Success = true;
                msg.OutputPath = sdkResult.OutputPath;
                StyleHelpers.PopulateBodyInfoFromSDKResult(msg, sdkResult);
                StyleHelpers.PopulateStylesFromSDKResult(msg, sdkResult);
            }
            else
            {
                // Every other case fails with the SDK's error text. If the SDK says it succeeded
                // but the output file is missing, that text may be empty.
                msg.Success = false;
                msg.ErrorMessage = sdkResult.TranslationErrorMessage ?? string.Empty;
            }
            finalResults[index] = msg;
        }
        Log($"[Timing] Post-process: {timer.ElapsedMilliseconds}ms for {sdkAssets.Count} assets");

        for (int i = 0; i < finalResults.Length; i++)
        {
            // Fills each slot that got no matching SDK result, so the array always has one entry
            // per input asset.
            finalResults[i] ??= new AssetResultMsg
            {
                Id = assets[i].Id ?? string.Empty,
                Success = false,
                ErrorMessage = "Not returned by GUSDK"
            };
        }

        var succeeded = finalResults.Count(r => r.Success);
        _logger.LogInformation("GeometriesToInternal: {Succeeded}/{Total} succeeded", succeeded, finalResults.Length);
        return finalResults;
    }

    /// <summary>
    /// Wrap GUSDK .ttmesh bytes + styling metadata into a PolygonMesh proto.
    /// </summary>
    private static ByteString BuildPolygonMeshProto(byte[] ttmeshBytes, AssetResultMsg msg)
    {
        // Packs the .ttmesh bytes into a PolygonMesh with all three tolerances fixed at -1.0 and
        // counter-clockwise orientation.
        var polygonMesh = new PolygonMesh
        {
            AngularTolerance = -1.0,
            LinearTolerance = -1.0,
            ParaTolerance = -1.0,
            Orientation = MeshOrientation.CounterClockwise,
            Tritonmesh = ByteString.CopyFrom(ttmeshBytes)
        };

        // PolygonStylesBytes holds an IdSetSet, so it parses directly into the polygon_styles field.
        if (msg.PolygonStylesBytes != null && !msg.PolygonStylesBytes.IsEmpty)
        {
            // Present only when AppendMeshStylesDirect found id sets. Otherwise PolygonStyles
            // stays unset.
            polygonMesh.PolygonStyles = IdSetSet.Parser.ParseFrom(msg.PolygonStylesBytes);
        }

        // Copies the face-to-style index map that AppendMeshStylesDirect stored on the message.
        polygonMesh.PolygonStyleIndex.Add(msg.PolygonStyleIndex);

        // Returns the serialized PolygonMesh, which the caller stores as WrappedGeometryBytes.
        return ByteString.CopyFrom(polygonMesh.ToByteArray());
    }
}
