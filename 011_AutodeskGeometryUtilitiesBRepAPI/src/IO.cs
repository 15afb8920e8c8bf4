/*
 * Converts between in-memory BRep bodies, ASM files and meshes by handing each job to a native
 * toolkit object, building a pair of input and output option objects for every call. Each source
 * is named either by a generated buffer key for in-memory data or by a file path, and
 * RunGeometryToolkit runs the toolkit and returns its JSON response. That response is a top-level
 * object keyed by source name, holding "<name>_ToolkitError" entries for failures and nested
 * "outputFile" or "outputFiles" values that name the result buffers. The mesh paths scan it with a
 * streaming reader and the BRep paths parse it into a JObject. Results come either from meshes
 * delivered through a direct-output callback or from output byte buffers that are then
 * deserialized, so one source name must be used for the input buffer, the Source entry and the
 * response lookup.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using Autodesk.GeometryToolkit;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.NativeInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.BRepAPI
{
    /// <summary>
    /// Static class with no fields; each call builds its own dictionaries and options, so calls
    /// share no state apart from the GUID-based buffer names.
    /// </summary>
    public static class IO
    {
        private static string MakeInputBufferName(Body body)
        {
            // The "N" format gives 32 hex digits without hyphens, so every call yields a distinct
            // key. body?.ID lets a null body through, giving "BRepData__" followed by the GUID.
            return $"BRepData_{body?.ID}_{Guid.NewGuid():N}";
        }

        private static string MakeMultiBodyInputBufferName()
        {
            // Key for the single buffer that holds all bodies serialized together in
            // BRepToAsmFile.
            return $"BRepMulti_{Guid.NewGuid():N}";
        }

        private static string MakeSmbInputBufferName()
        {
            // Key for the caller-supplied buffer in SmbBufferToBRep; it is also the response key
            // for that call.
            return $"SmbBuffer_{Guid.NewGuid():N}";
        }

        /// <summary>
        /// Convert a BRep body to a mesh.
        /// Throws MeshException if conversion fails
        /// </summary>
        public static Mesh BRepToMesh(Body brepBody)
        {
            BRepToMeshOptions toMeshOptions = new BRepToMeshOptions();
            // Uses a freshly constructed BRepToMeshOptions; all the work happens in the overload
            // below.
            return BRepToMesh(brepBody, toMeshOptions);
        }

        /// <summary>
        /// Convert a BRep body to a mesh.
        /// Throws MeshException if conversion fails
        /// </summary>
        public static Mesh BRepToMesh(Body brepBody, BRepToMeshOptions toMeshOptions)
        {
            // Runs before serialization, so any change it makes to the body is included in the
            // bytes sent to the toolkit; it acts on the caller's own instance.
            SeamBuilder.AddSeamsForPeriodicFaces(brepBody);

            // This one name is the input buffer key, the Source name and the response key
            // ("<name>" and "<name>_ToolkitError"); changing it in one place alone breaks the
            // lookup.
            string bodyInputBufferName = MakeInputBufferName(brepBody);
            byte[] brepBytes = BRepBinarySerializer.SerializeToBytes(brepBody);
            // Ordinal keys match the ordinal == comparisons used when the response is scanned.
            Dictionary<string, byte[]> pInputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal)
            {
                [bodyInputBufferName] = brepBytes
            };
            Dictionary<string, byte[]> cOutputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal);
            // Non-null, so RunGeometryToolkit installs the direct-output callback that fills it
            // with ready-built meshes keyed by output name.
            Dictionary<string, Mesh> directOutputMeshes = new Dictionary<string, Mesh>(StringComparer.Ordinal);

            List<Autodesk.NativeInterop.Source> sourceList =
            [
                new Autodesk.NativeInterop.Source()
                {
                    Name = bodyInputBufferName
                }
            ];
            BREPAPIInputOptions pOption = new BREPAPIInputOptions();
            pOption.Sources = sourceList;
            pOption.BRepToMeshOptions = toMeshOptions;

            // Filled only on the byte-buffer fallback at the end; when a direct mesh exists, that
            // mesh is returned and this one is discarded.
            Mesh mesh = new Mesh();

            MESHAPIOutputOptions cOption = new MESHAPIOutputOptions();

            string responseJson = null;
            // Failures inside the toolkit run arrive as a MeshException thrown by
            // RunGeometryToolkit itself, with the original exception as its inner exception.
            if (!RunGeometryToolkit(pOption, cOption, pInputBuffers, cOutputBuffers, directOutputMeshes, ref responseJson))
                throw new MeshException("Error in RunGeometryToolkit");

            // Looks only at this buffer's error entry and its nested outputFile. If both are
            // present, the error is thrown first and the output is never read.
            ScanToolkitResponse(responseJson, bodyInputBufferName, out string toolkitErrorMessage, out string outputBufferName);
            if (toolkitErrorMessage != null)
                throw new MeshException(toolkitErrorMessage);

            if (string.IsNullOrEmpty(outputBufferName))
                throw new MeshException("Cannot find mesh output buffer name in toolkit response.");

            // The mesh built by the callback takes precedence; the byte buffer is read only when
            // no direct mesh arrived under that name.
            if (directOutputMeshes.TryGetValue(outputBufferName, out Mesh directMesh))
                return directMesh;

            // A missing key, a null array and a zero-length array all fail the "is not { Length: >
            // 0 }" test and throw.
            if (!cOutputBuffers.TryGetValue(outputBufferName, out byte[] meshBytes) || meshBytes is not { Length: > 0 })
                throw new MeshException($"Toolkit did not produce mesh output buffer '{outputBufferName}'.");

            MeshBinaryDeserializer.DeserializeIntoExistingMesh(meshBytes, mesh);
            return mesh;
        }

        /// <summary>
        /// Convert an asm file to a mesh.
        /// Throws MeshException if conversion fails
        /// </summary>
        public static Mesh BRepToMesh(string asmFileName)
        {
            BRepToMeshOptions toMeshOptions = new BRepToMeshOptions();
            // Forwards with default options and no SourceInfo.
            return BRepToMesh(asmFileName, toMeshOptions, null);
        }

        public static Mesh BRepToMesh(string asmFileName, BRepToMeshOptions toMeshOptions)
        {
            // Same as above, with caller options and no SourceInfo.
            return BRepToMesh(asmFileName, toMeshOptions, null);
        }

        /// <summary>
        /// Convert an asm file to a mesh.
        /// Throws MeshException if conversion fails
        /// </summary>
        public static Mesh BRepToMesh(string asmFileName, SourceInfo sourceInfo)
        {
            BRepToMeshOptions toMeshOptions = new BRepToMeshOptions();
            // Default options with the given SourceInfo.
            return BRepToMesh(asmFileName, toMeshOptions, sourceInfo);
        }


        /// <summary>
        /// Convert an asm file to a mesh.
        /// Throws MeshException if conversion fails
        /// </summary>
        public static Mesh BRepToMesh(string asmFileName, BRepToMeshOptions toMeshOptions, SourceInfo sourceInfo)
        {
            // Unlike the Body overload, no seams are added and no input buffers are passed. The
            // caller's string is used unchanged as the Source name and the response key; it is not
            // resolved to a full path as it is in AsmFileToBRep.
            string name = asmFileName;

            List<Autodesk.NativeInterop.Source> sourceList = new List<Autodesk.NativeInterop.Source>()
            { new Autodesk.NativeInterop.Source() { Name = name } };

            SATInputOptions pOption = new SATInputOptions
            {
                Sources = sourceList,
                BRepToMeshOptions = toMeshOptions
            };

            // Without a SourceInfo, SourceInfos keeps whatever SATInputOptions sets by default.
            if (sourceInfo != null)
            {
                pOption.SourceInfos = new List<SourceInfo>() { sourceInfo };
            }

            Mesh mesh = new Mesh();

            MESHAPIOutputOptions cOption = new MESHAPIOutputOptions();

            Dictionary<string, byte[]> cOutputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal);
            Dictionary<string, Mesh> directOutputMeshes = new Dictionary<string, Mesh>(StringComparer.Ordinal);

            string responseJson = null;
            // Input buffers are null because the source is named by path, not by buffer key.
            if (!RunGeometryToolkit(pOption, cOption, null, cOutputBuffers, directOutputMeshes, ref responseJson))
                throw new MeshException("Error in RunGeometryToolkit");

            // The lookup must use exactly the string placed in the Source, or neither the error
            // nor the output is found.
            ScanToolkitResponse(responseJson, name, out string toolkitErrorMessage, out string outputBufferName);
            if (toolkitErrorMessage != null)
                throw new MeshException(toolkitErrorMessage);

            if (string.IsNullOrEmpty(outputBufferName))
                throw new MeshException("Cannot find mesh output buffer name in toolkit response.");

            if (directOutputMeshes.TryGetValue(outputBufferName, out Mesh directMesh))
                return directMesh;

            if (!cOutputBuffers.TryGetValue(outputBufferName, out byte[] meshBytes) || meshBytes is not { Length: > 0 })
                throw new MeshException($"Toolkit did not produce mesh output buffer '{outputBufferName}'.");

            MeshBinaryDeserializer.DeserializeIntoExistingMesh(meshBytes, mesh);
            return mesh;
        }

        /// <summary>
        /// Process a collection of ASM files in a single toolkit call.
        /// This is significantly faster than processing files one-by-one when running live.
        /// Returns a map of asmFile -> Mesh.
        /// Throws MeshException if conversion fails
        /// </summary>
        public static Dictionary<string, Mesh> BRepToMesh(this IEnumerable<string> asmFiles, IEnumerable<SourceInfo> sourceInfos = null, BRepToMeshOptions toMeshOptions = null)
        {
            // A null sequence is rejected here; an empty one returns an empty map below without
            // running the toolkit.
            if (asmFiles == null)
                throw new ArgumentNullException(nameof(asmFiles));

            // Holds only successful conversions. A file that errored, produced no output or is
            // absent from the response gets no key, so callers must check for missing entries.
            Dictionary<string, Mesh> resultMap = new Dictionary<string, Mesh>();
            // Materialized once, so the caller's sequence is enumerated a single time.
            List<string> fileList = asmFiles.ToList();
            if (fileList.Count == 0)
                return resultMap;

            // Prepare source list as in the single-file API
            var sourceList = fileList.Select(f => new Autodesk.NativeInterop.Source() { Name = f }).ToList();

            // SourceInfos is copied as given, and its length is not checked against the file list.
            // Null options fall back to defaults here.
            SATInputOptions pOption = new SATInputOptions
            {
                Sources = sourceList,
                SourceInfos = sourceInfos != null ? sourceInfos.ToList() : null,
                BRepToMeshOptions = toMeshOptions ?? new BRepToMeshOptions()
            };

            MESHAPIOutputOptions cOption = new MESHAPIOutputOptions();

            // Capacity is sized for one expected output per file.
            var outputBuffers = new Dictionary<string, byte[]>(fileList.Count, StringComparer.Ordinal);
            var directOutputMeshes = new Dictionary<string, Mesh>(fileList.Count, StringComparer.Ordinal);

            try
            {
                string responseJson = null;
                if (!RunGeometryToolkit(pOption, cOption, null, outputBuffers, directOutputMeshes, ref responseJson))
                    throw new MeshException("Error in RunGeometryToolkit for batch BRepToMesh");

                // Maps source name to (error, outputBufferName). The map is empty when the
                // response was null, empty or not a JSON object, and that case fails the whole
                // batch.
                var response = ScanToolkitResponseBatch(responseJson);
                if (response.Count == 0)
                    throw new MeshException("Empty response from GeometryToolkit");

                // Match entries back to requested file names in the same order
                foreach (var f in fileList)
                {
                    if (!response.TryGetValue(f, out var info))
                        continue; // missing entry.

                    // A per-file error is skipped instead of thrown, so one bad file does not fail
                    // the rest of the batch.
                    if (info.error != null)
                        continue; // error.

                    if (string.IsNullOrEmpty(info.outputBufferName))
                        continue; // missing output.

                    if (directOutputMeshes.TryGetValue(info.outputBufferName, out Mesh directMesh))
                    {
                        resultMap[f] = directMesh;
                        continue;
                    }

                    if (outputBuffers.TryGetValue(info.outputBufferName, out byte[] meshBytes) && meshBytes is { Length: > 0 })
                    {
                        // Unlike the single-file path, this deserializes into a new Mesh for each
                        // file.
                        resultMap[f] = MeshBinaryDeserializer.DeserializeFromBytes(meshBytes);
                    }
                }
            }
            catch (Exception ex) when (ex is not MeshException)
            {
                throw new MeshException($"Failed batch BRep to mesh: {ex.Message}", ex);
            }

            return resultMap;
        }

        /// <summary>
        /// Converts an in-memory SAT (.smb/.smt format) buffer to one or more BRep bodies.
        /// </summary>
        public static IReadOnlyList<Body> SmbBufferToBRep(byte[] brepBuffer)
        {
            // An empty array is rejected with the same ArgumentNullException as null.
            if (brepBuffer == null || brepBuffer.Length == 0)
                throw new ArgumentNullException(nameof(brepBuffer));

            string inputBufferName = MakeSmbInputBufferName();
            Dictionary<string, byte[]> pInputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal)
            {
                [inputBufferName] = brepBuffer
            };
            Dictionary<string, byte[]> cOutputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal);

            // The Source name is the generated key, matching the single entry in pInputBuffers.
            SATInputOptions pOption = new SATInputOptions(new List<Autodesk.NativeInterop.Source>
            {
                new Autodesk.NativeInterop.Source { Name = inputBufferName }
            });
            // Set here but not in AsmFileToBRep; besides the Source name, it is the only input
            // option that differs between the two.
            pOption.IsBuffer = true;
            // No direct-output dictionary is passed to the run below, so bodies come back only as
            // byte buffers.
            BREPAPIOutputOptions cOption = new BREPAPIOutputOptions();

            string responseJson = null;
            // The checks on these paths throw plain Exception, but failures raised inside
            // RunGeometryToolkit arrive as MeshException.
            if (!RunGeometryToolkit(pOption, cOption, pInputBuffers, cOutputBuffers, null, ref responseJson))
                throw new Exception("Error running GeometryToolkit for ASM buffer to BRep.");

            JObject fileInfoObj = JObject.Parse(responseJson);
            // If "<key>_ToolkitError" is present, this throws with the toolkit's message before
            // any output is read.
            ThrowIfToolkitError(fileInfoObj, inputBufferName, msg => new Exception(msg));

            // One buffer can yield several bodies; for example, "outputFiles": ["b0","b1"] gives
            // two names and then two bodies in that order.
            List<string> outputNames = ReadOutputNames(fileInfoObj, inputBufferName);

            if (outputNames.Count == 0)
                throw new Exception("Toolkit returned no BRep body output buffers.");

            List<Body> bodies = new List<Body>(outputNames.Count);
            foreach (string outputName in outputNames)
            {
                // Each listed name needs a non-empty buffer; a single missing buffer fails the
                // whole call and returns no partial list.
                if (!cOutputBuffers.TryGetValue(outputName, out byte[] outputBytes) || outputBytes is not { Length: > 0 })
                    throw new Exception($"Toolkit did not produce BRep output buffer '{outputName}'.");

                bodies.Add(BRepBinaryDeserializer.DeserializeFromBytes(outputBytes));
            }

            return bodies;
        }

        /// <summary>
        /// Converts an .smb or .smt file on disk to one or more BRep bodies.
        /// </summary>
        /// <param name="asmFilePath">Path to a .smb or .smt file.</param>
        /// <returns>One or more BRep bodies.</returns>
        public static IReadOnlyList<Body> AsmFileToBRep(string asmFilePath)
        {
            // A whitespace-only path also throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(asmFilePath))
                throw new ArgumentNullException(nameof(asmFilePath));

            // The comparison ignores case: "Part.SMB" passes, while "part.sat" and "part" are
            // rejected.
            string extension = Path.GetExtension(asmFilePath);
            if (string.IsNullOrEmpty(extension) ||
                (!extension.Equals(".smb", StringComparison.OrdinalIgnoreCase) &&
                 !extension.Equals(".smt", StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("AsmFileToBRep only accepts .smb or .smt files.", nameof(asmFilePath));

            // A relative path is resolved against the current directory. The resolved string is
            // both the Source name and the response key below, though FileNotFoundException
            // reports the path as passed.
            string resolvedAsmFilePath = Path.GetFullPath(asmFilePath);
            if (!File.Exists(resolvedAsmFilePath))
                throw new FileNotFoundException("ASM file not found.", asmFilePath);

            SATInputOptions pOption = new SATInputOptions(new List<Autodesk.NativeInterop.Source>
            {
                new Autodesk.NativeInterop.Source { Name = resolvedAsmFilePath }
            });
            BREPAPIOutputOptions cOption = new BREPAPIOutputOptions();
            Dictionary<string, byte[]> cOutputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal);

            string responseJson = null;
            // No input buffers are passed; the toolkit gets only the resolved path.
            if (!RunGeometryToolkit(pOption, cOption, null, cOutputBuffers, null, ref responseJson))
                throw new Exception("Error running GeometryToolkit for ASM to BRep.");

            JObject fileInfoObj = JObject.Parse(responseJson);
            ThrowIfToolkitError(fileInfoObj, resolvedAsmFilePath, msg => new Exception(msg));

            List<string> outputNames = ReadOutputNames(fileInfoObj, resolvedAsmFilePath);

            if (outputNames.Count == 0)
                throw new Exception("Toolkit returned no BRep body output buffers.");

            List<Body> bodies = new List<Body>(outputNames.Count);
            foreach (string outputName in outputNames)
            {
                if (!cOutputBuffers.TryGetValue(outputName, out byte[] outputBytes) || outputBytes is not { Length: > 0 })
                    throw new Exception($"Toolkit did not produce BRep output buffer '{outputName}'.");

                bodies.Add(BRepBinaryDeserializer.DeserializeFromBytes(outputBytes));
            }

            return bodies;
        }


        public static void BRepToAsmFile(Body brepBody, string fileName, BRepSaveOptions options = null)
        {
            // Wraps the body in a one-element list, so a null body still passes the count check in
            // the list overload.
            BRepToAsmFile(new List<Body> { brepBody }, fileName, options);
        }

        public static void BRepToAsmFile(IReadOnlyList<Body> bodies, string fileName, BRepSaveOptions options = null)
        {
            // Both a null list and an empty list throw ArgumentNullException.
            if (bodies == null || bodies.Count == 0)
                throw new ArgumentNullException(nameof(bodies));

            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentNullException(nameof(fileName));

            if (options == null)
                options = new BRepSaveOptions();

            // Seams are added to every body before all of them are serialized together below, in
            // the same order of steps as BRepToMesh(Body).
            foreach (var body in bodies)
            {
                SeamBuilder.AddSeamsForPeriodicFaces(body);
            }
            // Directory.CreateDirectory also creates any missing parent directories.
            if (!Directory.Exists(options.OutputDirectory))
                Directory.CreateDirectory(options.OutputDirectory);

            // SMT and SAT are the text formats; SMB, SAB and Auto are written as binary.
            bool isTextFormat = options.Format == BRepSaveFormat.SMT ||
                                options.Format == BRepSaveFormat.SAT;

            // The extension is always appended to fileName, even if it already has one; "part.smt"
            // with SMB becomes "part.smt.smb". Auto becomes ".smb".
            switch (options.Format)
            {
                case BRepSaveFormat.SMT: fileName += ".smt"; break;
                case BRepSaveFormat.SMB: fileName += ".smb"; break;
                case BRepSaveFormat.SAT: fileName += ".sat"; break;
                case BRepSaveFormat.SAB: fileName += ".sab"; break;
                default: fileName += ".smb"; break;
            }

            // Path.Combine("out", "part.smb") gives "out/part.smb" with the platform separator; a
            // rooted fileName replaces OutputDirectory entirely.
            string fullPath = Path.Combine(options.OutputDirectory, fileName);

            string bodiesInputBufferName = MakeMultiBodyInputBufferName();
            // All bodies go into one buffer under one key, so the response reports a single entry
            // for the whole set.
            byte[] bodiesBytes = BRepBinarySerializer.SerializeBodiesToBytes(bodies);
            Dictionary<string, byte[]> pInputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal)
            {
                [bodiesInputBufferName] = bodiesBytes
            };

            List<Autodesk.NativeInterop.Source> sourceList =
            [
                new Autodesk.NativeInterop.Source() { Name = bodiesInputBufferName}
            ];
            BREPAPIInputOptions pOption = new BREPAPIInputOptions();
            pOption.Sources = sourceList;

            SATOutputOptions cOption = new SATOutputOptions();

            cOption.FilePath = fullPath;
            cOption.IsText = isTextFormat;
            // Type is SAT for all four formats; only IsText and the extension on FilePath differ
            // between them.
            cOption.Type = Options.FormatType.SAT;

            string responseJson = null;

            // Output buffers and direct meshes are null because the result is written to FilePath.
            if (!RunGeometryToolkit(pOption, cOption, pInputBuffers, null, null, ref responseJson))
            {
                throw new Exception("Error running GeometryToolkit.");
            }

            JObject fileInfoObj = JObject.Parse(responseJson);

            // If there are no file results, no output was produced.
            if (!fileInfoObj.HasValues)
            {
                // An empty response object returns here without checking that the file exists.
                return;
            }

            // Checked only after the empty-response return above; a toolkit error keyed to this
            // buffer throws a plain Exception.
            ThrowIfToolkitError(fileInfoObj, bodiesInputBufferName, msg => new Exception(msg));

            // When the response has entries but none under this key, the method returns without
            // checking the file.
            if (fileInfoObj.ContainsKey(bodiesInputBufferName))
            {
                if (fileInfoObj[bodiesInputBufferName] is JObject fileInfoDetailsObj &&
                    fileInfoDetailsObj.ContainsKey("outputFile"))
                {
                    // The path checked is the one the toolkit reports, not fullPath; an empty
                    // reported path or one that does not exist on disk throws.
                    var outputFilePath = fileInfoDetailsObj["outputFile"]?.ToString();
                    if (string.IsNullOrWhiteSpace(outputFilePath) || !File.Exists(outputFilePath))
                        throw new Exception($"GeometryToolkit reported success but ASM file was not created at '{outputFilePath}'.");
                }
                else
                {
                    throw new Exception("Could not find output file information in GeometryToolkit response.");
                }
            }
        }

        /// <summary>
        /// Single-file scan: returns the last error, or the last outputFile.
        /// </summary>
        private static void ScanToolkitResponse(string responseJson, string identifier, out string errorMessage, out string outputBufferName)
        {
            // Uses a forward-only Json.NET reader instead of building a JObject, and visits only
            // the top-level properties, skipping others whole. A repeated key overwrites the
            // earlier value, so the last error or outputFile wins. A null or empty response or
            // identifier leaves both outputs null, which callers treat as missing output.
            errorMessage = null;
            outputBufferName = null;
            if (string.IsNullOrEmpty(responseJson) || string.IsNullOrEmpty(identifier))
                return;

            string errorKey = identifier + "_ToolkitError";
            using var stringReader = new StringReader(responseJson);
            using var reader = new JsonTextReader(stringReader);
            // A response that is not a JSON object leaves both outputs null.
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                return;
            // The loop ends at the top-level EndObject, because that token is not a PropertyName.
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                string propName = (string)reader.Value;
                if (propName == errorKey)
                {
                    errorMessage = ReadErrorMessage(reader) ?? "Unknown error";
                    continue;
                }

                if (propName == identifier)
                {
                    outputBufferName = ReadNestedOutputFile(reader);
                    continue;
                }

                // Skip on a PropertyName consumes its whole value, including nested objects and
                // arrays, so the next Read lands on the following property.
                reader.Skip();
            }
        }

        private static string ReadErrorMessage(JsonTextReader reader)
        {
            // Entered with the reader on the property name, so it reads the value itself. It
            // accepts a bare string ("x" gives x) or an object ({"errorMessage":"bad face"} gives
            // bad face); a number or array gives null, which callers replace with "Unknown error".
            if (!reader.Read()) return null;
            if (reader.TokenType == JsonToken.String)
                return (string)reader.Value;
            if (reader.TokenType != JsonToken.StartObject)
            {
                reader.Skip();
                return null;
            }

            string result = null;
            // Stops at the nested EndObject. A non-string errorMessage is skipped and leaves the
            // result null, and a repeated errorMessage keeps the last one.
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                if ((string)reader.Value == "errorMessage" && reader.Read())
                {
                    if (reader.TokenType == JsonToken.String)
                        result = (string)reader.Value;
                    else
                        reader.Skip();
                }
                else
                {
                    reader.Skip();
                }
            }
            return result;
        }

        private static string ReadNestedOutputFile(JsonTextReader reader)
        {
            // Expects an object value and returns its "outputFile" string. For example,
            // {"outputFile":"mesh_0","extra":[1]} gives mesh_0 after skipping extra; null is
            // returned when the field is absent, empty or not a string.
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject) return null;
            string outputFile = null;
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                if ((string)reader.Value == "outputFile" && reader.Read())
                {
                    if (reader.TokenType == JsonToken.String)
                        outputFile = (string)reader.Value;
                    else
                        reader.Skip();
                }
                else
                {
                    reader.Skip();
                }
            }

            // An empty string is turned into null, so callers see one "no output" value.
            if (!string.IsNullOrEmpty(outputFile))
                return outputFile;
            return null;
        }

        private static Dictionary<string, (string error, string outputBufferName)> ScanToolkitResponseBatch(string responseJson)
        {
            // Each top-level property is read either as an error entry, when its name ends in
            // "_ToolkitError", or as a source entry. Both halves merge into one tuple per source
            // whatever their order:
            // {"a.sat":{"outputFile":"m1"},"a.sat_ToolkitError":{"errorMessage":"bad"}} gives
            // a.sat → ("bad","m1").
            var resultMap = new Dictionary<string, (string error, string outputBufferName)>(StringComparer.Ordinal);

            if (string.IsNullOrEmpty(responseJson))
                return resultMap;

            using var stringReader = new StringReader(responseJson);
            using var reader = new JsonTextReader(stringReader);
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                return resultMap;
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                string propName = (string)reader.Value;
                if (propName.EndsWith("_ToolkitError", StringComparison.Ordinal))
                {
                    // Strips the suffix, so "a.sat_ToolkitError" becomes the key "a.sat".
                    var key = propName.Substring(0, propName.Length - "_ToolkitError".Length);
                    var errorMessage = ReadErrorMessage(reader) ?? "Unknown error";
                    // With no entry yet, TryGetValue leaves the default tuple (null, null), so
                    // only the error half is filled.
                    resultMap.TryGetValue(key, out var existingEntry);
                    resultMap[key] = (errorMessage, existingEntry.outputBufferName);
                    continue;
                }

                // Any other property counts as a source entry; a non-object value gives a null
                // output name.
                var outputFileName = ReadNestedOutputFile(reader);
                resultMap.TryGetValue(propName, out var entry);
                resultMap[propName] = (entry.error, outputFileName);
            }
            return resultMap;
        }

        private static string ReadOutputName(JObject fileInfoObj, string identifier)
        {
            // JObject counterpart of ReadNestedOutputFile. It returns the identifier's outputFile
            // as text, or null when the key, the nested object or the value is missing or empty.
            if (fileInfoObj == null || !fileInfoObj.ContainsKey(identifier))
                return null;

            if (fileInfoObj[identifier] is not JObject detailObj)
                return null;

            JToken outputFileToken = detailObj["outputFile"];
            if (outputFileToken == null)
                return null;

            // For a non-string token, ToString yields its JSON text rather than null.
            string outputFileName = outputFileToken.ToString();
            return String.IsNullOrEmpty(outputFileName) ? null : outputFileName;
        }

        private static List<string> ReadOutputNames(JObject fileInfoObj, string identifier)
        {
            // Never returns null; an empty list means no outputs were found.
            var outputNames = new List<string>();
            if (fileInfoObj == null || !fileInfoObj.ContainsKey(identifier))
                return outputNames;

            if (fileInfoObj[identifier] is not JObject detailObj)
                return outputNames;

            // A present "outputFiles" array takes precedence, and "outputFile" is then ignored
            // even if the array yields no names.
            if (detailObj["outputFiles"] is JArray outputFilesArray)
            {
                foreach (var element in outputFilesArray)
                {
                    if (element == null)
                        continue;

                    // A JSON null element gives an empty string here, which the next check drops.
                    var outputFileName = element.ToString();
                    if (!string.IsNullOrEmpty(outputFileName))
                        outputNames.Add(outputFileName);
                }

                return outputNames;
            }

            // Falls back to a single "outputFile" only when no array is present.
            if (detailObj["outputFile"] is not { } outputFileToken)
                return outputNames;

            var singleOutputFileName = outputFileToken.ToString();
            if (!string.IsNullOrEmpty(singleOutputFileName))
                outputNames.Add(singleOutputFileName);

            return outputNames;
        }

        private static void ThrowIfToolkitError(JObject fileInfoObj, string identifier, Func<string, Exception> exceptionFactory)
        {
            if (fileInfoObj == null)
                return;

            // Returns normally when the error key is absent; otherwise it throws in every case.
            string errorKey = $"{identifier}_ToolkitError";
            if (!fileInfoObj.ContainsKey(errorKey))
                return;

            string errorMessage = "Unknown error";
            var errorToken = fileInfoObj[errorKey];
            // An object's "errorMessage" field is used when it exists; otherwise the token's own
            // text is used, giving the raw string for a bare string or the JSON of an object that
            // lacks errorMessage.
            if (errorToken is JObject errorObj && errorObj["errorMessage"] is { } messageToken)
                errorMessage = messageToken.ToString();
            else if (errorToken != null)
                errorMessage = errorToken.ToString();

            // The factory lets each caller pick the exception type; every call site here passes
            // plain Exception.
            throw exceptionFactory(errorMessage);
        }

        private static bool RunGeometryToolkit(
            InputOptions inputOptions,
            OutputOptions outputOptions,
            IDictionary<string, byte[]> inputBuffers,
            IDictionary<string, byte[]> outputBuffers,
            IDictionary<string, Mesh> directOutputMeshes,
            ref string responseJson)
        {

            // Passes the option objects and buffer maps to a Toolkit, runs it and returns its JSON
            // text through responseJson. Null dictionaries are passed through as given. Any
            // exception during setup or Run is logged with its stack trace and rethrown as
            // MeshException, so a normal return always yields true.
            Autodesk.NativeInterop.Logger logger = new Autodesk.NativeInterop.Logger();
            // The using declaration disposes the ToolkitLogger when the method exits, after Run
            // returns or after the exception is thrown.
            using var toolkitLogger = new ToolkitLogger(logger);
            var isSuccess = false;
            try
            {
                var toolkitObj = new Toolkit
                {
                    InOptions = inputOptions,
                    OutOptions = outputOptions,
                    InputBuffers = inputBuffers,
                    OutputBuffers = outputBuffers
                };

                if (directOutputMeshes != null)
                {
                    // Each delivered output becomes a Mesh stored under the name the toolkit
                    // supplies; a repeated name keeps only the last mesh.
                    toolkitObj.DirectOutputHandler = (name, ptr, len) =>
                    {
                        var mesh = new Mesh();
                        MeshBinaryDeserializer.DeserializeIntoExistingMesh(ptr, len, mesh);
                        directOutputMeshes[name] = mesh;
                    };
                }

                if (toolkitLogger.IsLogging)
                {
                    // A log file is passed to the toolkit only when logging is enabled.
                    toolkitObj.LogFile = toolkitLogger.LogFile;
                }

                logger.Log(Logger.Level.Info, String.Format("Running GeometryToolkit:{0}", toolkitObj.DllVersion), null);

                responseJson = toolkitObj.Run();

                // Set only after Run returns without throwing.
                isSuccess = true;
            }
            catch (Exception ex)
            {
                logger.Log(Logger.Level.Error,
                    String.Format("Failed to invoke GeometryToolkit DLL: {0}\n{1}", ex.Message, ex.StackTrace), null);
                throw new MeshException($"Cannot run Toolkit.{ex.Message}", ex);
            }

            return isSuccess;
        }
    }
}
