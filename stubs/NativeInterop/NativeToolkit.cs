// STAND-IN: a plain stand-in of the native geometry toolkit engine (a CAD kernel) and its interop
// layer, which this program calls but which is not in the tree. It is compiled into
// 004_AutodeskGeometryToolkit with the rest of stubs/NativeInterop, because its option bases
// derive from that project's Options. Every answer is computed from the request:
// - MESHAPI buffers (MESH v1) to .ttmesh files and back, and flat arrays to and from .ttmesh
//   files, in the stand-ins' own .ttmesh layout (stubs/Formats/TtMeshFile.cs);
// - BREPAPI buffers (BREP v1/v2) to SAT-family files and back to BREP v1 buffers, in the
//   stand-ins' own SAT-family layout (stubs/Formats/AsmFile.cs);
// - BOUNDINGBOX of bodies: the axis-aligned box of their vertices, with an identity rotation;
// - DEBUGCHECKSUM: the lines in which the two checksums differ.
// What needs a real kernel (tessellating bodies into meshes) and files this program's stand-ins
// did not write are answered as a failure of that source: "<source>_ToolkitError".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.NativeInterop.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn.Formats;

namespace Autodesk.NativeInterop
{
    /// <summary>
    /// Entry points of the native toolkit.
    /// </summary>
    public static class NativeToolkit
    {
        /// <summary>
        /// Runs one request over each of its sources and returns the response JSON, keyed by
        /// source name: {"outputFile": ...}, {"outputFiles": [...]}, {"boundingBox": "..."} or
        /// {"checksumDifference": ...}; a source that fails gets "&lt;name&gt;_ToolkitError"
        /// {"errorMessage": ...} instead.
        /// </summary>
        public static string Run(string optionsJson, IDictionary<string, byte[]> inputBuffers, IDictionary<string, int> inputBufferSizes,
                                 IDictionary<string, byte[]> outputBuffers, Action<string, IntPtr, int> directOutputHandler)
        {
            var request = RunRequest.Parse(optionsJson);
            var response = new JObject();
            var log = new List<string>();
            for (int index = 0; index < request.Sources.Count; index++)
            {
                string name = (string)request.Sources[index]["name"];
                try
                {
                    response[name] = RunSource(request, index, inputBuffers, inputBufferSizes, outputBuffers, directOutputHandler);
                    log.Add($"{request.InputType} -> {request.OutputType}: {name}");
                }
                catch (Exception e)
                {
                    response[name + "_ToolkitError"] = new JObject { ["errorMessage"] = e.Message };
                    log.Add($"{request.InputType} -> {request.OutputType}: {name} failed: {e.Message}");
                }
            }
            if (!string.IsNullOrWhiteSpace(request.LogFile))
            {
                File.AppendAllLines(request.LogFile, log);
            }
            return response.ToString(Formatting.None);
        }

        private static JObject RunSource(RunRequest request, int index, IDictionary<string, byte[]> inputBuffers, IDictionary<string, int> inputBufferSizes,
                                         IDictionary<string, byte[]> outputBuffers, Action<string, IntPtr, int> directOutputHandler)
        {
            var source = request.Sources[index];
            string name = (string)source["name"];
            string input = request.InputType;
            string output = request.OutputType;

            if (input == "debugchecksum" && output == "debugchecksum")
            {
                return CompareChecksums((string)request.Input["checksum-base"], (string)request.Input["checksum-current"]);
            }

            byte[] data = ReadSource(request, name, inputBuffers, inputBufferSizes);
            bool isMeshInput = input == "meshapi" || input == "meshapi15";
            bool isMeshOutput = output == "meshapi" || output == "meshapi15";

            if (isMeshInput && output == "ttmesh")
            {
                var mesh = MeshBuffer.Read(data);
                string fileName = (string)source["output-file-name"] ?? (string)request.Output["file-name"] ?? name + ".ttmesh";
                string path = Path.Combine((string)request.Output["output-folder"], fileName);
                mesh.Write(path);
                return new JObject { ["outputFile"] = path };
            }
            if ((input == "ttmesh" || input == "ttmesh10") && isMeshOutput)
            {
                var mesh = TtMeshFile.Read(new MemoryStream(data), name);
                string meshId = (string)request.Output["mesh-id"] ?? Guid.NewGuid().ToString();
                bool anyColor = mesh.MeshColor != null || mesh.Faces.Any(f => f.Color != null);
                bool wantColor = (bool?)request.Output["want-colors-for-polygon"] ?? anyColor;
                byte[] bytes = MeshBuffer.Write(mesh, string.IsNullOrEmpty(mesh.Id) ? meshId : mesh.Id, wantColor);
                string outputName = $"{meshId}_{index}";
                Deliver(outputName, bytes, outputBuffers, directOutputHandler);
                return new JObject { ["outputFile"] = outputName };
            }
            if (input == "brepapi" && output == "sat")
            {
                var file = new AsmFile { Bodies = BRepBuffer.SplitBodies(data) };
                string path = (string)request.Output["file-path"];
                file.Write(path, (bool?)request.Output["is-text"] == true);
                return new JObject { ["outputFile"] = path };
            }
            if (input == "sat" && output == "brepapi")
            {
                var names = new JArray();
                var bodies = AsmFile.Read(data, name).Bodies;
                for (int i = 0; i < bodies.Count; i++)
                {
                    string outputName = $"{name}_body{i}";
                    outputBuffers[outputName] = bodies[i];
                    names.Add(outputName);
                }
                return new JObject { ["outputFiles"] = names };
            }
            if ((input == "brepapi" || input == "sat") && output == "boundingbox")
            {
                var bodies = input == "sat" ? AsmFile.Read(data, name).Bodies : BRepBuffer.SplitBodies(data);
                return new JObject { ["boundingBox"] = BoundingBox(bodies, (string)request.Output["boundingbox-type"]) };
            }
            if ((input == "brepapi" || input == "sat") && isMeshOutput)
            {
                throw new NotSupportedException("Tessellating bodies into a mesh needs a geometry kernel, which the native toolkit stand-in does not have.");
            }
            throw new NotSupportedException($"The native toolkit stand-in does not convert {input} to {output}.");
        }

        /// <summary>
        /// The bytes of one source: its input buffer, cut to its given size, or its file.
        /// </summary>
        private static byte[] ReadSource(RunRequest request, string name, IDictionary<string, byte[]> inputBuffers, IDictionary<string, int> inputBufferSizes)
        {
            if (!request.SourcesAreBuffers)
            {
                return File.ReadAllBytes(name);
            }
            if (inputBuffers == null || !inputBuffers.TryGetValue(name, out byte[] buffer) || buffer == null)
            {
                throw new InvalidOperationException($"No input buffer named '{name}'.");
            }
            if (inputBufferSizes != null && inputBufferSizes.TryGetValue(name, out int size) && size < buffer.Length)
            {
                return buffer.AsSpan(0, size).ToArray();
            }
            return buffer;
        }

        /// <summary>
        /// Hands a result to the direct output handler when there is one, else to the output
        /// buffers.
        /// </summary>
        private static void Deliver(string name, byte[] bytes, IDictionary<string, byte[]> outputBuffers, Action<string, IntPtr, int> directOutputHandler)
        {
            if (directOutputHandler == null)
            {
                outputBuffers[name] = bytes;
                return;
            }
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                directOutputHandler(name, handle.AddrOfPinnedObject(), bytes.Length);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// The box of every vertex of the bodies, as the JSON string the callers parse.
        /// </summary>
        private static string BoundingBox(List<byte[]> bodies, string boundingBoxType)
        {
            var vertices = bodies.SelectMany(BRepBuffer.ReadVertices).ToList();
            if (vertices.Count == 0)
            {
                throw new InvalidDataException("The bodies have no vertices.");
            }
            var min = new JArray(Enumerable.Range(0, 3).Select(i => vertices.Min(v => v[i])));
            var max = new JArray(Enumerable.Range(0, 3).Select(i => vertices.Max(v => v[i])));
            var rotation = new JArray(Enumerable.Range(0, 16).Select(i => i % 5 == 0 ? 1.0 : 0.0));
            return new JObject
            {
                ["min"] = min,
                ["max"] = max,
                ["boundingBoxType"] = boundingBoxType,
                ["rotationTransform"] = rotation
            }.ToString(Formatting.None);
        }

        /// <summary>
        /// Empty when the checksums are equal; else "checksumDifference" lists each line that
        /// differs.
        /// </summary>
        private static JObject CompareChecksums(string checksumBase, string checksumCurrent)
        {
            if (checksumBase == checksumCurrent)
            {
                return new JObject();
            }
            var baseLines = checksumBase.Split('\n');
            var currentLines = checksumCurrent.Split('\n');
            var differences = new List<string>();
            for (int i = 0; i < Math.Max(baseLines.Length, currentLines.Length); i++)
            {
                string b = i < baseLines.Length ? baseLines[i] : "";
                string c = i < currentLines.Length ? currentLines[i] : "";
                if (b != c)
                {
                    differences.Add($"line {i + 1}: base \"{b}\", current \"{c}\"");
                }
            }
            return new JObject { ["checksumDifference"] = string.Join("\n", differences) };
        }

        /// <summary>
        /// Reads a .ttmesh file and hands its geometry to onData as flat arrays, in the order
        /// WriteFlatArrays takes them: 3 doubles a vertex, the corners of every face, 3 doubles a
        /// corner normal (when every face has them) and 4 floats RGBA a corner (when the mesh or a
        /// face has a colour; a face without one takes the mesh colour, or mid grey).
        /// </summary>
        public static void ReadFlatArrays(string inputPath, Action<IntPtr, int, IntPtr, int, IntPtr, int, IntPtr, int> onData)
        {
            var mesh = TtMeshFile.Read(inputPath);
            double[] vertices = mesh.Vertices.ToArray();
            int[] corners = mesh.Faces.SelectMany(f => f.Corners).ToArray();
            bool allNormals = mesh.Faces.Count > 0 && mesh.Faces.All(f => f.Normals.Length == f.Corners.Length * 3);
            double[] normals = allNormals ? mesh.Faces.SelectMany(f => f.Normals).ToArray() : Array.Empty<double>();
            bool anyColor = mesh.MeshColor != null || mesh.Faces.Any(f => f.Color != null);
            float[] grey = { 127 / 255f, 127 / 255f, 127 / 255f, 1f };
            float[] colors = anyColor
                ? mesh.Faces.SelectMany(f => f.Corners.SelectMany(_ => f.Color ?? mesh.MeshColor ?? grey)).ToArray()
                : Array.Empty<float>();

            var handles = new[] { GCHandle.Alloc(vertices, GCHandleType.Pinned), GCHandle.Alloc(corners, GCHandleType.Pinned),
                                  GCHandle.Alloc(normals, GCHandleType.Pinned), GCHandle.Alloc(colors, GCHandleType.Pinned) };
            try
            {
                onData(handles[0].AddrOfPinnedObject(), vertices.Length, handles[1].AddrOfPinnedObject(), corners.Length,
                       handles[2].AddrOfPinnedObject(), normals.Length, handles[3].AddrOfPinnedObject(), colors.Length);
            }
            finally
            {
                foreach (var handle in handles) handle.Free();
            }
        }

        /// <summary>
        /// Writes triangles given as flat arrays to a .ttmesh file. Counts are element counts and
        /// the arrays may be longer. Normals are 9 doubles a triangle, colours 12 floats a
        /// triangle, of which the first corner's RGBA becomes the face colour.
        /// </summary>
        public static void WriteFlatArrays(double[] vertices, int vertexCount, int[] corners, int cornerCount,
                                           double[] normals, int normalCount, float[] colors, int colorCount,
                                           string outputPath)
        {
            var mesh = new TtMeshFile();
            mesh.Vertices.AddRange(vertices.Take(vertexCount));
            for (int t = 0; t < cornerCount / 3; t++)
            {
                mesh.Faces.Add(new TtMeshFile.Face
                {
                    Corners = corners.AsSpan(t * 3, 3).ToArray(),
                    Normals = normalCount > 0 ? normals.AsSpan(t * 9, 9).ToArray() : Array.Empty<double>(),
                    Color = colorCount > 0 ? colors.AsSpan(t * 12, 4).ToArray() : null
                });
            }
            mesh.Write(outputPath);
        }
    }
}
