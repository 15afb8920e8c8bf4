/*
 * Converts batches of geometry requests, either between in-memory Mesh or Body objects and files,
 * or from one file format to another through an external translator run, and returns one result
 * spec for each request. ConvertAssets is the entry point. It can start a cancellation monitor,
 * then converts the work bucket by bucket in parallel or one conversion at a time, and it shares
 * the translationsFinished flag with that monitor. ConvertGeometryAssets chooses between the
 * in-memory batch helpers and a single translator run, whose JSON info string is then read by the
 * BodyInfo and ErrorInfo helpers to fill in each target. The two-step helpers pass through
 * intermediate TTMESH or SMB files in a temporary folder and delete them afterwards. Most helpers
 * catch and log errors and leave the affected targets Failed, while the public entry points wrap
 * errors in GeometryConversionException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Autodesk.DesignTranslator;
using Autodesk.GeometryUtilities.BRepAPI;
using Autodesk.GeometryUtilities;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Resources;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.NativeInterop;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;


namespace Autodesk.GeometryUtilities.ConversionAPI.Internal
{
    /// <summary>
    /// All members are static and the class has no fields, so the only state is in the FullContext
    /// and spec objects passed in. Several methods change those objects: source styles and body
    /// lists, and target statuses, paths and geometry.
    /// </summary>
    internal class GeometryConverter
    {
        /// <summary>
        /// Converts a list of formats from one type to the other, including both connected and disconnected
        /// formats.
        /// </summary>
        public static IEnumerable<TargetSpec> ConvertAssets(FullContext context, IEnumerable<AssetConversionSpec> conversions, bool fileInfoOnly = false, bool getStylesFromSource = true)
        {
            // Collects results in the order they finish. In the parallel path each bucket appends
            // its whole list under the lock, so the order across buckets depends on scheduling and
            // need not match the input order.
            List<TargetSpec> targets = new List<TargetSpec>();
            
            
            // The lambda below captures this local, so C# moves it into a shared closure object.
            // Passing it by ref lets MonitorTranslation poll the same storage that this method
            // later sets to true. Without that, the monitor would never see the batch end.
            bool translationsFinished = false;
            Task monitorTranslationThread = null;
            // The monitor starts only when a token source exists. Otherwise
            // monitorTranslationThread stays null, which the ?. waits further down allow for.
            if (context.CancellationTokenSource != null)
            {
                monitorTranslationThread = Task.Run(() => MonitorTranslation(context, conversions, ref translationsFinished));
            }


            if (context.RunInParallel == true)
            {
                object sync = new ();
                var bucket = new AssetBuckets(conversions);
                // Uses seven eighths of the logical processors, rounded down, and at least one.
                // For example, 8 processors give 56 / 8 = 7 workers, and 1 processor gives 7 / 8 =
                // 0, which Math.Max raises to 1.
                var parallelOptions = new ParallelOptions
                {
                    MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount * 7 / 8),
                    CancellationToken = context.CancellationTokenSource?.Token ?? CancellationToken.None
                };
                
                try
                {
                    // A token that is already cancelled ends the batch before any bucket starts.
                    // The OperationCanceledException thrown here goes to the catch below, as any
                    // other failure would.
                    if (context.CancellationTokenSource != null && context.CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }
                    // Parallel.ForEach stops starting new buckets once the token is cancelled and
                    // then throws. That exception, and any exception from a bucket, leaves through
                    // the shared catch, so a single failing bucket fails the whole batch.
                    Parallel.ForEach(bucket, parallelOptions, conversionsPerFormat =>
                    {
                        // Check cancellation before processing each format group
                        parallelOptions.CancellationToken.ThrowIfCancellationRequested();
                        
                        if (conversionsPerFormat.Count > 0)
                        {
                            // Runs before conversion so that Styles and PolygonStyleIndex are
                            // already set on the bucket's FileSourceSpec objects when
                            // ConvertFileToMeshBatch and the style extraction further down read
                            // them.
                            if (context.InterpretTTMeshVertexColors == true)
                            {
                                GetStylesAndMapForTtmeshFilesBatch(context, conversionsPerFormat);
                            }
                            List<TargetSpec> partialTargets = new List<TargetSpec>();
                            // A bucket without duplicates goes to ConvertGeometryAssets as one
                            // batch, which can mean a single translator run. A bucket with
                            // duplicates is converted one request at a time through
                            // ConvertGeometryAsset. That call also turns a missing result into a
                            // Failed target, so each conversion still adds exactly one entry.
                            if (!conversionsPerFormat.ContainsDuplicates)
                            {
                                partialTargets.AddRange(ConvertGeometryAssets(context, conversionsPerFormat, fileInfoOnly));
                            }
                            else
                            {
                                foreach (AssetConversionSpec conversion in conversionsPerFormat)
                                {
                                    partialTargets.Add(ConvertGeometryAsset(context, conversion, fileInfoOnly));
                                }
                            }

                            // if requested, get styles info from source file (individually processed files)
                            if (getStylesFromSource == true)
                            {
                                // Only FileTargetSpec results get styles. File sources take them
                                // from their bodies. In-memory mesh sources take them from the
                                // mesh, and only while Styles is still null, so styles already
                                // present on the target are not read again.
                                foreach (TargetSpec target in partialTargets)
                                {
                                    if (target is FileTargetSpec fileTarget)
                                    {
                                        // The cast holds because every target here was built from
                                        // one of this bucket's AssetConversionSpec objects, either
                                        // by the batch helpers or by the Failed fallback in
                                        // ConvertGeometryAsset.
                                        AssetConversionSpec spec = (AssetConversionSpec)target.ConversionSpec;
                                        if (spec.Source is FileSourceSpec fileSpec)
                                        {
                                            fileTarget.ExtractStylesFromBodies(fileSpec);
                                        }
                                        else if (spec.Source is GeometrySourceSpec geometrySpec)
                                        {
                                            if (geometrySpec.GeometryData is Mesh mesh && fileTarget.Styles == null)
                                            {
                                                fileTarget.ExtractStylesFromMesh(mesh);
                                            }
                                        }
                                    }
                                }
                            }

                            // Lock only once per bucket when adding the entire list
                            lock (sync)
                            {
                                targets.AddRange(partialTargets);
                            }
                        }
                    });
                }
                catch (Exception e) // this should pick up all OperationCanceledExceptions from subtranslations
                {
                    // All failures, cancellation included, end here. CancelAll is called, the
                    // error is logged, and the flag is set so that the monitor can leave its loop.
                    // The wait then lets a monitor that saw the cancelled token finish deleting
                    // partial outputs before the wrapped exception leaves this method.
                    ProcessManager.CancelAll();
                    context.Logger.Log(Logger.Level.Error, string.Format(LogMessages.GeometryExchangeUnexpectedErrorLog, e));
                    translationsFinished = true;
                    monitorTranslationThread?.Wait();
                    throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError, e);
                }
            }
            else // Not running in parallel
            {
                try
                {
                    if (context.CancellationTokenSource != null && context.CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }

                    // In the sequential path, styles are read for the whole input at once, before
                    // any conversion, rather than per bucket.
                    if (context.InterpretTTMeshVertexColors == true)
                    {
                        GetStylesAndMapForTtmeshFilesBatch(context, conversions.ToList());
                    }   
                    // Each conversion runs on its own through ConvertGeometryAsset, so file
                    // conversions get one translator run apiece and the results keep the input
                    // order. Unlike the parallel path, only file sources get style extraction
                    // here.
                    foreach (AssetConversionSpec conversion in conversions)
                    {
                        TargetSpec targetSpec = ConvertGeometryAsset(context, conversion, fileInfoOnly);
                        // if requested, get styles info from source file
                        if (getStylesFromSource == true)
                        {
                            if (conversion.Source is FileSourceSpec fileSpec)
                            {
                                if (targetSpec is FileTargetSpec fileTarget)
                                {
                                    fileTarget.ExtractStylesFromBodies(fileSpec);
                                }
                            }
                        }

                        targets.Add(targetSpec);
                    }
                }
                catch (Exception e) // this should pick up all OperationCanceledExceptions from subtranslations
                {
                    // Same failure handling as the parallel path: stop processes, log, release and
                    // wait for the monitor, then rethrow wrapped with the original exception as
                    // the inner exception.
                    ProcessManager.CancelAll();
                    context.Logger.Log(Logger.Level.Error, string.Format(LogMessages.GeometryExchangeUnexpectedErrorLog, e));
                    translationsFinished = true;
                    monitorTranslationThread?.Wait();
                    throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError, e);
                }
                
            }
            // The catches above do the same before they throw, so no monitor outlives the batch.
            translationsFinished = true;
            monitorTranslationThread?.Wait();
            return targets;
        }
        

        /// <summary>
        /// Converts a single format from one type to another (geometry-only formats).
        /// </summary>
        public static TargetSpec ConvertGeometryAsset(FullContext context, AssetConversionSpec conversion, bool fileInfoOnly = false)
        {
            // Wraps the single request in a one-item list so that it goes through the same routing
            // as a batch.
            var result = ConvertGeometryAssets(context, new List<AssetConversionSpec>(){conversion}, fileInfoOnly);

            // Any count other than one becomes a single Failed target. For example, a source whose
            // format is DataFormat.NA gives an empty list from ConvertGeometryAssets, and the
            // caller still gets one Failed result for that request.
            if (result.Count() != 1)
            {
                return new FileTargetSpec(conversion, context) { Status = ConversionStatus.Failed };
            }
            return result.ElementAt(0);
        }
        /// <summary>
        /// Routes a list of conversions. In-memory geometry goes to ConvertInMemoryGeometry.
        /// Otherwise one translator run is made for the whole list and its JSON report is spread
        /// back over one FileTargetSpec per conversion.
        /// </summary>
        public static IEnumerable<TargetSpec> ConvertGeometryAssets(FullContext context, List<AssetConversionSpec> conversions, bool fileInfoOnly)
        {
            List<TargetSpec> targets = new List<TargetSpec>();
            // Only the first element decides the route, so the list is expected to be all
            // in-memory geometry conversions or all translator conversions. A mixed list follows
            // its first element's route.
            if (conversions.Count > 0 && conversions[0].IsGeometryConversion)
            {
                targets = ConvertInMemoryGeometry(context, conversions);
            }
            else
            {
                if (conversions.Count == 0)
                {
                    return targets;
                }

                // The translator path also takes its source format from the first element.
                // DataFormat.NA gives an empty result, which callers such as ConvertGeometryAsset
                // turn into Failed.
                DataFormat sourceFormat = conversions[0].Source.SourceFormat;
                if (sourceFormat == DataFormat.NA)
                {
                    return targets;
                }

                try
                {
                    // One ConverterOptions object covers every conversion in the list, so the
                    // translator runs once for the whole batch.
                    var converterOptions = new ConverterOptions(context, conversions);
                    // Summary is the normal info level. OnlyFileInfo is used when the caller asks
                    // only for file information.
                    Translator.FileInfoSettingOption fileInfoOption = Translator.FileInfoSettingOption.Summary;
                    if (fileInfoOnly)
                    {
                        fileInfoOption = Translator.FileInfoSettingOption.OnlyFileInfo;                    
                    }
                    string infoString = null;
                    // infoString is passed by ref and is set to at least "{}" even when the run
                    // fails. A failed run is turned into an exception here, so no partial targets
                    // are returned from this call.
                    var success = RunDesignTranslator(context, converterOptions, fileInfoOption, ref infoString);
                    if (!success)
                    {
                        throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError);
                    }

                    // Parsing "{}" gives an object with no values, which skips the per-target JSON
                    // reading below. A non-JSON string makes Parse throw, and that exception is
                    // wrapped by the general catch.
                    var fileInfoObj = JObject.Parse(infoString);

                    foreach (var assetConversion in conversions)
                    {
                        FileTargetSpec targetSpec = new FileTargetSpec(assetConversion, context);
                        // When the report has no values, the target keeps the status its
                        // constructor gives it and gets no body or error information.
                        if (fileInfoObj.HasValues)
                        {
                            string identifier = null;
                            // The identifier is the key under which the translator reports errors
                            // for this source. A file source uses its path and a multi-source uses
                            // its temporary JSON file path. Other source kinds get no body or
                            // error information.
                            if (assetConversion.Source is FileSourceSpec fileSource)
                            {
                                identifier = fileSource.Path;
                            }
                            else if (assetConversion.Source is MultiSourceSpec multiSource)
                            {
                                identifier = multiSource.TempJSONFilePath;
                            }

                            if (identifier != null)
                            {
                                // Body information comes first, then the error check, which can
                                // only change the status to Failed.
                                BodyInfoFromJSON(context, assetConversion, targetSpec, fileInfoObj);
                                ErrorInfoFromJSON(targetSpec, identifier, fileInfoObj);
                            }
                        }

                        targets.Add(targetSpec);
                    }
                }
                catch (GeneralException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError, e);
                }
            }
            return targets;
        }
        
        /// <summary>
        /// Monitors translation for cancellations. 
        /// When running in parallel, use a separate thread (task) to monitor cancellation.
        /// </summary>
        private static void MonitorTranslation(FullContext context, IEnumerable<AssetConversionSpec> conversions, ref bool translationsFinished)
        {
            // Falls back to CancellationToken.None, which is never cancelled. The loop then ends
            // only when translationsFinished turns true.
            var token = context.CancellationTokenSource?.Token ?? CancellationToken.None;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // If the batch finishes first, the method returns without cleanup, so
                    // completed outputs are kept.
                    if (translationsFinished)
                    {
                        // if for some reason we get here before CancellationTokenSource is disposed, return without deleting output files
                        return;
                    }
                    // Polls the flag every 100 ms. WaitOne also returns as soon as the token is
                    // cancelled, so cleanup starts without waiting out the interval.
                    token.WaitHandle.WaitOne(100);
                }

                // Token cancelled, cleanup output files
                context.Logger.Log(Logger.Level.Info, LogMessages.GeometryExchangeCancelRequested);
                // Stops running processes before deleting files, so that no deleted output is
                // written again by a translator still running.
                ProcessManager.CancelAll();

                // Removes partial outputs by name pattern. For example, OutputFile "part.step"
                // gives partialName "part", and the search pattern becomes "part*" followed by the
                // target format's suffix in the output directory.
                foreach (AssetConversionSpec conversion in conversions)
                {
                    int ind = conversion.OutputFile.LastIndexOf('.');
                    string partialName = conversion.OutputFile.Substring(0, ind);

                    var files = Directory.GetFiles(context.OutputDirectory, $"{partialName}*{conversion.TargetFormat.FileSuffixFromFormat()}");
                    foreach (var file in files)
                    {
                        try
                        {
                            // The existence check and the try around each file let files that have
                            // disappeared, or that cannot be deleted, be logged while the
                            // remaining files are still handled.
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                        }
                        catch (Exception e)
                        {
                            // Log but don't throw—cancellation cleanup is best-effort
                            context.Logger.Log(Logger.Level.Warning, string.Format(LogMessages.GeometryExchangeFailedFileDeletion, file, e));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catch exceptions in cleanup thread to prevent unhandled exceptions
                context.Logger.Log(Logger.Level.Warning, string.Format(LogMessages.GeometryExchangeFailedCancellationCleanup, e));
            }
            finally
            {
                // CTS lifetime is owned by the caller. Disposing here can cause
                // ObjectDisposedException during cancellation callback processing.
            }
        }
        
        /// <summary>
        /// Converts a list of exchanges from one type to another.
        /// </summary>
        internal static IEnumerable<TargetSpec> ConvertExchanges(FullContext context, IEnumerable<ExchangeConversionSpec> conversions)
        {
            // Converts each exchange in turn, in order, each with its own translator run. An
            // exception from any one of them ends the loop.
            List<TargetSpec> targets = new List<TargetSpec>();
            foreach (ExchangeConversionSpec conversion in conversions)
            {
                var target = ConvertExchange(context, conversion);
                // Null results are left out, so the returned list can be shorter than the input.
                if (target != null)
                {
                    targets.Add(target);
                }
            }
            return targets;
        }
        /// <summary>
        /// Converts a single exchange from one type to another.
        /// </summary>
        internal static TargetSpec ConvertExchange(FullContext context, ExchangeConversionSpec conversion)
        {
            try
            {
                // The translator's info output is written into computedXde, which is "{}" if the
                // run gave nothing.
                var converterOptions = new ConverterOptions(context, conversion);
                string computedXde = string.Empty;
                bool success = RunDesignTranslator(context, converterOptions, default, ref computedXde);
                // The status comes straight from whether RunDesignTranslator completed.
                // ErrorInfoFromExchange can then still set it to Failed based on the output
                // string.
                FileTargetSpec targetSpec = new FileTargetSpec(conversion, context)
                {
                    Status = success ? ConversionStatus.Succeeded : ConversionStatus.Failed,
                };
                
                ErrorInfoFromExchange(targetSpec, conversion.Exchange, computedXde);
                return targetSpec;
            }
            catch (Exception e)
            {
                // Logs the generic message without the exception details. Those travel as the
                // inner exception of the GeometryConversionException.
                context.Logger.Log(Logger.Level.Error, LogMessages.GeometryExchangeUnexpectedError);
                throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError, e);
            }
        }

        /// <summary>
        /// Converts geometry from one type to another.
        /// </summary>
        private static List<TargetSpec> ConvertInMemoryGeometry(FullContext context, List<AssetConversionSpec> conversions)
        {
            // Splits the list into in-memory sources and file sources, then sends each group to a
            // batch helper.
            List<TargetSpec> targets = new List<TargetSpec>();
            var geometryConversions = new List<AssetConversionSpec>();
            var nonGeometryConversions = new List<AssetConversionSpec>();
            foreach (var conversion in conversions)
            {
                if (conversion.Source is GeometrySourceSpec)
                {
                    geometryConversions.Add(conversion);
                }
                else
                {
                    nonGeometryConversions.Add(conversion);
                }
            }

            // The first in-memory conversion decides the route for its whole group. Mesh to TTMESH
            // and Body to SMB are written directly. A Mesh or Body going to any other format is
            // written to an intermediate file first and then translated. Geometry that is neither
            // a Mesh nor a Body matches no branch and produces no targets.
            if (geometryConversions.Count > 0)
            {
                if (geometryConversions[0].Source is GeometrySourceSpec mSource && mSource.GeometryData is Mesh && geometryConversions[0].TargetFormat == DataFormat.TTMESH)
                {
                    targets.AddRange(ConvertMeshToFileBatch(context, geometryConversions));
                }
                else if (geometryConversions[0].Source is GeometrySourceSpec bSource && bSource.GeometryData is Body && geometryConversions[0].TargetFormat == DataFormat.SMB)
                {
                    targets.AddRange(ConvertBRepToFileBatch(context, geometryConversions));
                }
                else if (geometryConversions[0].Source is GeometrySourceSpec mSource2 && mSource2.GeometryData is Mesh)
                {
                    targets.AddRange(ConvertMeshToFileTwoStepBatch(context, geometryConversions));
                }
                else if (geometryConversions[0].Source is GeometrySourceSpec bSource2 && bSource2.GeometryData is Body)
                {
                    targets.AddRange(ConvertBRepToFileTwoStepBatch(context, geometryConversions));
                }
            }

            if (nonGeometryConversions.Count > 0)
            {
                // The same first-element rule applies to file sources. TTMESH or SMB files become
                // Meshes, and SMB files become BRep bodies, by direct reads. Any other source
                // format goes through the translator to an intermediate file and is then read
                // back.
                if (nonGeometryConversions[0].TargetFormat == DataFormat.Mesh && (nonGeometryConversions[0].Source.SourceFormat == DataFormat.TTMESH || nonGeometryConversions[0].Source.SourceFormat == DataFormat.SMB))
                {
                    targets.AddRange(ConvertFileToMeshBatch(context, nonGeometryConversions));
                }
                else if (nonGeometryConversions[0].TargetFormat == DataFormat.BRep && nonGeometryConversions[0].Source.SourceFormat == DataFormat.SMB)
                {
                    targets.AddRange(ConvertFileToBRepBatch(context, nonGeometryConversions));
                }
                else if (nonGeometryConversions[0].TargetFormat == DataFormat.Mesh)
                {
                    targets.AddRange(ConvertFileToMeshTwoStepBatch(context, nonGeometryConversions));
                }
                else if (nonGeometryConversions[0].TargetFormat == DataFormat.BRep)
                {
                    targets.AddRange(ConvertFileToBRepTwoStepBatch(context, nonGeometryConversions));
                }
            }

            // All in-memory results come before all file-source results, so the order can differ
            // from the input order.
            return targets;
        }
        
        /// <summary>
        /// Converts multiple Mesh geometries to TTMESH files in a single batch call.
        /// </summary>
        private static List<TargetSpec> ConvertMeshToFileBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            // Every conversion gets a target that starts as Failed, so requests that are not Mesh
            // sources stay Failed and still take their place in the output.
            int batchSize = conversions.Count;
            List<TargetSpec> targets = new List<TargetSpec>(batchSize);
            
            // Collect meshes and output file paths
            List<(Mesh mesh, string outputPath)> meshOutputPairs = new List<(Mesh, string)>(batchSize);
            // validTargets and meshOutputPairs are filled together, so the same index points to a
            // mesh and to its target in the loop after the write.
            List<FileTargetSpec> validTargets = new List<FileTargetSpec>(batchSize);
            
            // First pass: validate and prepare all outputs
            foreach (var conversion in conversions)
            {
                FileTargetSpec targetSpec = new FileTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed
                };
                targets.Add(targetSpec);
                
                if (conversion.Source is GeometrySourceSpec geomSource && geomSource.GeometryData is Mesh mesh)
                {
                    meshOutputPairs.Add((mesh, targetSpec.Path));
                    validTargets.Add(targetSpec);
                }
            }
            
            // Second pass: write all meshes in a single batch call
            if (meshOutputPairs.Count > 0)
            {
                try
                {
                    // A single call writes every mesh to its target path. The result is all or
                    // nothing: any exception leaves every target Failed, while success marks every
                    // collected target Succeeded.
                    MeshIO.WriteToDirectArrays(meshOutputPairs, 1);
                    
                    // Mark all as succeeded and extract styles
                    for (int i = 0; i < meshOutputPairs.Count; i++)
                    {
                        var targetSpec = validTargets[i];
                        targetSpec.ExtractStylesFromMesh(meshOutputPairs[i].mesh);
                        targetSpec.Status = ConversionStatus.Succeeded;
                    }
                }
                catch (Exception ex)
                {
                    context.Logger.Log(Logger.Level.Error, $"Failed to write Mesh to file: {ex.Message}");
                }
            }
            
            return targets;
        }
        
        /// <summary>
        /// Converts multiple Mesh geometries to target formats via intermediate TTMESH files in batch.
        /// </summary>
        private static List<TargetSpec> ConvertMeshToFileTwoStepBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            List<TargetSpec> targets = new List<TargetSpec>();
            
            // First pass: Collect meshes and their intermediate TTMESH paths
            var meshOutputsList = new List<(Mesh mesh, string outputPath, AssetConversionSpec originalConversion)>();
            // Only the folder name is chosen here. The folder is created just before the write,
            // and the finally block below removes it.
            string intermediateFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            
            foreach (var conversion in conversions)
            {
                FileTargetSpec targetSpec = new FileTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed,
                };
                targets.Add(targetSpec);
                
                if (conversion.Source is GeometrySourceSpec geomSource && geomSource.GeometryData is Mesh mesh)
                {
                    // The intermediate file takes the output stem, e.g. "part.step" gives
                    // "part.ttmesh", in a folder of its own, so that it is neither an output
                    // nor another conversion's intermediate file.
                    string intermediateTtmeshPath = Path.Combine(intermediateFolder, Path.GetFileNameWithoutExtension(conversion.OutputFile) + ".ttmesh");
                    meshOutputsList.Add((mesh, intermediateTtmeshPath, conversion));
                }
            }
            
            // When no input is a Mesh, the method returns before creating any folder, and every
            // target stays Failed.
            if (meshOutputsList.Count == 0)
            {
                return targets;
            }
            
            // Write to TTMESH batch
            List<AssetConversionSpec> intermediateConversions = new List<AssetConversionSpec>();
            Dictionary<AssetConversionSpec, (AssetConversionSpec originalConversion, Mesh mesh)> conversionMap = new Dictionary<AssetConversionSpec, (AssetConversionSpec, Mesh)>();
            
            try
            {
                // Write all Meshes to intermediate TTMESH files in one call
                Directory.CreateDirectory(intermediateFolder);
                // Writes every intermediate TTMESH file in one call, after which the translator
                // reads them as ordinary file sources.
                MeshIO.WriteTo(meshOutputsList.Select(x => (x.mesh, x.outputPath)).ToList());
                
                // Build intermediate conversions for the DesignTranslator call (multi-source conversion)
                foreach (var (mesh, intermediateTtmeshPath, originalConversion) in meshOutputsList)
                {
                    // Each scratch conversion keeps the original target format but reads the
                    // intermediate file. conversionMap links it back to the caller's conversion
                    // and the source mesh.
                    var intermediateConversion = new AssetConversionSpec
                    {
                        Source = new FileSourceSpec { Path = intermediateTtmeshPath },
                        TargetFormat = originalConversion.TargetFormat
                    };
                    intermediateConversions.Add(intermediateConversion);
                    conversionMap[intermediateConversion] = (originalConversion, mesh);
                }
                
                // Convert all TTMESH files to target formats in single multi-source DesignTranslator call
                var converterOptions = new ConverterOptions(context, intermediateConversions);
                string infoString = null;
                // One translator run handles all the intermediate files. A failure throws, is
                // logged by the catch below, and leaves every target Failed.
                var success = RunDesignTranslator(context, converterOptions, Translator.FileInfoSettingOption.Summary, ref infoString);
                
                if (!success)
                {
                    throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError);
                }
                
                // Process results for all conversions
                var fileInfoObj = JObject.Parse(infoString);
                
                foreach (var intermediateConversion in intermediateConversions)
                {
                    if (conversionMap.TryGetValue(intermediateConversion, out var mapping))
                    {
                        // Find the target spec of the original conversion
                        var targetSpec = (FileTargetSpec)targets.Find(t => t.ConversionSpec == mapping.originalConversion);
                        if (targetSpec != null)
                        {
                            // Create temp target spec to collect processing results
                            FileTargetSpec resultTargetSpec = new FileTargetSpec(intermediateConversion, context);
                            if (fileInfoObj.HasValues)
                            {
                                if (intermediateConversion.Source is FileSourceSpec fileSource)
                                {
                                    BodyInfoFromJSON(context, intermediateConversion, resultTargetSpec, fileInfoObj);
                                    ErrorInfoFromJSON(resultTargetSpec, fileSource.Path, fileInfoObj);
                                }
                            }
                            
                            // Update original target spec with results from this intermediate conversion
                            targetSpec.Status = resultTargetSpec.Status;
                            targetSpec.ExtractStylesFromMesh(mapping.mesh);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.Logger.Log(Logger.Level.Error, $"Failed during two-step Mesh to file conversion: {ex.Message}");
            }
            finally
            {
                // Cleanup: Delete temporary intermediate TTMESH files
                foreach (var (_, intermediateTtmeshPath, _) in meshOutputsList)
                {
                    // The finally block runs on success, failure and exceptions alike. It removes
                    // the intermediate files and then the folder with everything left in it.
                    if (File.Exists(intermediateTtmeshPath))
                    {
                        File.Delete(intermediateTtmeshPath);
                    }
                }
                if (Directory.Exists(intermediateFolder))
                {
                    Directory.Delete(intermediateFolder, true);
                }
            }
            
            return targets;
        }
        
        /// <summary>
        /// Converts multiple TTMESH/SMB files to Mesh geometries in one batch call.
        /// </summary>
        private static List<TargetSpec> ConvertFileToMeshBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            List<TargetSpec> targets = new List<TargetSpec>();
            // The first conversion's source format picks the reader for the whole batch: the
            // direct mesh reader for TTMESH, and the BRep-to-mesh reader for SMB.
            DataFormat sourceFormat = conversions[0].Source.SourceFormat;
            
            // Collect all valid input paths and their mappings
            List<(string inputPath, AssetConversionSpec conversion, GeometryTargetSpec geometryTargetSpec)> pathMappings = [];
            
            foreach (var conversion in conversions)
            {
                GeometryTargetSpec targetSpec = new GeometryTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed
                };
                targets.Add(targetSpec);
                
                // Only TTMESH or SMB file sources are collected. Other targets stay Failed. The
                // cast assumes these formats are always given as FileSourceSpec.
                if (conversion.Source.SourceFormat == DataFormat.TTMESH || conversion.Source.SourceFormat == DataFormat.SMB)
                {
                    FileSourceSpec fileSource = (FileSourceSpec)conversion.Source;
                    pathMappings.Add((fileSource.Path, conversion, targetSpec));
                }
            }
            
            if (pathMappings.Count > 0)
            {
                try
                {
                    // Extract paths for batch read
                    List<string> inputPaths = new List<string>(pathMappings.Count);
                    // Reads each distinct path once, using an ordinal comparison. For example,
                    // three conversions of "a.ttmesh" and one of "b.ttmesh" give a read list of
                    // two paths, and all four conversions look their result up by path afterwards.
                    HashSet<string> seenInput = new HashSet<string>(StringComparer.Ordinal);
                    for (int i = 0; i < pathMappings.Count; i++)
                    {
                        string inputPath = pathMappings[i].inputPath;
                        if (seenInput.Add(inputPath))
                        {
                            inputPaths.Add(inputPath);
                        }
                    }
                    
                    Dictionary<string, Autodesk.GeometryUtilities.MeshAPI.Mesh> outputByPath =
                        new Dictionary<string, Autodesk.GeometryUtilities.MeshAPI.Mesh>();
                    if (sourceFormat == DataFormat.TTMESH)
                    {
                        outputByPath = MeshIO.ReadFromDirectArrays(inputPaths);
                    }
                    else if (sourceFormat == DataFormat.SMB)
                    {
                        outputByPath = IO.BRepToMesh(inputPaths);
                    }
                    
                    // Distribute results back to targets and apply styles if available
                    foreach (var (inputPath, conversion, targetSpec) in pathMappings)
                    {
                        // A path missing from the returned dictionary leaves that target Failed.
                        // Any exception during the read leaves every collected target Failed.
                        if (outputByPath.TryGetValue(inputPath, out var mesh))
                        {
                            // Apply styles if available for TTMESH
                            FileSourceSpec fileSpec = (FileSourceSpec)conversion.Source;
                            if (fileSpec.Styles != null)
                            {
                                // The first style marked for Body use sets the mesh colour,
                                // channel for channel from its diffuse colour. Without such a
                                // style the mesh keeps the colour it was read with.
                                StyleInfo styleToApply = fileSpec.Styles.Find(s => s.UsedFor == ColorSourceType.Body);
                                if (styleToApply != null)
                                {
                                    mesh.MeshColor = new Color(
                                        styleToApply.DiffuseColor.Red,
                                        styleToApply.DiffuseColor.Green,
                                        styleToApply.DiffuseColor.Blue,
                                        styleToApply.DiffuseColor.Alpha
                                    );
                                }
                            }
                            
                            targetSpec.GeometryData = mesh;
                            targetSpec.Status = ConversionStatus.Succeeded;
                        }
                    }
                }
                catch (Exception ex)
                {
                    context.Logger.Log(Logger.Level.Error, $"Failed to read Mesh from file: {ex.Message}");
                }
            }
            
            return targets;
        }
        
        /// <summary>
        /// Converts multiple source files to Mesh geometries via intermediate TTMESH files in batch.
        /// </summary>
        private static List<TargetSpec> ConvertFileToMeshTwoStepBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            List<TargetSpec> targets = new List<TargetSpec>();
            
            // First pass: Prepare target specs
            foreach (var conversion in conversions)
            {
                // Creates every target first, as Failed, so that targets[i], conversions[i] and
                // intermediateConversions[i] share the same index in the loop further down.
                GeometryTargetSpec targetSpec = new GeometryTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed
                };
                targets.Add(targetSpec);
            }
            
            // Second pass: Convert source files to TTMESH batch
            List<AssetConversionSpec> intermediateConversions = new List<AssetConversionSpec>();
            // The translator writes the intermediate files into a folder of their own, so that a
            // TTMESH output of the same source in the output directory is not taken for one.
            string intermediateFolder = Directory.CreateTempSubdirectory().FullName;
            
            try
            {
                // Convert all source files to TTMESH
                foreach (var conversion in conversions)
                {
                    // Create an intermediate conversion for TTMESH
                    var tempConversion = new AssetConversionSpec
                    {
                        Source = conversion.Source,
                        TargetFormat = DataFormat.TTMESH,
                    };
                    intermediateConversions.Add(tempConversion);
                }
                
                // Convert all source files to TTMESH in batch (single DesignTranslator call)
                var converterOptions = new ConverterOptions(context, intermediateConversions);
                ((FileConsumerOptions)converterOptions.ConsumerOptions).OutputFolder = intermediateFolder;
                string infoString = null;
                var success = RunDesignTranslator(context, converterOptions, Translator.FileInfoSettingOption.Summary, ref infoString);
                
                if (!success)
                {
                    throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError);
                }
                
                // Process results and collect successfully converted files for reading as Meshes
                var fileInfoObj = JObject.Parse(infoString);
                var successfulConversions = new List<(string ttmeshPath, AssetConversionSpec originalConversion, GeometryTargetSpec geometryTargetSpec)>();
                
                for (int i = 0; i < intermediateConversions.Count; i++)
                {
                    var intermediateConversion = intermediateConversions[i];
                    FileTargetSpec ttmeshTargetSpec = new FileTargetSpec(intermediateConversion, context);
                    
                    if (fileInfoObj.HasValues)
                    {
                        if (intermediateConversion.Source is FileSourceSpec fileSource)
                        {
                            BodyInfoFromJSON(context, intermediateConversion, ttmeshTargetSpec, fileInfoObj);
                            ErrorInfoFromJSON(ttmeshTargetSpec, fileSource.Path, fileInfoObj);
                        }
                    }
                    
                    // Only requests whose scratch target still reports Succeeded after the error
                    // check are read back. The file name of the scratch target's Path is combined
                    // with the intermediate folder to locate the TTMESH file.
                    if (ttmeshTargetSpec.Status == ConversionStatus.Succeeded)
                    {
                        successfulConversions.Add((Path.Combine(intermediateFolder, Path.GetFileName(ttmeshTargetSpec.Path)), conversions[i], (GeometryTargetSpec)targets[i]));
                    }
                }
                
                // Third: Batch read successful TTMESH files as Meshes
                if (successfulConversions.Count > 0)
                {
                    // Extract paths for batch read
                    var ttmeshPaths = successfulConversions.Select(x => x.ttmeshPath).ToList();
                    // One read covers all the successful intermediate files. Its dictionary is
                    // keyed by the same combined paths, which is what the lookup below relies on.
                    var meshMap = MeshIO.ReadFromDirectArrays(ttmeshPaths);
                    
                    // Update all target specs with Mesh geometry and apply styles
                    foreach (var (ttmeshPath, originalConversion, geometryTargetSpec) in successfulConversions)
                    {
                        if (meshMap.TryGetValue(ttmeshPath, out var mesh))
                        {
                            // Apply styles from original source file if available
                            if (originalConversion.Source is FileSourceSpec fileSpec && fileSpec.Styles != null)
                            {
                                StyleInfo styleToApply = fileSpec.Styles.Find(s => s.UsedFor == ColorSourceType.Body);
                                if (styleToApply != null)
                                {
                                    mesh.MeshColor = new Color(
                                        styleToApply.DiffuseColor.Red,
                                        styleToApply.DiffuseColor.Green,
                                        styleToApply.DiffuseColor.Blue,
                                        styleToApply.DiffuseColor.Alpha
                                    );
                                }
                            }
                            
                            geometryTargetSpec.GeometryData = mesh;
                            geometryTargetSpec.Status = ConversionStatus.Succeeded;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.Logger.Log(Logger.Level.Error, $"Failed during two-step file to Mesh conversion: {ex.Message}");
            }
            finally
            {
                // Cleanup: Delete temporary intermediate TTMESH files
                foreach (var conversion in intermediateConversions)
                {
                    // Deletes each intermediate file by its expected name, then removes the folder
                    // recursively. Files under other names therefore go too.
                    var filePath = Path.Combine(intermediateFolder, conversion.OutputFile);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                Directory.Delete(intermediateFolder, true);
            }
            
            return targets;
        }
        
        /// <summary>
        /// Converts multiple BRep Bodies to SMB files.
        /// </summary>
        private static List<TargetSpec> ConvertBRepToFileBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            // Writes each body separately, each in its own try, so that one failed write only
            // leaves its own target Failed.
            List<TargetSpec> targets = new List<TargetSpec>();
            
            // Process each conversion by writing the BRep body using BRepToAsmFile
            foreach (var conversion in conversions)
            {
                FileTargetSpec targetSpec = new FileTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed
                };
                targets.Add(targetSpec);
                
                if (conversion.Source is GeometrySourceSpec geomSource && geomSource.GeometryData is Body body)
                {
                    try
                    {
                        // The SMB file is named after the stem of the requested output file. For
                        // example, "part.smb" gives "part". It is written into the context's
                        // output directory.
                        string assemblyFileName = Path.GetFileNameWithoutExtension(conversion.OutputFile);
                        var saveOptions = new BRepSaveOptions { OutputDirectory = context.OutputDirectory };
                        
                        // Write the BRep body to SMB file
                        IO.BRepToAsmFile(body, assemblyFileName, saveOptions);
                        targetSpec.Status = ConversionStatus.Succeeded;
                    }
                    catch (Exception ex)
                    {
                        context.Logger.Log(Logger.Level.Error, $"Failed to write BRep body to SMB file: {ex.Message}");
                    }
                }
            }
            
            return targets;
        }
        
        /// <summary>
        /// Converts multiple BRep bodies to target formats via intermediate SMB files in batch.
        /// </summary>
        private static List<TargetSpec> ConvertBRepToFileTwoStepBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            List<TargetSpec> targets = new List<TargetSpec>();
            
            // First pass: Collect bodies and their intermediate SMB paths
            var bodyOutputsList = new List<(Body body, string outputPath, AssetConversionSpec originalConversion)>();
            // A random temporary folder keeps these intermediate SMB files apart. As in the mesh
            // case, only the name is chosen here.
            string intermediateFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            
            foreach (var conversion in conversions)
            {
                FileTargetSpec targetSpec = new FileTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed
                };
                targets.Add(targetSpec);
                
                if (conversion.Source is GeometrySourceSpec geomSource && geomSource.GeometryData is Body body)
                {
                    // The intermediate file takes the output stem with ".smb", e.g. "part.step"
                    // gives "part.smb", in a folder of its own, so that it is neither an output
                    // nor another conversion's intermediate file.
                    string intermediateSMBPath = Path.Combine(intermediateFolder, Path.GetFileNameWithoutExtension(conversion.OutputFile) + ".smb");
                    bodyOutputsList.Add((body, intermediateSMBPath, conversion));
                }
            }
            
            if (bodyOutputsList.Count == 0)
            {
                return targets;
            }
            
            // Write to SMB files
            List<AssetConversionSpec> intermediateConversions = new List<AssetConversionSpec>();
            Dictionary<AssetConversionSpec, (AssetConversionSpec originalConversion, Body body)> conversionMap = new Dictionary<AssetConversionSpec, (AssetConversionSpec, Body)>();
            try
            {
                // Write all BRep bodies to intermediate SMB files
                foreach (var (body, intermediateSMBPath, originalConversion) in bodyOutputsList)
                {
                    // A body that fails to write is logged and gets no intermediate conversion, so
                    // its target stays Failed while the other bodies carry on.
                    try
                    {
                        // The file name without its extension and the intermediate folder are
                        // passed to the writer. The FileSourceSpec built below expects the file
                        // written there to be the same intermediate SMB path.
                        string assemblyFileName = Path.GetFileNameWithoutExtension(intermediateSMBPath);
                        var saveOptions = new BRepSaveOptions { OutputDirectory = intermediateFolder };
                        
                        IO.BRepToAsmFile(body, assemblyFileName, saveOptions);
                        
                        // Build intermediate conversions for the DesignTranslator call
                        var intermediateConversion = new AssetConversionSpec
                        {
                            Source = new FileSourceSpec { Path = intermediateSMBPath },
                            TargetFormat = originalConversion.TargetFormat
                        };
                        intermediateConversions.Add(intermediateConversion);
                        conversionMap[intermediateConversion] = (originalConversion, body);
                    }
                    catch (Exception ex)
                    {
                        context.Logger.Log(Logger.Level.Error, $"Failed to write BRep body to intermediate SMB file: {ex.Message}");
                    }
                }
                
                // Convert all SMB files to target formats in single multi-source DesignTranslator call
                if (intermediateConversions.Count > 0)
                {
                    var converterOptions = new ConverterOptions(context, intermediateConversions);
                    string infoString = null;
                    var success = RunDesignTranslator(context, converterOptions, Translator.FileInfoSettingOption.Summary, ref infoString);
                    
                    if (!success)
                    {
                        throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError);
                    }
                    
                    // Process results for all conversions
                    var fileInfoObj = JObject.Parse(infoString);
                    
                    foreach (var intermediateConversion in intermediateConversions)
                    {
                        if (conversionMap.TryGetValue(intermediateConversion, out var mapping))
                        {
                            // Find the target spec of the original conversion
                            var targetSpec = (FileTargetSpec)targets.Find(t => t.ConversionSpec == mapping.originalConversion);
                            if (targetSpec != null)
                            {
                                // Create temp target spec to collect processing results
                                FileTargetSpec resultTargetSpec = new FileTargetSpec(intermediateConversion, context);
                                if (fileInfoObj.HasValues)
                                {
                                    if (intermediateConversion.Source is FileSourceSpec fileSource)
                                    {
                                        BodyInfoFromJSON(context, intermediateConversion, resultTargetSpec, fileInfoObj);
                                        ErrorInfoFromJSON(resultTargetSpec, fileSource.Path, fileInfoObj);
                                    }
                                }
                                
                                // Update original target spec with results from this intermediate conversion
                                targetSpec.Status = resultTargetSpec.Status;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.Logger.Log(Logger.Level.Error, $"Failed during two-step BRep to file conversion: {ex.Message}");
            }
            finally
            {
                // Cleanup: Delete temporary intermediate SMB files
                foreach (var (_, intermediateSMBPath, _) in bodyOutputsList)
                {
                    if (File.Exists(intermediateSMBPath))
                    {
                        File.Delete(intermediateSMBPath);
                    }
                }
                if (Directory.Exists(intermediateFolder))
                {
                    Directory.Delete(intermediateFolder, true);
                }
            }
            
            return targets;
        }
        
        /// <summary>
        /// Converts multiple SMB files to BRep bodies.
        /// </summary>
        private static List<TargetSpec> ConvertFileToBRepBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            List<TargetSpec> targets = new List<TargetSpec>();
            
            // Process each conversion by reading the BRep bodies using AsmFileToBRep
            foreach (var conversion in conversions)
            {
                // Each request gets a multi-geometry target, because one SMB file can hold several
                // bodies.
                var targetSpec = new MultiGeometryTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed
                };
                targets.Add(targetSpec);
                
                if (conversion.Source is FileSourceSpec fileSource && conversion.Source.SourceFormat == DataFormat.SMB)
                {
                    try
                    {
                        var bodies = IO.AsmFileToBRep(fileSource.Path);
                        // A null or empty list is logged as a warning and the target stays Failed.
                        // Any non-empty list is stored whole, each body as a Geometry.
                        if (bodies != null && bodies.Count > 0)
                        {
                            // Add all bodies from the file
                            targetSpec.GeometryDataList = bodies.Cast<Geometry>().ToList();
                            targetSpec.Status = ConversionStatus.Succeeded;
                        }
                        else
                        {
                            context.Logger.Log(Logger.Level.Warning, $"No bodies returned for '{fileSource.Path}'.");
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Logger.Log(Logger.Level.Error, $"Failed to read BRep body from SMB file: {ex.Message}");
                    }
                }
            }
            
            return targets;
        }
        
        /// <summary>
        /// Converts multiple source files to BRep bodies via intermediate SMB files in batch.
        /// </summary>
        private static List<TargetSpec> ConvertFileToBRepTwoStepBatch(FullContext context, List<AssetConversionSpec> conversions)
        {
            List<TargetSpec> targets = new List<TargetSpec>();
            
            // First pass: Prepare target specs
            foreach (var conversion in conversions)
            {
                // Creates every target first, as Failed, so that the index shared by the
                // conversions, the targets and the intermediate conversions stays aligned.
                MultiGeometryTargetSpec targetSpec = new MultiGeometryTargetSpec(conversion, context)
                {
                    Status = ConversionStatus.Failed
                };
                targets.Add(targetSpec);
            }
            
            // Second pass: Convert source files to SMB batch
            List<AssetConversionSpec> intermediateConversions = new List<AssetConversionSpec>();
            // As for meshes, the intermediate SMB files are written into a folder of their own.
            string intermediateFolder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // Convert all source files to SMB in batch
                foreach (var conversion in conversions)
                {
                    // Create an intermediate conversion
                    var tempConversion = new AssetConversionSpec
                    {
                        Source = conversion.Source,
                        TargetFormat = DataFormat.SMB,
                    };
                    intermediateConversions.Add(tempConversion);
                }
                
                // Convert all source files to SMB in batch (single DesignTranslator call)
                var converterOptions = new ConverterOptions(context, intermediateConversions);
                ((FileConsumerOptions)converterOptions.ConsumerOptions).OutputFolder = intermediateFolder;
                string infoString = null;
                var success = RunDesignTranslator(context, converterOptions, Translator.FileInfoSettingOption.Summary, ref infoString);

                if (!success)
                {
                    throw new GeometryConversionException(LogMessages.GeometryExchangeUnexpectedError);
                }
                
                // Process results for all conversions
                var fileInfoObj = JObject.Parse(infoString);
                var successfulConversions = new List<(string smbPath, AssetConversionSpec originalConversion, MultiGeometryTargetSpec geometryTargetSpec)>();
                
                for (int i = 0; i < intermediateConversions.Count; i++)
                {
                    var intermediateConversion = intermediateConversions[i];
                    FileTargetSpec smbTargetSpec = new FileTargetSpec(intermediateConversion, context);
                    
                    if (fileInfoObj.HasValues)
                    {
                        if (intermediateConversion.Source is FileSourceSpec fileSource)
                        {
                            BodyInfoFromJSON(context, intermediateConversion, smbTargetSpec, fileInfoObj);
                            ErrorInfoFromJSON(smbTargetSpec, fileSource.Path, fileInfoObj);
                        }
                    }
                    
                    if (smbTargetSpec.Status == ConversionStatus.Succeeded)
                    {
                        // The scratch target's file in the intermediate folder is the translator
                        // output that is read back, and the same index links it to the caller's
                        // target.
                        successfulConversions.Add((Path.Combine(intermediateFolder, Path.GetFileName(smbTargetSpec.Path)), conversions[i], (MultiGeometryTargetSpec)targets[i]));
                    }
                }
                
                // Third: Read successful SMB files as BRep bodies
                if (successfulConversions.Count > 0)
                {
                    // Each intermediate file is read in its own try, so one unreadable SMB file
                    // leaves only its own target Failed.
                    foreach (var (smbPath, originalConversion, geometryTargetSpec) in successfulConversions)
                    {
                        try
                        {
                            var bodies = IO.AsmFileToBRep(smbPath);
                            if (bodies != null && bodies.Count > 0)
                            {
                                // Add all bodies from the file
                                geometryTargetSpec.GeometryDataList = bodies.Cast<Geometry>().ToList();
                                geometryTargetSpec.Status = ConversionStatus.Succeeded;
                            }
                            else
                            {
                                context.Logger.Log(Logger.Level.Warning, $"No bodies returned for intermediate SMB file.");
                            }
                        }
                        catch (Exception ex)
                        {
                            context.Logger.Log(Logger.Level.Error, $"Failed to read BRep body from intermediate SMB file: {ex.Message}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.Logger.Log(Logger.Level.Error, $"Failed during two-step file to BRep conversion: {ex.Message}");
            }
            finally
            {
                // Cleanup: Delete temporary intermediate SMB files
                foreach (var conversion in intermediateConversions)
                {
                    var filePath = Path.Combine(intermediateFolder, conversion.OutputFile);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                // The recursive delete removes the temporary folder whatever happened above,
                // including files the loop did not name.
                Directory.Delete(intermediateFolder, true);
            }
            
            return targets;
        }
        
        /// <summary>
        /// Batch reads styles and vertex color maps from multiple ttmesh files.
        /// Reads all files once and distributes the results.
        /// </summary>
        private static void GetStylesAndMapForTtmeshFilesBatch(FullContext incontext, IList<AssetConversionSpec> assets)
        {
            // Gathers file sources whose extension is ".ttmesh" in any letter case and that do not
            // have styles yet. Sources that already carry styles are not read again.
            var allTtmeshFiles = new List<FileSourceSpec>();
            
            // Collect all ttmesh files that need style extraction
            foreach (var asset in assets)
            {
                if (asset.Source != null)
                {
                    if (asset.Source is FileSourceSpec fSource)
                    { 
                        string extension = Path.GetExtension(fSource.Path).ToLower();
                        if (extension == ".ttmesh")
                        {
                            if (fSource.Styles == null || fSource.Styles.Count == 0)
                            {
                                allTtmeshFiles.Add(fSource);
                            }
                        }
                    }
                }
            }
            
            if (allTtmeshFiles.Count == 0)
            {
                return;
            }
            
            try
            {
                // Single batch read for all ttmesh files
                var inputPaths = allTtmeshFiles.Select(a => a.Path).ToList();
                // A single read covers all the collected paths. The meshes are used only for style
                // extraction here and are not kept.
                var meshes = MeshIO.ReadFromDirectArrays(inputPaths);

                // Distribute results back to individual file source specs
                foreach (var fileSpec in allTtmeshFiles)
                {
                    if (meshes.TryGetValue(fileSpec.Path, out Mesh mesh))
                    {
                        // Extract styles from this mesh
                        var styleList = new List<StyleInfo>();
                        var styleMap = new Dictionary<ulong, ulong>();

                        // Fills the style list and a polygon-to-style index map from the mesh,
                        // passing in an empty id set. The source spec is changed only when the
                        // call reports success.
                        bool success = MeshUtils.GetStylesAndIndexMapping(mesh, styleList, new FDX.Proto.IdSetSet(), styleMap);

                        if (success)
                        {
                            // These are written onto FileSourceSpec objects shared with the
                            // caller, so later conversion and style steps see the styles read
                            // here.
                            fileSpec.Styles = styleList;
                            fileSpec.PolygonStyleIndex = styleMap;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // If batch read fails, log warning but don't crash
                incontext.Logger.Log(Logger.Level.Warning, $"Failed to batch read ttmesh files for style extraction: {e.Message}");
            }
        }

        /// <summary>
        /// Converts geometry from one type to another, and writes the result to file.
        /// E.g. from Mesh to TTMESH.
        /// </summary>
        private static TargetSpec ConvertGeometryToFile(FullContext context, AssetConversionSpec conversion)
        {   
            // Converts one conversion rather than a batch. The target starts Failed and changes
            // only if the source is an in-memory Mesh.
            FileTargetSpec targetSpec = new FileTargetSpec(conversion, context)
            {
                Status = ConversionStatus.Failed,
            };

            if (conversion.Source is GeometrySourceSpec geomSource && geomSource.GeometryData is Mesh mesh)
            {
                // There is no try here, so a write failure reaches the caller with the target
                // never returned. The output path is the context's output directory combined with
                // OutputFile.
                MeshIO.WriteTo(mesh, Path.Combine(context.OutputDirectory, conversion.OutputFile));
                targetSpec.ExtractStylesFromMesh(mesh);
                targetSpec.Status = ConversionStatus.Succeeded;
            }

            return targetSpec;
        }

        /// <summary>
        /// Convert from file to geometry, e.g. TTMESH to Mesh.
        /// </summary>
        private static TargetSpec ConvertFileToGeometry(FullContext context, AssetConversionSpec conversion)
        {
            // Converts one conversion rather than a batch. Only TTMESH sources are read. Every
            // other source format returns a Failed target.
            GeometryTargetSpec targetSpec = new GeometryTargetSpec(conversion, context)
            {
                Status = ConversionStatus.Failed
            };

            if (conversion.Source.SourceFormat == DataFormat.TTMESH)
            {
                FileSourceSpec fileSource = (FileSourceSpec)conversion.Source;
                Mesh mesh = new Mesh();
                // Fills the mesh created just above from the file. The cast assumes a TTMESH
                // source is always a FileSourceSpec.
                MeshIO.ReadFromDirectArrays(mesh, fileSource.Path);

                if (fileSource.Styles != null)
                {
                    StyleInfo styleToApply = fileSource.Styles.Find(s => s.UsedFor == ColorSourceType.Body);
                    
                    if (styleToApply != null)
                    {
                        mesh.MeshColor = new Color(
                            styleToApply.DiffuseColor.Red,
                            styleToApply.DiffuseColor.Green,
                            styleToApply.DiffuseColor.Blue,
                            styleToApply.DiffuseColor.Alpha
                        );
                    }
                }

                targetSpec.GeometryData = mesh;
                targetSpec.Status = ConversionStatus.Succeeded;
            }

            return targetSpec;
        }

        /// <summary>
        /// Runs the DesignTranslator with the given converter options.
        /// </summary>
        /// <returns>Whether the call was successful.</returns>
        private static bool RunDesignTranslator(FullContext context, ConverterOptions options, Translator.FileInfoSettingOption fileInfoOption, ref string inOutPipeString)
        {
            // The logger is disposed after the run, so any translator log file is handled inside
            // this scope. The method returns true only when Run completes without throwing,
            // whatever the output string says.
            using (var log = new TranslationLogger(context.Logger))
            {
                bool result = false;
                try
                {
                    // The journal is written into the output directory, so that directory has to
                    // exist before the run.
                    if (options.Context.WantATFJournal)
                    {
                        if (!Directory.Exists(options.Context.OutputDirectory))
                        {
                            Directory.CreateDirectory(options.Context.OutputDirectory);
                        }
                    }
                    var translator = new Translator()
                    {
                        ProductName = options.Context.ProductName,
                        HostSessionId = options.Context.HostSessionId,
                        EnableADP = options.Context.EnableADP,
                        DisableMultithread = options.Context.DisableATFMultithread,
                        TranslationTimeoutPeriod = options.Context.TranslatorFileTimeoutPeriod,
                        TranslationRetryCount = options.Context.TranslatorFileRetryCount,
                        ProcessorOptions = new ProcessorOptions
                        {
                            JournalPath = options.Context.WantATFJournal ? options.Context.OutputDirectory : null,
                        },
                        ProducerOptions = options.ProducerOptions,
                        ConsumerOptions = options.ConsumerOptions,
                        FileInfoSetting = fileInfoOption,
                        WaitForAttachedDebugger = options.Context.TranslatorWaitForAttachedDebugger,
                        TranslationCancellationTesting = options.Context.TranslationCancellationTesting,
                    };
                    // Debug output goes to the translator as a small JSON object holding a single
                    // "debug-output" entry.
                    if (!string.IsNullOrEmpty(context.DebugOutput))
                    {
                        var jObj = new JObject
                        {
                            ["debug-output"] = context.DebugOutput,
                        };
                        translator.ProcessorOptions.DebugOptions = jObj.ToString();
                    }
                    if (log.IsLogging)
                    {
                        translator.LogFile = log.LogFile;
                    }
                    context.Logger.Log(Logger.Level.Info, $"Running DesignTranslator:{translator.DllVersion}");
                    var sw = Stopwatch.StartNew();
                    // The communication mode picks whether Run returns its info over a pipe. The
                    // stopwatch measures the wall time of the whole run for the time tracker.
                    inOutPipeString = translator.Run(context.TranslatorComMethod == FullContext.TranslatorComEnum.WithPipe);
                    sw.Stop();
                    context.TimeTracker.AddDesignTranslatorTime(sw.Elapsed.TotalSeconds);
                    // Reads the translator's own time from "_TIMING_INFO.totalATFTime" when
                    // present. A malformed string is ignored here, so timing can never fail an
                    // otherwise completed run.
                    if (!string.IsNullOrWhiteSpace(inOutPipeString))
                    {
                        try
                        {
                            JObject pipeObject = JObject.Parse(inOutPipeString);
                            if (pipeObject.ContainsKey("_TIMING_INFO"))
                            {
                                JObject timingInfo = (JObject)pipeObject["_TIMING_INFO"];
                                if (timingInfo.ContainsKey("totalATFTime"))
                                {
                                    double atfSeconds = timingInfo["totalATFTime"].Value<double>();
                                    context.TimeTracker.AddATFTime(atfSeconds);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }            
                    }
                    result = true;
                }
                catch (Exception e)
                {
                    // A translator failure is logged with its stack trace and gives false instead
                    // of an exception. Callers decide how to treat it.
                    context.Logger.Log(Logger.Level.Error, $"Failed to run DesignTranslator process: {e.Message} {e.StackTrace}");
                }
                finally
                {
                    // Runs whether or not the translation worked. Multi-source producers have
                    // their source files removed after every run.
                    if (options.ProducerOptions is MULTIProducerOptions multi)
                    {
                        multi.DeleteSources();
                    }
                    // Replaces a null or empty result with "{}", so callers can always run
                    // JObject.Parse on it and get an object with no values.
                    if (string.IsNullOrEmpty(inOutPipeString))
                    {
                        inOutPipeString = "{}";
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Fills the source spec's body lists from the translator report. The report is keyed by
        /// file path: the source path holds the source bodies and the length unit, and the full
        /// output path holds the bodies written to the target.
        /// </summary>
        private static void BodyInfoFromJSON(Context context, AssetConversionSpec conversion, TargetSpec targetSpec, JObject fileInfoObj)
        {  
            if (conversion.Source is not FileSourceSpec fileSource)
            {
                return;
            }
            // A list that is already set is kept, so when several conversions share one source
            // spec, the first report read wins.
            if (fileSource.SourceBodyInfoList == null && fileInfoObj != null && !string.IsNullOrEmpty(fileSource.Path) && fileInfoObj.ContainsKey(fileSource.Path))
            {
                JArray fileBodyInfoArr = fileInfoObj[fileSource.Path].Value<JArray>();

                if (fileBodyInfoArr != null && fileBodyInfoArr.Count > 0)
                {
                    fileSource.SourceBodyInfoList = GetSourceInfoFromJson(fileBodyInfoArr);
                    GetUnitInfoFromJson(targetSpec, fileBodyInfoArr);
                }
            }

            // The output key is the context's output directory combined with OutputFile. It has to
            // match the key the translator used exactly for the target body list to be filled.
            var outputFile = Path.Combine(context.OutputDirectory, conversion.OutputFile);
            if (fileSource.TargetBodyInfoList == null && fileInfoObj != null && fileInfoObj.ContainsKey(outputFile))
            {
                JArray fileBodyInfoArr = fileInfoObj[outputFile].Value<JArray>();

                if (fileBodyInfoArr != null && fileBodyInfoArr.Count > 0)
                {
                    fileSource.TargetBodyInfoList = GetSourceInfoFromJson(fileBodyInfoArr);
                }
            }
        }

        /// <summary>
        /// Turns the report array into BodyInfo objects. It returns null for a null or empty array,
        /// and an empty list when every entry is a file-level record.
        /// </summary>
        private static List<BodyInfo> GetSourceInfoFromJson(JArray fileBodyInfoArr)
        {
            if (fileBodyInfoArr == null || fileBodyInfoArr.Count == 0)
            {
                return null;
            }

            var result = new List<BodyInfo>();

            foreach (var bodyInfoObj in fileBodyInfoArr.Children<JObject>())
            {
                // An entry with LENGTH_UNIT is the file-level record rather than a body.
                // GetUnitInfoFromJson reads that record instead.
                if (bodyInfoObj.ContainsKey("LENGTH_UNIT"))
                {
                    //This is the FileInfoStruct, not a BodyStruct
                    continue;
                }

                BodyInfo bodyInfo = new BodyInfo
                {
                    BodyId = bodyInfoObj["BODY_ID"].ToString(),
                };

                //Type
                var typeString = bodyInfoObj["BODY_TYPE"].ToString();
                // "OTHER" and "MESH" map to their own types. Every other BODY_TYPE string,
                // including unexpected ones, becomes BRep.
                if (typeString == "OTHER")
                {
                    bodyInfo.Type = BodyType.Other;
                }
                else if (typeString == "MESH")
                {
                    bodyInfo.Type = BodyType.Mesh;
                }
                else
                {
                    bodyInfo.Type = BodyType.BRep;
                }

                //Colors
                var colorInfoArray = bodyInfoObj["COLOR_ARRAY"].Value<JArray>();
                if (colorInfoArray != null && colorInfoArray.Count > 0)
                {
                    bodyInfo.ColorInfoList = new List<ColorInfo>();
                    for (int i = 0; i < colorInfoArray.Count; i++)
                    {
                        ColorInfo colorInfo = new ColorInfo();

                        var typeValue = colorInfoArray[i]["type"].ToString();
                        // Only "BODY_COLOR" marks a body colour. Every other type value is treated
                        // as a mesh colour.
                        if (typeValue == "BODY_COLOR")
                        {
                            colorInfo.ColorType = ColorSourceType.Body;
                        }
                        else
                        {
                            colorInfo.ColorType = ColorSourceType.Mesh;
                        }

                        colorInfo.EntityId = colorInfoArray[i]["objectId"].ToString();
                        colorInfo.RenderStyleId = colorInfoArray[i]["styleId"].ToString();
                        // The colour channels and transparency are converted from JSON tokens. For
                        // example, a red of 255 becomes the integer 255, and a transparency of 0.5
                        // becomes the single-precision value 0.5.
                        colorInfo.DiffuseColor = new Autodesk.GeometryUtilities.PrimitivesAPI.Color(Convert.ToInt32(colorInfoArray[i]["red"]), Convert.ToInt32(colorInfoArray[i]["green"]), Convert.ToInt32(colorInfoArray[i]["blue"]), Convert.ToInt32(colorInfoArray[i]["alpha"]));
                        colorInfo.Transparency = Convert.ToSingle(colorInfoArray[i]["transparency"]);

                        bodyInfo.ColorInfoList.Add(colorInfo);
                    }
                }
                result.Add(bodyInfo);
            }
            return result;
        }

        private static void GetUnitInfoFromJson(TargetSpec targetSpec, JArray fileBodyInfoArr)
        {
            // Keeps units that are already known, so only the first report that supplies a unit
            // sets it.
            if (targetSpec.LengthUnits != UnitType.Unknown)
            {
                return;
            }

            if (fileBodyInfoArr == null || fileBodyInfoArr.Count == 0)
            {
                return;
            }

            foreach (var bodyInfoObj in fileBodyInfoArr.Children<JObject>())
            {
                if (bodyInfoObj.ContainsKey("LENGTH_UNIT"))
                {
                    //This is FileInfoStruct
                    targetSpec.LengthUnits = (UnitType)bodyInfoObj["LENGTH_UNIT"].Value<int>();
                    break;
                }
            }
        }

        private static void ErrorInfoFromJSON(TargetSpec targetSpec, string identifier, JObject fileInfoObj)
        {
            // The report marks a failure with a key made of the identifier followed by
            // "_ATFError". For example, "in/part.step" is checked as "in/part.step_ATFError". Only
            // the key's presence matters, and a status is never raised to Succeeded here.
            string errorCheckString = identifier + "_ATFError";
            if (fileInfoObj != null && fileInfoObj.ContainsKey(errorCheckString))
            {
                targetSpec.Status = ConversionStatus.Failed;
            }
        }
        private static void ErrorInfoFromExchange(FileTargetSpec targetSpec, Exchange exchange, string jsonString)
        {
            // Checks the raw string as text: both exchange ids and "_ATFError" only have to appear
            // somewhere in it, not together in one entry. On a match the target is marked Failed
            // and its path is cleared.
            if (jsonString.Contains(exchange.CollectionId) &&  jsonString.Contains(exchange.ExchangeId) && jsonString.Contains("_ATFError"))
            {
                targetSpec.Status = ConversionStatus.Failed;
                targetSpec.Path = string.Empty;
            }
        }
    }
}
