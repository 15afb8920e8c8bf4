/*
 * Writes a Mesh in the binary layout MeshBinaryDeserializer reads: a 32-byte header, the UTF-8 ID
 * with a zero terminator, an optional RGBA mesh colour, packed vertex coordinates, then one
 * variable-length record per face. Every entry point first calls GetSerializationMetrics, which
 * measures the ID once and sums every field plus 64 spare bytes. SerializeMeshToBuffer then fills
 * a buffer of at least that size from offset 0. The three public writers differ only in who
 * supplies the buffer: a new array, the caller's array, or one rented from ArrayPool<byte>.Shared.
 */
using System;
using System.Buffers;
using System.Text;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.MeshAPI
{
    /// <summary>
    /// High-performance binary serializer for Mesh objects.
    /// </summary>
    public static class MeshBinarySerializer
    {
        private static readonly byte[] MAGIC_BYTES = Encoding.ASCII.GetBytes("MESH");
        private const uint FORMAT_VERSION = 1;

        /// <summary>
        /// Pairs a rented array with the computed byte count; the array may be longer than Length,
        /// and nothing here returns it to the pool, so that stays with whoever holds the struct.
        /// </summary>
        public readonly struct PooledMeshBuffer
        {
            public PooledMeshBuffer(byte[] buffer, int length)
            {
                Buffer = buffer;
                Length = length;
            }

            public byte[] Buffer { get; }

            public int Length { get; }
        }

        /// <summary>
        /// Returns the size SerializeToBuffer demands, padding included, so callers can size their
        /// own buffer first.
        /// </summary>
        public static int GetSerializedByteCount(Mesh mesh)
        {
            if (mesh == null)
                throw new ArgumentNullException(nameof(mesh));

            var (_, byteCount) = GetSerializationMetrics(mesh);
            return byteCount;
        }
        
        public static byte[] SerializeToBytes(Mesh mesh)
        {
            if (mesh == null)
                throw new ArgumentNullException(nameof(mesh));

            var (idByteCount, expectedBytes) = GetSerializationMetrics(mesh);
            // The data written fills all but the last 64 bytes of this array, which stay zero.
            var bytes = new byte[expectedBytes];
            SerializeMeshToBuffer(mesh, bytes, idByteCount);
            return bytes;
        }

        public static void SerializeToBuffer(Mesh mesh, byte[] destination, int byteCount)
        {
            if (mesh == null)
                throw new ArgumentNullException(nameof(mesh));
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));
            // byteCount is how much of destination the caller allows; it must cover the full
            // computed size including the 64 spare bytes, although only that size minus 64 is
            // written.
            if (byteCount < 0 || byteCount > destination.Length)
                throw new ArgumentOutOfRangeException(nameof(byteCount));

            var (idByteCount, expectedBytes) = GetSerializationMetrics(mesh);

            if (byteCount < expectedBytes)
                throw new ArgumentException("byteCount is smaller than the serialized mesh.", nameof(byteCount));

            SerializeMeshToBuffer(mesh, destination, idByteCount);
        }

        public static PooledMeshBuffer SerializeToPooledBuffer(Mesh mesh)
        {
            if (mesh == null)
                throw new ArgumentNullException(nameof(mesh));

            var (idByteCount, byteCount) = GetSerializationMetrics(mesh);
            // Rent may return a larger array that holds earlier contents; reserved and padding
            // bytes are not cleared, and the deserializer ignores reserved bytes and stops after
            // the last face.
            var rentedBuffer = ArrayPool<byte>.Shared.Rent(byteCount);
            SerializeMeshToBuffer(mesh, rentedBuffer, idByteCount);
            return new PooledMeshBuffer(rentedBuffer, byteCount);
        }

        private static int GetIdByteCount(Mesh mesh)
        {
            // UTF-8 byte count, not character count, because non-ASCII characters take several
            // bytes; a null ID counts as empty, matching SerializeMeshToBuffer.
            return Encoding.UTF8.GetByteCount(mesh.ID ?? String.Empty);
        }

        private static (int idByteCount, int byteCount) GetSerializationMetrics(Mesh mesh)
        {
            int idByteCount = GetIdByteCount(mesh);
            // The ID byte count is measured once and passed to both sizing and writing, so the
            // header length field and the bytes written agree.
            int byteCount = ComputeSerializedByteCount(mesh, idByteCount);
            return (idByteCount, byteCount);
        }

        private static int ComputeSerializedByteCount(Mesh mesh, int idByteCount)
        {
            long bufferSize = CalculateBufferSize(mesh, idByteCount);

            // Summed as long so large meshes cannot wrap; totals that do not fit an array length
            // are rejected before allocation.
            if (bufferSize <= 0 || bufferSize > Int32.MaxValue)
                throw new InvalidOperationException("Computed mesh buffer size is invalid.");

            return (int)bufferSize;
        }

        /// <summary>
        /// Empty ID, no mesh colour, 3 vertices and one face with 3 corners, no normals and no
        /// colour: 32 header + 1 terminator + 72 vertex bytes + 21 face bytes (4 + 12 + 4 + 0 + 1)
        /// + 64 = 190.
        /// </summary>
        private static long CalculateBufferSize(Mesh mesh, int idByteCount)
        {
            long size = 0;

            // Header
            size += 4; // magic
            size += 4; // version
            size += 4; // id length
            size += 4; // vertex count
            size += 4; // face count
            size += 1; // has mesh color
            size += 1; // wantoutputcolor

            // Reserved
            size += 10;

            // ID string
            size += (idByteCount + 1);

            // Mesh color
            if (mesh.MeshColor != null)
                size += 4; // RGBA

            // Vertices (3 doubles per vertex)
            size += (mesh.Vertices.Count * 24L); // 3 doubles * 8 bytes

            // Faces
            var faces = mesh.Faces;
            var faceCount = faces.Count;
            for (int faceIndex = 0; faceIndex < faceCount; faceIndex++)
            {
                Face face = faces[faceIndex];

                // Corner count + corners
                size += 4; // corner count
                size += face.Corners.Count * 4L; // 4 bytes per index

                // Normal count + normals
                size += 4L; // normal count
                size += face.Normals.Count * 24L; // 3 doubles * 8 bytes per normal

                size += 1; // has face color
                if (face.FaceColor != null)
                    size += 4; // RGBA
            }

            // Padding to 64-byte boundary
            size += 64; // Just add max padding

            return size;
        }

        private static int SerializeMeshToBuffer(Mesh mesh, byte[] bytes, int idByteCount)
        {
            int position = 0;
            // A null ID is written as length 0 followed by the terminator alone.
            var id = mesh.ID ?? String.Empty;

            // Header
            Buffer.BlockCopy(MAGIC_BYTES, 0, bytes, position, MAGIC_BYTES.Length);
            position += MAGIC_BYTES.Length;
            WriteUInt32(bytes, ref position, FORMAT_VERSION);
            WriteUInt32(bytes, ref position, (uint)idByteCount);
            WriteUInt32(bytes, ref position, (uint)mesh.Vertices.Count);
            WriteUInt32(bytes, ref position, (uint)mesh.Faces.Count);
            bytes[position++] = (byte)(mesh.MeshColor == null ? 0 : 1);
            bytes[position++] = (byte)(mesh.WantOutputColorInfo ? 1 : 0);
            // Reserved bytes are skipped, not written, so they keep whatever the destination held;
            // in a new array that is zero.
            position += 10; // Reserved

            // ID - write directly without intermediate copy
            Encoding.UTF8.GetBytes(id, 0, id.Length, bytes, position);
            // Advances by the measured UTF-8 byte count, not id.Length, since the two differ for
            // multi-byte characters.
            position += idByteCount;
            bytes[position++] = 0; // null terminator

            // Mesh color
            if (mesh.MeshColor != null)
            {
                bytes[position++] = (byte)mesh.MeshColor.Red;
                bytes[position++] = (byte)mesh.MeshColor.Green;
                bytes[position++] = (byte)mesh.MeshColor.Blue;
                bytes[position++] = (byte)mesh.MeshColor.Alpha;
            }

            // Vertices - always write exactly 3 doubles per vertex
            var vertices = mesh.Vertices;
            var vertexCount = vertices.Count;
            for (int i = 0; i < vertexCount; i++)
            {
                Vertex vertex = vertices[i];
                WriteDouble(bytes, ref position, vertex.X);
                WriteDouble(bytes, ref position, vertex.Y);
                WriteDouble(bytes, ref position, vertex.Z);
            }

            var faces = mesh.Faces;
            var faceCount = faces.Count;
            for (int faceIndex = 0; faceIndex < faceCount; faceIndex++)
            {
                Face face = faces[faceIndex];

                // Face serialization - always write exactly what deserializer expects
                var corners = face.Corners;
                var cornersCount = corners.Count;

                WriteUInt32(bytes, ref position, (uint)cornersCount);
                for (int i = 0; i < cornersCount; i++)
                {
                    // Negative indices are stored by bit pattern, so -1 becomes 0xFFFFFFFF.
                    WriteUInt32(bytes, ref position, (uint)corners[i]);
                }

                var normals = face.Normals;
                var normalCount = normals.Count;
                WriteUInt32(bytes, ref position, (uint)normalCount);

                for (int i = 0; i < normalCount; i++)
                {
                    Normal normal = normals[i];
                    WriteDouble(bytes, ref position, normal.X);
                    WriteDouble(bytes, ref position, normal.Y);
                    WriteDouble(bytes, ref position, normal.Z);
                }

                bool hasFaceColor = face.FaceColor != null;
                // The flag byte is written for every face, giving the 9-byte minimum per face that
                // the deserializer checks before reading.
                bytes[position++] = (byte)(hasFaceColor ? 1 : 0);
                if (hasFaceColor)
                {
                    bytes[position++] = (byte)face.FaceColor.Red;
                    bytes[position++] = (byte)face.FaceColor.Green;
                    bytes[position++] = (byte)face.FaceColor.Blue;
                    bytes[position++] = (byte)face.FaceColor.Alpha;
                }
            }

            // Equals the computed size minus the 64 spare bytes.
            return position;
        }

        private static void WriteUInt32(byte[] bytes, ref int position, uint value)
        {
            // Least significant byte first: 0x01020304 is stored as 04 03 02 01.
            bytes[position] = (byte)value;
            bytes[position + 1] = (byte)(value >> 8);
            bytes[position + 2] = (byte)(value >> 16);
            bytes[position + 3] = (byte)(value >> 24);
            position += 4;
        }

        private static void WriteDouble(byte[] bytes, ref int position, double value)
        {
            // The IEEE 754 bits are taken as ulong so the right shifts fill with zeros and each
            // byte comes out as in WriteUInt32.
            var bits = unchecked((ulong)BitConverter.DoubleToInt64Bits(value));

            bytes[position] = (byte)(bits & 0xFF);
            bytes[position + 1] = (byte)((bits >> 8) & 0xFF);
            bytes[position + 2] = (byte)((bits >> 16) & 0xFF);
            bytes[position + 3] = (byte)((bits >> 24) & 0xFF);
            bytes[position + 4] = (byte)((bits >> 32) & 0xFF);
            bytes[position + 5] = (byte)((bits >> 40) & 0xFF);
            bytes[position + 6] = (byte)((bits >> 48) & 0xFF);
            bytes[position + 7] = (byte)((bits >> 56) & 0xFF);

            position += 8;
        }
    }
}
