// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Autodesk.NativeInterop
{
    /// <summary>
    /// The engine side of the BREP buffers that 011's BRepBinarySerializer writes (little-endian).
    /// v1, one body: "BREP", u32 1, u32 id length, u32 vertex count, u32 edge count, u32 lump
    /// count, 12 reserved bytes; the id and a 0 byte; 16 doubles of transform; per vertex 3 doubles,
    /// u8 colour flag [4 doubles]; then edges and topology, which the engine keeps as they are.
    /// v2, several bodies: "BREP", u32 2, u32 body count, 20 reserved bytes, then per body a u64
    /// byte count and a v1 payload.
    /// </summary>
    internal static class BRepBuffer
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("BREP");

        /// <summary>
        /// The v1 payloads of a buffer: itself for v1, the bodies it holds for v2.
        /// </summary>
        public static List<byte[]> SplitBodies(byte[] data)
        {
            uint version = ReadHeader(data);
            if (version == 1)
            {
                return new List<byte[]> { data };
            }
            if (version != 2)
            {
                throw new InvalidDataException($"Unsupported BREP buffer version {version}.");
            }
            var bodies = new List<byte[]>();
            int count = (int)BitConverter.ToUInt32(data, 8);
            int position = 32;
            for (int i = 0; i < count; i++)
            {
                int size = checked((int)BitConverter.ToUInt64(data, position));
                position += 8;
                if (size > data.Length - position)
                {
                    throw new InvalidDataException("BREP buffer is truncated.");
                }
                bodies.Add(data.AsSpan(position, size).ToArray());
                position += size;
            }
            return bodies;
        }

        /// <summary>
        /// Vertex positions of a v1 payload, as {x, y, z}.
        /// </summary>
        public static List<double[]> ReadVertices(byte[] body)
        {
            if (ReadHeader(body) != 1)
            {
                throw new InvalidDataException("Body is not a BREP v1 payload.");
            }
            int idLength = (int)BitConverter.ToUInt32(body, 8);
            int vertexCount = (int)BitConverter.ToUInt32(body, 12);
            int position = 36 + idLength + 1 + 16 * 8;
            var vertices = new List<double[]>(vertexCount);
            for (int i = 0; i < vertexCount; i++)
            {
                vertices.Add(new[]
                {
                    BitConverter.ToDouble(body, position),
                    BitConverter.ToDouble(body, position + 8),
                    BitConverter.ToDouble(body, position + 16)
                });
                position += 24;
                // A vertex colour (4 doubles) follows a set flag.
                position += body[position] != 0 ? 33 : 1;
            }
            return vertices;
        }

        private static uint ReadHeader(byte[] data)
        {
            if (data.Length < 32 || !data.AsSpan(0, 4).SequenceEqual(Magic))
            {
                throw new InvalidDataException("Input buffer is not a BREP buffer.");
            }
            return BitConverter.ToUInt32(data, 4);
        }
    }
}
