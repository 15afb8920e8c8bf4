/*
 * Moves meshes between in-memory Mesh objects and ttmesh files or ttmesh byte buffers by driving
 * the native GeometryToolkit. Writes and buffer-based reads first build input and output option
 * objects and named byte buffers. They then run the toolkit once through RunGeometryToolkit and
 * parse its JSON response with the scanning helpers, keyed by each source's name, to find per-mesh
 * errors and the name of the produced output. Read results arrive either through a direct-output
 * callback that deserializes into a fresh Mesh or through the output buffer map, and the direct
 * result is checked first. The DirectArrays methods skip that JSON flow: FlattenMesh and
 * UnflattenMesh convert between Mesh and flat pooled primitive arrays exchanged with
 * Toolkit.WriteFlatArrays and Toolkit.ReadFlatArrays. Arrays rented from ArrayPool are returned in
 * finally or catch blocks once the toolkit call ends.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autodesk.GeometryToolkit;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.NativeInterop;
using Newtonsoft.Json;

namespace Autodesk.GeometryUtilities.MeshAPI
{
    /// <summary>
    /// API/static class for performing IO operations with GeometryToolkit
    /// </summary>
    public static class MeshIO
    {
        // Caps how many meshes are handed to the native toolkit per call.
        private const int WriteBatchChunkSize = 64;

        /// <summary>
        /// Builds the input buffer key for a single-mesh write from the mesh ID plus a GUID in "N"
        /// format (32 hex digits, no hyphens), so two writes of meshes with the same ID still get
        /// different keys; the same string serves as the Source name and as the key the response is
        /// scanned for.
        /// </summary>
        private static string MakeInputBufferName(Mesh mesh) =>
            $"MeshData_{mesh?.ID}_{Guid.NewGuid():N}";

        /// <summary>
        /// Buffer key for ReadFromTTMeshBuffer; the GUID makes it distinct per call, and the same
        /// name is used for the Source, the input buffer entry and the response lookup.
        /// </summary>
        private static string MakeTtmeshInputBufferName() =>
            $"TTMeshBuffer_{Guid.NewGuid():N}";

        /// <summary>
        /// Writes this mesh to a ttmesh file using buffer-based transfer.
        /// The mesh is serialized to a pooled byte[] and passed as an input buffer
        /// to the toolkit, which writes it directly to the target file.
        /// </summary>
        public static void WriteTo(this Mesh mesh, string ttmeshFile)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException(nameof(mesh));
            }
            if (string.IsNullOrWhiteSpace(ttmeshFile))
            {
                throw new ArgumentNullException(nameof(ttmeshFile));
            }

            // Validation runs before serialization, so an invalid mesh throws before any pooled
            // buffer is rented and nothing has to be returned.
            mesh.Validate();
            string identifier = MakeInputBufferName(mesh);
            // The serializer's Length, not Buffer.Length, marks the valid bytes, since a pooled
            // array can be longer than requested; the size map below hands that count to the
            // toolkit under the same key as the buffer.
            MeshBinarySerializer.PooledMeshBuffer pooled = MeshBinarySerializer.SerializeToPooledBuffer(mesh);
            // Buffer and size maps share the one key and compare ordinally, so the lookup matches
            // the Source name exactly.
            var inputBuffers = new Dictionary<string, byte[]>(1, StringComparer.Ordinal)
            {
                [identifier] = pooled.Buffer
            };
            var inputBufferSizes = new Dictionary<string, int>(1, StringComparer.Ordinal)
            {
                [identifier] = pooled.Length
            };
            // The file name and its folder are split apart because the output options take one
            // folder per call while each source carries only a file name.
            var pOptions = new MESHAPIInputOptions(new List<Source>
            {
                new Source()
                {
                    Name = identifier,
                    OutputFileName = Path.GetFileName(ttmeshFile)
                }
            });
            var cOptions = new TTMESHOutputOptions()
            {
                OutputFolder = Path.GetDirectoryName(ttmeshFile)
            };
            try
            {
                string responseJson = null;
                // No output buffers or direct-output map are passed, since a write produces a file
                // rather than a mesh; the response JSON is still needed for per-source errors.
                if (!RunGeometryToolkit(pOptions, cOptions, inputBuffers, inputBufferSizes, null, null, ref responseJson))
                {
                    throw new MeshException("Error in RunGeometryToolkit for writing");
                }
                // Only the "<identifier>_ToolkitError" entry matters here; the output-file name is
                // discarded because the caller already chose the target path.
                ScanToolkitResponse(responseJson, identifier, out string errorMessage, out _);
                if (errorMessage != null)
                {
                    throw new MeshException($"Toolkit error for {identifier}: {errorMessage}");
                }
            }
            catch (MeshException)
            {
                // MeshExceptions pass through unchanged so their messages are not wrapped twice;
                // any other exception becomes a MeshException with the original kept as inner
                // exception.
                throw;
            }
            catch (Exception ex)
            {
                throw new MeshException("Failed to write mesh: " + ex.Message, ex);
            }
            finally
            {
                // The pooled serializer buffer goes back to the shared byte pool after success or
                // failure; the toolkit call has finished by then, so nothing still reads the
                // array.
                ArrayPool<byte>.Shared.Return(pooled.Buffer);
            }
        }

        /// <summary>
        /// Same as <see cref="WriteTo(Mesh, string)"/> but for a batch of (Mesh, TTMeshFullPath) pairs.
        /// Each mesh is serialized to a pooled byte[] and passed to the toolkit as a named
        /// input buffer, avoiding temp .ttmeshData file creation entirely.
        /// </summary>
        public static void WriteTo(this List<(Mesh, string)> meshesAndPaths)
        {
            // A null or empty list is a no-op rather than an error, unlike the single-mesh
            // overload.
            if (meshesAndPaths == null || meshesAndPaths.Count == 0)
            {
                return;
            }

            int total = meshesAndPaths.Count;
            int batchCount;
            // batchCount is set inside the body, so the loop advances by exactly the size of the
            // chunk just written.
            for (int batchStart = 0; batchStart < total; batchStart += batchCount)
            {
                // One toolkit call writes into one folder, so a chunk ends at the chunk size or
                // at the first path in another folder than the chunk's first path.
                string outputFolder = Path.GetDirectoryName(meshesAndPaths[batchStart].Item2);
                int batchEnd = batchStart + 1;
                // Example: 150 pairs all in one folder give chunks [0,64), [64,128) and [128,150);
                // if the path at index 10 lies in another folder, the first chunk is [0,10) and
                // the next starts at 10. Each chunk holds at least one pair, and pairs sharing a
                // folder but not adjacent land in separate chunks.
                while (batchEnd < Math.Min(batchStart + WriteBatchChunkSize, total) &&
                       Path.GetDirectoryName(meshesAndPaths[batchEnd].Item2) == outputFolder)
                {
                    batchEnd++;
                }
                batchCount = batchEnd - batchStart;
                var identifiers = new List<string>(batchCount);
                var sources = new List<Source>(batchCount);
                var inputBuffers = new Dictionary<string, byte[]>(batchCount, StringComparer.Ordinal);
                var inputBufferSizes = new Dictionary<string, int>(batchCount, StringComparer.Ordinal);
                // Tracks every buffer serialized so far in this chunk, so the finally block can
                // return them even when a later mesh in the chunk fails validation or
                // serialization.
                var pooledBuffers = new List<MeshBinarySerializer.PooledMeshBuffer>(batchCount);

                try
                {
                    for (int i = 0; i < batchCount; i++)
                    {
                        int index = batchStart + i;
                        (Mesh mesh, string outputPath) = meshesAndPaths[index];
                        mesh.Validate();
                        // Keys are "m" plus the pair's index in the whole list, not in the chunk,
                        // so an error message names the failing pair's position; the response is
                        // scanned for these same keys.
                        string identifier = "m" + index;
                        var pooled = MeshBinarySerializer.SerializeToPooledBuffer(mesh);
                        pooledBuffers.Add(pooled);
                        inputBuffers[identifier] = pooled.Buffer;
                        inputBufferSizes[identifier] = pooled.Length;
                        identifiers.Add(identifier);
                        sources.Add(new Source()
                        {
                            Name = identifier,
                            OutputFileName = Path.GetFileName(outputPath)
                        });
                    }

                    var pOptions = new MESHAPIInputOptions(sources);
                    var cOptions = new TTMESHOutputOptions()
                    {
                        OutputFolder = outputFolder
                    };
                    string responseJson = null;
                    if (!RunGeometryToolkit(pOptions, cOptions, inputBuffers, inputBufferSizes, null, null, ref responseJson))
                    {
                        throw new MeshException("Error in RunGeometryToolkit for batch writing");
                    }
                    // A mesh the toolkit reports an error for raises it, as a single write does.
                    var perMesh = ScanToolkitResponseBatch(responseJson);
                    // Identifiers are checked in list order and the first reported error throws,
                    // so files from earlier chunks stay written and later chunks are never
                    // attempted.
                    if (perMesh.Count > 0)
                    {
                        for (int i = 0; i < batchCount; i++)
                        {
                            // An identifier absent from the response is skipped rather than
                            // treated as a failure.
                            if (!perMesh.TryGetValue(identifiers[i], out var entry))
                            {
                                continue;
                            }
                            if (entry.ErrorMessage != null)
                            {
                                throw new MeshException($"Toolkit error for {identifiers[i]}: {entry.ErrorMessage}");
                            }
                        }
                    }
                }
                catch (MeshException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new MeshException("Failed to write mesh: " + ex.Message, ex);
                }
                finally
                {
                    // Each chunk rents and releases its own buffers before the next chunk starts,
                    // so at most one chunk's serialized meshes are held at a time.
                    foreach (var pooled in pooledBuffers)
                    {
                        ArrayPool<byte>.Shared.Return(pooled.Buffer);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a batch of meshes to their .ttmesh paths using the direct array handoff path.
        /// Each mesh's vertices/corners/normals/colors are flattened into pooled primitive arrays
        /// and handed to the toolkit, skipping the pooled-byte[] serialize+deserialize
        /// round trip of <see cref="WriteTo(List{(Mesh, string)})"/>.
        /// </summary>
        /// <param name="meshesAndPaths">List of (Mesh, TTMesh output path) pairs.</param>
        /// <param name="maxDegreeOfParallelism">
        ///   Max concurrent toolkit invocations. -1 (default) lets the runtime choose.
        /// </param>
        public static void WriteToDirectArrays(this List<(Mesh, string)> meshesAndPaths, int maxDegreeOfParallelism = -1)
        {
            if (meshesAndPaths == null || meshesAndPaths.Count == 0)
            {
                return;
            }

            // -1 is the ParallelOptions value for no explicit limit on concurrent tasks.
            var options = new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism };

            // Each pair is flattened and written in its own task with its own rented arrays, so
            // tasks share no buffers; an exception in any task surfaces from Parallel.ForEach as
            // an AggregateException, not a MeshException, and other pairs may already have been
            // written.
            Parallel.ForEach(
                meshesAndPaths,
                options,
                item =>
                {
                    var (mesh, outputPath) = item;
                    // Validation runs before any array is rented, so an invalid mesh fails without
                    // touching the pools.
                    mesh.Validate();

                    double[] vertices = null;
                    int[] corners = null;
                    double[] normals = null;
                    float[] colors = null;
                    try
                    {
                        // FlattenMesh assigns all four arrays or none: on failure it returns its
                        // own rentals and leaves these locals null, so the finally below never
                        // returns an array twice.
                        FlattenMesh(
                            mesh,
                            out vertices, out int vertexCount,
                            out corners, out int cornerCount,
                            out normals, out int normalCount,
                            out colors, out int colorCount);

                        // Counts travel with the arrays because rented arrays can be longer than
                        // the data; colors is null with count 0 when no color output was produced.
                        Toolkit.WriteFlatArrays(
                            vertices, vertexCount,
                            corners, cornerCount,
                            normals, normalCount,
                            colors, colorCount,
                            outputPath);
                    }
                    finally
                    {
                        // Arrays go back without clearing; FlattenMesh fills every slot up to each
                        // count, so stale contents past the count are never passed on as data.
                        if (vertices != null) ArrayPool<double>.Shared.Return(vertices, clearArray: false);
                        if (corners != null) ArrayPool<int>.Shared.Return(corners, clearArray: false);
                        if (normals != null) ArrayPool<double>.Shared.Return(normals, clearArray: false);
                        if (colors != null) ArrayPool<float>.Shared.Return(colors, clearArray: false);
                    }
                });
        }

        /// <summary>
        /// Flattens a Mesh's data into parallel primitive arrays for direct-copy transfer.
        /// Uses <see cref="ArrayPool{T}.Shared"/> for the output buffers; callers must return
        /// them after use (the counts parameters report valid element counts when the returned
        /// arrays are larger than needed).
        /// </summary>
        private static void FlattenMesh(
            Mesh mesh,
            out double[] vertices, out int vertexCount,
            out int[] corners, out int cornerCount,
            out double[] normals, out int normalCount,
            out float[] colors, out int colorCount)
        {
            // All outputs start null or zero and receive the locals only after every array is
            // filled, so a caller sees either complete data or nothing.
            vertices = null; vertexCount = 0;
            corners = null; cornerCount = 0;
            normals = null; normalCount = 0;
            colors = null; colorCount = 0;

            double[] verticesLocal = null;
            int[] cornersLocal = null;
            double[] normalsLocal = null;
            float[] colorsLocal = null;
            try
            {
                var meshVertices = mesh.Vertices;
                int vc = meshVertices.Count;
                // Three doubles per vertex, X then Y then Z; for example, 4 vertices need 12
                // slots, and Rent may hand back a longer array.
                int localVertexCount = vc * 3;
                verticesLocal = ArrayPool<double>.Shared.Rent(localVertexCount);
                for (int i = 0; i < vc; i++)
                {
                    var v = meshVertices[i];
                    verticesLocal[i * 3]     = v.X;
                    verticesLocal[i * 3 + 1] = v.Y;
                    verticesLocal[i * 3 + 2] = v.Z;
                }

                var faces = mesh.Faces;
                int triCount = faces.Count;
                int totalCorners = 0;
                int totalNormals = 0;
                // A first pass sums corners and normals over all faces so each array is rented
                // once at full size before the fill pass.
                for (int i = 0; i < triCount; i++)
                {
                    totalCorners += faces[i].Corners.Count;
                    totalNormals += faces[i].Normals.Count;
                }
                int localCornerCount = totalCorners;
                // Normals take three doubles each in face order; a face with three normals adds 9
                // values and a face with none adds nothing, so normals are not padded to line up
                // with corners.
                int localNormalCount = totalNormals * 3;
                cornersLocal = ArrayPool<int>.Shared.Rent(localCornerCount);
                normalsLocal = ArrayPool<double>.Shared.Rent(localNormalCount);

                // cIdx and nIdx run across all faces, so face i's corners follow face i-1's in one
                // continuous array.
                int cIdx = 0;
                int nIdx = 0;
                for (int i = 0; i < triCount; i++)
                {
                    var face = faces[i];
                    var faceCorners = face.Corners;
                    for (int j = 0; j < faceCorners.Count; j++)
                    {
                        cornersLocal[cIdx++] = faceCorners[j];
                    }
                    var faceNormals = face.Normals;
                    for (int j = 0; j < faceNormals.Count; j++)
                    {
                        var n = faceNormals[j];
                        normalsLocal[nIdx++] = n.X;
                        normalsLocal[nIdx++] = n.Y;
                        normalsLocal[nIdx++] = n.Z;
                    }
                }

                // Color counts as present when the mesh has a mesh-wide color or any single face
                // has its own.
                bool hasColor = mesh.MeshColor != null;
                if (!hasColor)
                {
                    for (int i = 0; i < triCount; i++)
                    {
                        if (faces[i].FaceColor != null) { hasColor = true; break; }
                    }
                }

                int localColorCount = 0;
                // Colors are emitted only when the mesh asks for color output and some color
                // exists; otherwise colors stays null and colorCount 0.
                if (mesh.WantOutputColorInfo && hasColor)
                {
                    // Faces without their own color take the mesh color, or opaque mid grey
                    // 127,127,127,255 when there is no mesh color, a case reached when only some
                    // faces are colored.
                    int defR = 127, defG = 127, defB = 127, defA = 255;
                    if (mesh.MeshColor != null)
                    {
                        defR = mesh.MeshColor.Red;
                        defG = mesh.MeshColor.Green;
                        defB = mesh.MeshColor.Blue;
                        defA = mesh.MeshColor.Alpha;
                    }
                    // Twelve floats per face, one RGBA quadruple for each of three corners; for
                    // example, 10 faces need 120 floats. The size comes from the face count, not
                    // from the corner total.
                    localColorCount = triCount * 3 * 4;
                    colorsLocal = ArrayPool<float>.Shared.Rent(localColorCount);
                    int colIdx = 0;
                    for (int i = 0; i < triCount; i++)
                    {
                        var face = faces[i];
                        int r = defR, g = defG, b = defB, a = defA;
                        if (face.FaceColor != null)
                        {
                            r = face.FaceColor.Red;
                            g = face.FaceColor.Green;
                            b = face.FaceColor.Blue;
                            a = face.FaceColor.Alpha;
                        }
                        // Channels scale from 0..255 to 0..1, so 255 becomes 1.0 and 0 becomes
                        // 0.0; the same quadruple is written for all three corners of the face.
                        float fr = r / 255.0f;
                        float fg = g / 255.0f;
                        float fb = b / 255.0f;
                        float fa = a / 255.0f;
                        colorsLocal[colIdx++] = fr; colorsLocal[colIdx++] = fg; colorsLocal[colIdx++] = fb; colorsLocal[colIdx++] = fa;
                        colorsLocal[colIdx++] = fr; colorsLocal[colIdx++] = fg; colorsLocal[colIdx++] = fb; colorsLocal[colIdx++] = fa;
                        colorsLocal[colIdx++] = fr; colorsLocal[colIdx++] = fg; colorsLocal[colIdx++] = fb; colorsLocal[colIdx++] = fa;
                    }
                }

                // Publishing the arrays only here keeps the out parameters null whenever an
                // earlier step throws.
                vertices = verticesLocal;
                vertexCount = localVertexCount;
                corners = cornersLocal;
                cornerCount = localCornerCount;
                normals = normalsLocal;
                normalCount = localNormalCount;
                colors = colorsLocal;
                colorCount = localColorCount;
            }
            catch
            {
                // Returns whatever was rented before the failure and rethrows, so ownership never
                // passes to the caller for a partly built set.
                if (verticesLocal != null) ArrayPool<double>.Shared.Return(verticesLocal, clearArray: false);
                if (cornersLocal != null) ArrayPool<int>.Shared.Return(cornersLocal, clearArray: false);
                if (normalsLocal != null) ArrayPool<double>.Shared.Return(normalsLocal, clearArray: false);
                if (colorsLocal != null) ArrayPool<float>.Shared.Return(colorsLocal, clearArray: false);
                throw;
            }
        }

        /// <summary>
        /// Reads a mesh from a ttmesh file using buffer-based transfer.
        /// The toolkit writes the mesh into a pooled byte[] which is deserialized
        /// in-process, eliminating temp .json file creation and file I/O overhead.
        /// </summary>
        public static void ReadFrom(this Mesh mesh, string ttmeshFile)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException(nameof(mesh));
            }
            if (string.IsNullOrWhiteSpace(ttmeshFile))
            {
                throw new ArgumentNullException(nameof(ttmeshFile));
            }

            // The file path itself is the Source name, so the response entries for this read are
            // keyed by that path.
            var sources = new List<Source>(1) { new Source() { Name = ttmeshFile } };
            var pOptions = new TTMESHInputOptions() { Sources = sources };
            ((Options)pOptions).Type = Options.FormatType.TTMESH10;
            // The input is typed TTMESH10 and the output MESHAPI15, so the toolkit reads the file
            // and produces mesh data instead of writing a file.
            var cOptions = new MESHAPIOutputOptions();
            ((Options)cOptions).Type = Options.FormatType.MESHAPI15;
            // Both output maps are supplied because the result can arrive as raw bytes in
            // outputBuffers or, through the callback set up in RunGeometryToolkit, as an already
            // deserialized Mesh in directOutput.
            var outputBuffers = new Dictionary<string, byte[]>(1, StringComparer.Ordinal);
            var directOutput = new Dictionary<string, Mesh>(1, StringComparer.Ordinal);
            try
            {
                string responseJson = null;
                if (!RunGeometryToolkit(pOptions, cOptions, null, null, outputBuffers, directOutput, ref responseJson))
                {
                    throw new MeshException("Error in RunGeometryToolkit for reading");
                }
                // The path's entry gives the name under which the output was stored, and an error
                // entry for the path is checked before that name is used.
                ScanToolkitResponse(responseJson, ttmeshFile, out string errorMessage, out string outputBufferName);
                if (errorMessage != null)
                {
                    throw new MeshException($"Toolkit error for {ttmeshFile}: {errorMessage}");
                }
                // No error but no output name still fails, since there is then no key to look up
                // either result with.
                if (string.IsNullOrEmpty(outputBufferName))
                {
                    throw new MeshException($"Toolkit response missing outputFile for {ttmeshFile}.");
                }
                // A direct result is copied into the caller's Mesh and the byte path is skipped;
                // the byte buffer is deserialized in place only when no direct result exists.
                if (directOutput.TryGetValue(outputBufferName, out Mesh directMesh))
                {
                    CopyMeshIntoExisting(directMesh, mesh);
                    return;
                }
                // A missing entry, a null array and a zero-length array all count as no output.
                if (!outputBuffers.TryGetValue(outputBufferName, out byte[] outputBytes) || outputBytes == null || outputBytes.Length == 0)
                {
                    throw new MeshException($"Toolkit did not produce mesh output buffer '{outputBufferName}'.");
                }
                MeshBinaryDeserializer.DeserializeIntoExistingMesh(outputBytes, mesh);
            }
            catch (MeshException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new MeshException("Failed to read mesh from " + ttmeshFile + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reads a ttmesh file using the direct-array handoff path: the toolkit hands its
        /// geometry back as primitive double/int/float arrays which we copy straight into
        /// the target Mesh's Vertices/Faces/colors, skipping the pooled-byte[] serialize+
        /// deserialize round trip of <see cref="ReadFrom(Mesh, string)"/>.
        /// </summary>
        public static void ReadFromDirectArrays(this Mesh mesh, string ttmeshFile)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException(nameof(mesh));
            }
            if (string.IsNullOrWhiteSpace(ttmeshFile))
            {
                throw new ArgumentNullException(nameof(ttmeshFile));
            }

            double[] vertices = null;
            int vertexCount = 0;
            int[] corners = null;
            int cornerCount = 0;
            double[] normals = null;
            int normalCount = 0;
            float[] colors = null;
            int colorCount = 0;
            try
            {
                // The callback copies the native data into pooled managed arrays; each count is an
                // element count, so Marshal.Copy moves exactly vCount doubles, cCount ints and so
                // on.
                Toolkit.ReadFlatArrays(ttmeshFile, (vPtr, vCount, cPtr, cCount, nPtr, nCount, colPtr, colCount) =>
                {
                    // Only non-empty data is rented and copied; an empty block leaves its variable
                    // null and its count 0, which UnflattenMesh reads as absent data.
                    if (vCount > 0)
                    {
                        vertexCount = vCount;
                        // Each array is assigned before its copy, so if the copy throws the
                        // finally block still returns it.
                        vertices = System.Buffers.ArrayPool<double>.Shared.Rent(vCount);
                        System.Runtime.InteropServices.Marshal.Copy(vPtr, vertices, 0, vCount);
                    }
                    if (cCount > 0)
                    {
                        cornerCount = cCount;
                        corners = System.Buffers.ArrayPool<int>.Shared.Rent(cCount);
                        System.Runtime.InteropServices.Marshal.Copy(cPtr, corners, 0, cCount);
                    }
                    if (nCount > 0)
                    {
                        normalCount = nCount;
                        normals = System.Buffers.ArrayPool<double>.Shared.Rent(nCount);
                        System.Runtime.InteropServices.Marshal.Copy(nPtr, normals, 0, nCount);
                    }
                    if (colCount > 0)
                    {
                        colorCount = colCount;
                        colors = System.Buffers.ArrayPool<float>.Shared.Rent(colCount);
                        System.Runtime.InteropServices.Marshal.Copy(colPtr, colors, 0, colCount);
                    }
                });

                // Conversion runs after ReadFlatArrays has returned, using only the managed
                // copies.
                UnflattenMesh(mesh, vertices, vertexCount, corners, cornerCount, normals, normalCount, colors, colorCount);
            }
            catch (MeshException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new MeshException("Failed to read mesh from " + ttmeshFile + ": " + ex.Message, ex);
            }
            finally
            {
                // The pooled arrays are returned whether the read succeeded or not; UnflattenMesh
                // builds new lists from them, so the mesh keeps no reference to these arrays.
                if (vertices != null) System.Buffers.ArrayPool<double>.Shared.Return(vertices, clearArray: false);
                if (corners != null) System.Buffers.ArrayPool<int>.Shared.Return(corners, clearArray: false);
                if (normals != null) System.Buffers.ArrayPool<double>.Shared.Return(normals, clearArray: false);
                if (colors != null) System.Buffers.ArrayPool<float>.Shared.Return(colors, clearArray: false);
            }
        }

        /// <summary>
        /// Batched variant of <see cref="ReadFromDirectArrays(Mesh, string)"/>. Reads every ttmesh
        /// file via direct array handoff, parallelizing across the batch. Returns a map of
        /// input-file-path to populated Mesh.
        /// </summary>
        public static Dictionary<string, Mesh> ReadFromDirectArrays(this IEnumerable<string> ttmeshFiles)
        {
            if (ttmeshFiles == null)
            {
                throw new ArgumentNullException(nameof(ttmeshFiles));
            }

            // The sequence is materialized once so Parallel.ForEach works over a fixed list.
            var filesList = ttmeshFiles.ToList();
            if (filesList.Count == 0)
            {
                return new Dictionary<string, Mesh>();
            }

            // A concurrent dictionary because tasks store results at the same time; with ordinal
            // keys, a path listed twice is read twice and whichever store happens last is kept.
            var result = new ConcurrentDictionary<string, Mesh>(StringComparer.Ordinal);
            Parallel.ForEach(filesList, ttmeshFile =>
            {
                try
                {
                    var m = new Mesh();
                    // Each file gets its own fresh Mesh; a failure is wrapped with that file's
                    // path and surfaces from Parallel.ForEach inside an AggregateException.
                    ReadFromDirectArrays(m, ttmeshFile);
                    result[ttmeshFile] = m;
                }
                catch (Exception ex)
                {
                    throw new MeshException("Failed to read mesh from " + ttmeshFile + ": " + ex.Message, ex);
                }
            });

            // Copied into a plain ordinal-keyed Dictionary to match the return type.
            return new Dictionary<string, Mesh>(result, StringComparer.Ordinal);
        }

        /// <summary>
        /// Copies the geometry contained in the flat primitive arrays produced by direct array
        /// handoff from the toolkit into a Mesh, overwriting its Vertices/Faces/color outputs.
        /// </summary>
        private static void UnflattenMesh(
            Mesh mesh,
            double[] vertices,
            int vertexCount,
            int[] corners,
            int cornerCount,
            double[] normals,
            int normalCount,
            float[] colors,
            int colorCount)
        {
            // Three values per vertex and three corners per face; for example, vertexCount 12 and
            // cornerCount 6 give 4 vertices and 2 faces, and integer division drops any leftover
            // values.
            int vCount = vertexCount / 3;
            int triCount = cornerCount / 3;
            bool hasNormals = normalCount > 0;
            bool hasColor = colorCount > 0;

            var verticesList = new List<Vertex>(vCount);
            // Rented arrays may be longer than the counts, so indexing is bounded by vCount and
            // triCount, not by array lengths.
            for (int i = 0; i < vCount; i++)
            {
                verticesList.Add(new Vertex(vertices[i * 3], vertices[i * 3 + 1], vertices[i * 3 + 2]));
            }

            var outputMeshFacets = new List<Face>(triCount);
            for (int i = 0; i < triCount; i++)
            {
                var face = new Face();
                int cBase = i * 3;
                face.Corners = new List<int>(3) { corners[cBase], corners[cBase + 1], corners[cBase + 2] };
                if (hasNormals)
                {
                    // Nine doubles per face, three normals of X, Y and Z; face i reads normals 9i
                    // through 9i+8.
                    int nBase = i * 9;
                    face.Normals = new List<Normal>(3)
                    {
                        new Normal(normals[nBase], normals[nBase + 1], normals[nBase + 2]),
                        new Normal(normals[nBase + 3], normals[nBase + 4], normals[nBase + 5]),
                        new Normal(normals[nBase + 6], normals[nBase + 7], normals[nBase + 8])
                    };
                }
                if (hasColor)
                {
                    // Twelve floats per face, RGBA for each of its three corners, matching the
                    // layout FlattenMesh writes.
                    int colorBase = i * 12;
                    float r0 = colors[colorBase], g0 = colors[colorBase + 1], b0 = colors[colorBase + 2], a0 = colors[colorBase + 3];
                    float r1 = colors[colorBase + 4], g1 = colors[colorBase + 5], b1 = colors[colorBase + 6], a1 = colors[colorBase + 7];
                    float r2 = colors[colorBase + 8], g2 = colors[colorBase + 9], b2 = colors[colorBase + 10], a2 = colors[colorBase + 11];
                    // Only a face whose three corner colors match exactly gets a FaceColor, since
                    // a face holds a single color; differing corners leave the face without one
                    // set here.
                    if (r0 == r1 && r0 == r2 && g0 == g1 && g0 == g2 && b0 == b1 && b0 == b2 && a0 == a1 && a0 == a2)
                    {
                        // Converts back by multiplying by 255 and truncating through the cast
                        // rather than rounding, so 0.5f gives 127.
                        face.FaceColor = new Color((int)(r0 * 255.0f), (int)(g0 * 255.0f), (int)(b0 * 255.0f), (int)(a0 * 255.0f));
                    }
                }
                outputMeshFacets.Add(face);
            }

            // Replaces the mesh's vertices and faces rather than appending to them; ID and
            // MeshColor are left untouched.
            mesh.Vertices = verticesList;
            mesh.Faces = outputMeshFacets;
            // Color output is requested exactly when the file carried color data.
            mesh.WantOutputColorInfo = hasColor;
        }

        /// <summary>
        /// Reads a mesh from ttmesh file contents represented as an array of bytes.
        /// </summary>
        public static void ReadFromTTMeshBuffer(this Mesh mesh, byte[] ttmeshBuffer)
        {
            // Null and zero-length buffers both raise ArgumentNullException before any toolkit
            // work.
            if (ttmeshBuffer == null || ttmeshBuffer.Length == 0)
            {
                throw new ArgumentNullException(nameof(ttmeshBuffer));
            }

            string inputBufferName = MakeTtmeshInputBufferName();
            var inputBuffers = new Dictionary<string, byte[]>(1, StringComparer.Ordinal)
            {
                [inputBufferName] = ttmeshBuffer
            };
            var outputBuffers = new Dictionary<string, byte[]>(1, StringComparer.Ordinal);
            var directOutput = new Dictionary<string, Mesh>(1, StringComparer.Ordinal);
            var sources = new List<Source>(1) { new Source() { Name = inputBufferName } };
            // The source is named by the buffer key and flagged with IsBuffer; no size map is
            // passed for this input.
            var pOptions = new TTMESHInputOptions(sources) { IsBuffer = true };
            var cOptions = new MESHAPIOutputOptions();
            ((Options)cOptions).Type = Options.FormatType.MESHAPI15;

            try
            {
                string responseJson = null;
                if (!RunGeometryToolkit(pOptions, cOptions, inputBuffers, null, outputBuffers, directOutput, ref responseJson))
                {
                    throw new MeshException("Error running GeometryToolkit for TTMesh buffer.");
                }
                // Same lookup sequence as the file-based single read: error entry, output name,
                // direct Mesh, then bytes.
                ScanToolkitResponse(responseJson, inputBufferName, out string errorMessage, out string outputBufferName);
                if (errorMessage != null)
                {
                    throw new MeshException($"Toolkit error for {inputBufferName}: {errorMessage}");
                }
                if (string.IsNullOrEmpty(outputBufferName))
                {
                    throw new MeshException("Toolkit did not return mesh output for the TTMesh buffer.");
                }
                if (directOutput.TryGetValue(outputBufferName, out Mesh directMesh))
                {
                    CopyMeshIntoExisting(directMesh, mesh);
                    return;
                }
                if (!outputBuffers.TryGetValue(outputBufferName, out byte[] outputBytes) || outputBytes == null || outputBytes.Length == 0)
                {
                    throw new MeshException($"Toolkit did not produce mesh output buffer '{outputBufferName}'.");
                }
                MeshBinaryDeserializer.DeserializeIntoExistingMesh(outputBytes, mesh);
            }
            catch (MeshException)
            {
                throw;
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException raised inside the try also passes through unwrapped,
                // like a MeshException.
                throw;
            }
            catch (Exception ex)
            {
                throw new MeshException("Failed to read mesh from buffer: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reads meshes from a list of ttmesh files, returning a dictionary mapping input file path to mesh.
        /// Uses GeometryToolkit with native buffer IO (no temp files), then deserializes in-process.
        /// </summary>
        /// <param name="ttmeshFiles">List of ttmesh file paths.</param>
        /// <returns>Dictionary of input file path to successfully read Mesh.</returns>
        public static Dictionary<string, Mesh> ReadFrom(this IEnumerable<string> ttmeshFiles)
        {
            // Files that fail are left out of the result instead of raising, unless the response
            // as a whole has no entries.
            var returnValue = new Dictionary<string, Mesh>();
            var filesList = ttmeshFiles.ToList();
            if (filesList.Count == 0)
            {
                return returnValue;
            }

            // Each path is its own Source, all files go through one toolkit call, and response
            // entries are keyed by path.
            var sources = filesList.Select(file => new Source() { Name = file }).ToList();
            var pOptions = new TTMESHInputOptions() { Sources = sources };
            ((Options)pOptions).Type = Options.FormatType.TTMESH10;
            var cOptions = new MESHAPIOutputOptions();
            ((Options)cOptions).Type = Options.FormatType.MESHAPI15;
            var outputBuffers = new Dictionary<string, byte[]>(filesList.Count, StringComparer.Ordinal);
            var directOutput = new Dictionary<string, Mesh>(filesList.Count, StringComparer.Ordinal);

            try
            {
                string responseJson = null;
                if (!RunGeometryToolkit(pOptions, cOptions, null, null, outputBuffers, directOutput, ref responseJson))
                {
                    throw new MeshException("Error in RunGeometryToolkit for batch processing");
                }
                var perMesh = ScanToolkitResponseBatch(responseJson);
                // A response with no entries, whether empty text or not starting with an object,
                // fails the whole batch; after that each file is judged on its own.
                if (perMesh.Count == 0)
                {
                    throw new MeshException("Empty response from GeometryToolkit");
                }
                foreach (string inputFile in filesList)
                {
                    // For each file, a missing entry, a reported error, a missing output name, or
                    // missing or empty bytes skip the file silently; a direct Mesh is preferred
                    // over bytes.
                    if (!perMesh.TryGetValue(inputFile, out var entry)) continue;
                    if (entry.ErrorMessage != null) continue;
                    if (string.IsNullOrEmpty(entry.OutputBufferName)) continue;
                    if (directOutput.TryGetValue(entry.OutputBufferName, out Mesh directMesh))
                    {
                        returnValue[inputFile] = directMesh;
                        continue;
                    }
                    if (!outputBuffers.TryGetValue(entry.OutputBufferName, out byte[] outputBytes)) continue;
                    if (outputBytes == null || outputBytes.Length == 0) continue;
                    returnValue[inputFile] = MeshBinaryDeserializer.DeserializeFromBytes(outputBytes);
                }
            }
            catch (Exception ex)
            {
                // Every exception here, MeshException included, is wrapped again with the batch
                // message.
                throw new MeshException("Failed to read mesh: " + ex.Message, ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns a temp JSON file name for the given mesh's ID.
        /// A new random folder is created under the system temp path; the file name is built from inMesh.ID.
        /// </summary>
        public static string TempJSONFileName(Mesh inMesh)
        {
            // Each call creates a newly named random folder, so calls get separate folders even
            // for the same mesh; only the folder is created, not the file. For example, ID 42
            // yields "<temp>/<random>/42.json".
            string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            return Path.Combine(tempPath, inMesh.ID + ".json");
        }

        /// <summary>
        /// Returns a temp folder path: a new random folder under the system temp path,
        /// created if it doesn't exist.
        /// </summary>
        public static string TempJSONPath(Mesh inMesh)
        {
            // Same folder creation as TempJSONFileName, returning the folder rather than a file
            // path inside it.
            string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            return tempPath;
        }

        /// <summary>
        /// Finds the two entries for one identifier in a response that is a single JSON object:
        /// "&lt;identifier&gt;" holds an object whose outputFile names the produced output, and
        /// "&lt;identifier&gt;_ToolkitError" holds the error. Both outs stay null when the response
        /// or identifier is empty, when the response does not start with an object, or when the
        /// entries are absent; other properties are skipped whole.
        /// </summary>
        private static void ScanToolkitResponse(
            string responseJson,
            string identifier,
            out string errorMessage,
            out string outputBufferName)
        {
            errorMessage = null;
            outputBufferName = null;
            if (string.IsNullOrEmpty(responseJson) || string.IsNullOrEmpty(identifier))
            {
                return;
            }

            // Example: identifier "m3" gives the error key "m3_ToolkitError"; name comparisons
            // here are exact and case-sensitive.
            string errorKey = identifier + "_ToolkitError";

            using var stringReader = new StringReader(responseJson);
            using var reader = new JsonTextReader(stringReader);

            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
            {
                return;
            }
            // The loop stops at the first token that is not a property name, normally the closing
            // brace of the top-level object, so each branch must leave the reader on the last
            // token of its property's value.
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                string name = (string)reader.Value;
                if (name == errorKey)
                {
                    // An error entry without a readable message still counts as an error, reported
                    // as "Unknown error".
                    errorMessage = ReadErrorMessage(reader) ?? "Unknown error";
                }
                else if (name == identifier)
                {
                    outputBufferName = ReadNestedOutputFile(reader);
                }
                else
                {
                    reader.Skip();
                }
            }
        }

        /// <summary>
        /// Reads one property value as an error message: a plain string is returned as is, an
        /// object yields its "errorMessage" string, and any other value is skipped and gives null.
        /// In each case the reader ends on the value's last token, as the callers' loops require.
        /// </summary>
        private static string ReadErrorMessage(JsonTextReader reader)
        {
            if (!reader.Read())
            {
                return null;
            }
            if (reader.TokenType == JsonToken.String)
            {
                return reader.Value?.ToString();
            }
            if (reader.TokenType != JsonToken.StartObject)
            {
                reader.Skip();
                return null;
            }
            string result = null;
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                // Non-string errorMessage values and other properties are skipped whole, so nested
                // objects or arrays do not end the loop early.
                if ((string)reader.Value == "errorMessage" && reader.Read())
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        result = (string)reader.Value;
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
            return result;
        }

        /// <summary>
        /// Scans the toolkit response for every mesh result and returns a dictionary of
        /// identifier -> (errorMessage, outputBufferName). Comparison is case-sensitive.
        /// </summary>
        private static Dictionary<string, (string ErrorMessage, string OutputBufferName)> ScanToolkitResponseBatch(string responseJson)
        {
            // The ordinal comparer keeps identifiers and file paths case-sensitive.
            var result = new Dictionary<string, (string ErrorMessage, string OutputBufferName)>(StringComparer.Ordinal);
            if (string.IsNullOrEmpty(responseJson))
            {
                return result;
            }

            using var stringReader = new StringReader(responseJson);
            using var reader = new JsonTextReader(stringReader);

            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
            {
                return result;
            }
            // Every top-level property counts as a result: a name ending in "_ToolkitError" is an
            // error for the name without that suffix, and any other name is an output entry.
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                string name = (string)reader.Value;
                if (name.EndsWith("_ToolkitError", StringComparison.Ordinal))
                {
                    string id = name.Substring(0, name.Length - "_ToolkitError".Length);
                    string errorString = ReadErrorMessage(reader) ?? "Unknown error";
                    // Error and output entries for one identifier may come in either order;
                    // TryGetValue leaves the default tuple when absent, so the other half is kept
                    // and only this half is replaced.
                    result.TryGetValue(id, out var existing);
                    result[id] = (errorString, existing.OutputBufferName);
                }
                else
                {
                    string outputBufferName = ReadNestedOutputFile(reader);
                    result.TryGetValue(name, out var existing);
                    result[name] = (existing.ErrorMessage, outputBufferName);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads an identifier's value, expecting an object, and returns its "outputFile" string; a
        /// non-object value, a missing or non-string outputFile, or an empty string all yield null.
        /// </summary>
        private static string ReadNestedOutputFile(JsonTextReader reader)
        {
            if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
            {
                return null;
            }
            string outputFile = null;
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                if ((string)reader.Value == "outputFile" && reader.Read())
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        outputFile = (string)reader.Value;
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
            if (!string.IsNullOrEmpty(outputFile))
            {
                return outputFile;
            }
            return null;
        }

        /// <summary>
        /// Runs the toolkit once with the given options and buffer maps and stores the JSON it
        /// returns in responseJson. Returns true once Run completes; any exception from setup or
        /// from Run is logged with its stack trace and rethrown as a MeshException carrying the
        /// original as inner exception.
        /// </summary>
        private static bool RunGeometryToolkit(
            InputOptions inputOptions,
            OutputOptions outputOptions,
            IDictionary<string, byte[]> inputBuffers,
            IDictionary<string, int> inputBufferSizes,
            IDictionary<string, byte[]> outputBuffers,
            IDictionary<string, Mesh> directOutputMeshes,
            ref string responseJson)
        {
            var nativeLogger = new Logger();
            // The ToolkitLogger is disposed when the method exits, after Run is done with its log
            // file.
            using var toolkitLogger = new ToolkitLogger(nativeLogger);
            bool bSucceeded = false;

            try
            {
                var toolkit = new Toolkit()
                {
                    InOptions = inputOptions,
                    OutOptions = outputOptions,
                    InputBuffers = inputBuffers,
                    InputBufferSizes = inputBufferSizes,
                    OutputBuffers = outputBuffers
                };
                // With a direct-output map, each output the toolkit hands back by pointer and
                // length is deserialized into a new Mesh and stored under the toolkit's name for
                // it; readers look that name up from the outputFile in the response.
                if (directOutputMeshes != null)
                {
                    toolkit.DirectOutputHandler = (name, ptr, len) =>
                    {
                        var m = new Mesh();
                        MeshBinaryDeserializer.DeserializeIntoExistingMesh(ptr, len, m);
                        directOutputMeshes[name] = m;
                    };
                }
                // The toolkit is given a log file only while logging is active.
                if (toolkitLogger.IsLogging)
                {
                    toolkit.LogFile = toolkitLogger.LogFile;
                }

                nativeLogger.Log(Logger.Level.tkINFO, $"Running GeometryToolkit:{toolkit.DllVersion}", null);
                responseJson = toolkit.Run();
                bSucceeded = true;
            }
            catch (Exception ex)
            {
                nativeLogger.Log(Logger.Level.tkERROR, $"Failed to invoke GeometryToolkit DLL: {ex.Message}\n{ex.StackTrace}", null);
                throw new MeshException("Cannot run Toolkit." + ex.Message, ex);
            }
            return bSucceeded;
        }

        /// <summary>
        /// Copies all data from a temporary Mesh into an existing target Mesh instance.
        /// This is used by buffer-based toolkit output paths.
        /// </summary>
        private static void CopyMeshIntoExisting(Mesh source, Mesh target)
        {
            // Overwrites the target's ID, color settings and geometry with the source's values, so
            // the caller's own Mesh instance holds the result of the read.
            target.ID = source.ID;
            target.WantOutputColorInfo = source.WantOutputColorInfo;
            target.MeshColor = source.MeshColor;
            target.Vertices = source.Vertices;
            target.Faces = source.Faces;
        }
    }

}
