/*
 * Rebuilds a Mesh from the binary layout that MeshBinarySerializer writes, reading either a
 * managed byte array or a native pointer plus length. Both public entry points check their
 * arguments, wrap the input in an IBufferSource and pass it to DeserializeMeshFromBuffer. That
 * method validates the 32-byte header, reads the ID and optional mesh colour, then the vertex and
 * face records, and fills the target in place. Header counts are checked against the buffer length
 * before lists are sized. Other exceptions raised while reading are rewrapped as MeshException
 * with the original kept as the inner exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.MeshAPI
{
    public static class MeshBinaryDeserializer
    {
        private static readonly byte[] MAGIC_BYTES = Encoding.ASCII.GetBytes("MESH");
        private const uint FORMAT_VERSION = 1;
        /// <summary>
        /// Magic (4) + version (4) + ID length, vertex count and face count (4 each) + two flag
        /// bytes + 10 reserved bytes = 32; ValidateHeader rejects anything shorter before reading
        /// any field.
        /// </summary>
        private const int HEADER_SIZE = 32;

        public static Mesh DeserializeFromBytes(byte[] data)
        {
            Mesh result = new Mesh();
            // Filling a fresh mesh means a failure never hands the caller a partially filled
            // object.
            DeserializeIntoExistingMesh(data, result);
            return result;
        }

        /// <summary>
        /// Overwrites ID, colour flag, mesh colour, vertices and faces of target, reusing its
        /// existing lists; fields are assigned as they are read, so a throw after the ID step
        /// leaves target partly updated, for example with a new ID and old vertices.
        /// </summary>
        public static void DeserializeIntoExistingMesh(byte[] data, Mesh target)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            if (data.Length == 0)
                throw new MeshException("Empty mesh buffer.");

            try
            {
                DeserializeMeshFromBuffer(new ByteArrayBufferSource(data), target);
            }
            catch (Exception ex) when (!(ex is MeshException))
            {
                throw new MeshException($"Failed to deserialize mesh from byte buffer: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// length is the number of readable bytes at data; every read through IntPtrBufferSource is
        /// range-checked against it.
        /// </summary>
        public static void DeserializeIntoExistingMesh(IntPtr data, int length, Mesh target)
        {
            if (data == IntPtr.Zero)
                throw new ArgumentNullException(nameof(data));
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            if (length <= 0)
                throw new MeshException("Empty mesh buffer.");

            try
            {
                DeserializeMeshFromBuffer(new IntPtrBufferSource(data, length), target);
            }
            catch (Exception ex) when (!(ex is MeshException))
            {
                throw new MeshException($"Failed to deserialize mesh from native buffer: {ex.Message}", ex);
            }
        }

        private static void DeserializeMeshFromBuffer(IBufferSource data, Mesh mesh)
        {
            if (!ValidateHeader(data))
                throw new MeshException("Invalid binary mesh format header");

            // Offsets 0 to 7 hold the magic and version already checked by ValidateHeader; after
            // three counts and two flags, skipping the 10 reserved bytes lands exactly on offset
            // 32, where the ID starts.
            int serializationPosition = 8;
            uint idLength = ReadUInt32(data, ref serializationPosition);
            uint vertexCount = ReadUInt32(data, ref serializationPosition);
            uint faceCount = ReadUInt32(data, ref serializationPosition);
            bool hasMeshColor = data.ReadByte(ref serializationPosition) != 0;
            bool wantOutputColorInfo = data.ReadByte(ref serializationPosition) != 0;
            serializationPosition += 10;

            // int plus uint is evaluated as long in C#, so a huge idLength cannot wrap around and
            // pass this check.
            if (serializationPosition + idLength > data.Length)
                throw new MeshException("Mesh buffer is truncated reading ID.");

            string meshId = data.ReadUtf8String(serializationPosition, (int)idLength);
            // The extra 1 skips the zero terminator after the ID bytes; only idLength bytes are
            // decoded, so the terminator never enters meshId.
            serializationPosition += (int)idLength + 1;

            mesh.ID = meshId;
            mesh.WantOutputColorInfo = wantOutputColorInfo;
            // Reset first so a reused target does not keep a colour when this buffer has none.
            mesh.MeshColor = null;
            if (hasMeshColor)
            {
                byte r = data.ReadByte(ref serializationPosition);
                byte g = data.ReadByte(ref serializationPosition);
                byte b = data.ReadByte(ref serializationPosition);
                byte a = data.ReadByte(ref serializationPosition);
                mesh.MeshColor = new Color(r, g, b, a);
            }

            // Checking the whole vertex block first also bounds vertexCount to Length / 24, which
            // keeps the (int) Capacity casts below from overflowing; 1,000 remaining bytes allow
            // at most 41 vertices.
            EnsureAvailable(data, serializationPosition, vertexCount * 24L);
            // Each face needs at least a corner count, a normal count and a face color flag.
            EnsureAvailable(data, serializationPosition + (long)vertexCount * 24L, faceCount * 9L);

            var vertices = mesh.Vertices;
            vertices.Clear();
            // Capacity is only raised, never lowered, so a reused mesh keeps any larger storage it
            // already had.
            if (vertices.Capacity < vertexCount)
                vertices.Capacity = (int)vertexCount;
            for (uint i = 0; i < vertexCount; i++)
            {
                double x = ReadDouble(data, ref serializationPosition);
                double y = ReadDouble(data, ref serializationPosition);
                double z = ReadDouble(data, ref serializationPosition);
                vertices.Add(new Vertex(x, y, z));
            }

            var faces = mesh.Faces;
            faces.Clear();
            if (faces.Capacity < faceCount)
                faces.Capacity = (int)faceCount;
            for (uint i = 0; i < faceCount; i++)
            {
                Face face = new Face();
                uint cornerCount = ReadUInt32(data, ref serializationPosition);
                // Any corner count is accepted here; requiring a triangle is left to
                // Face.Validate.
                if (cornerCount > 0)
                {
                    EnsureAvailable(data, serializationPosition, cornerCount * 4L);
                    var corners = face.Corners;
                    if (corners.Capacity < cornerCount)
                        corners.Capacity = (int)cornerCount;
                    for (uint j = 0; j < cornerCount; j++)
                        corners.Add((int)ReadUInt32(data, ref serializationPosition));
                }

                uint normalCount = ReadUInt32(data, ref serializationPosition);
                if (normalCount > 0)
                {
                    EnsureAvailable(data, serializationPosition, normalCount * 24L);
                    var normals = face.Normals;
                    if (normals.Capacity < normalCount)
                        normals.Capacity = (int)normalCount;
                    for (uint j = 0; j < normalCount; j++)
                    {
                        double x = ReadDouble(data, ref serializationPosition);
                        double y = ReadDouble(data, ref serializationPosition);
                        double z = ReadDouble(data, ref serializationPosition);
                        normals.Add(new Normal(x, y, z));
                    }
                }

                // The flag byte is always present; the four RGBA bytes follow only when it is
                // non-zero, otherwise FaceColor keeps the new Face's default.
                bool hasFaceColor = data.ReadByte(ref serializationPosition) != 0;
                if (hasFaceColor)
                {
                    byte r = data.ReadByte(ref serializationPosition);
                    byte g = data.ReadByte(ref serializationPosition);
                    byte b = data.ReadByte(ref serializationPosition);
                    byte a = data.ReadByte(ref serializationPosition);
                    face.FaceColor = new Color(r, g, b, a);
                }

                faces.Add(face);
            }
        }

        /// <summary>
        /// Returns false instead of throwing so the caller reports one header error; any version
        /// other than 1 is rejected.
        /// </summary>
        private static bool ValidateHeader(IBufferSource data)
        {
            if (data.Length < HEADER_SIZE)
                return false;

            for (int i = 0; i < MAGIC_BYTES.Length; i++)
            {
                if (data.ReadByte(i) != MAGIC_BYTES[i])
                    return false;
            }

            uint version = data.ReadUInt32(4);
            return version == FORMAT_VERSION;
        }

        private static void EnsureAvailable(IBufferSource data, long position, long byteCount)
        {
            // Comparing byteCount with Length - position instead of computing position + byteCount
            // keeps the test from overflowing; negative values and positions past the end also
            // fail.
            if (position < 0 || byteCount < 0 || position > data.Length || byteCount > data.Length - position)
                throw new MeshException("Mesh buffer is truncated.");
        }

        private static uint ReadUInt32(IBufferSource data, ref int position)
        {
            return data.ReadUInt32(ref position);
        }

        private static double ReadDouble(IBufferSource data, ref int position)
        {
            return data.ReadDouble(ref position);
        }

        /// <summary>
        /// Lets the parsing logic run unchanged over managed or native storage; ref overloads
        /// advance the position by the bytes read, the others read at a fixed offset.
        /// </summary>
        private interface IBufferSource
        {
            int Length { get; }
            byte ReadByte(int position);
            byte ReadByte(ref int position);
            uint ReadUInt32(int position);
            uint ReadUInt32(ref int position);
            double ReadDouble(ref int position);
            string ReadUtf8String(int position, int byteCount);
        }

        private sealed class ByteArrayBufferSource : IBufferSource
        {
            private readonly byte[] _data;

            public ByteArrayBufferSource(byte[] data)
            {
                _data = data;
            }

            public int Length => _data.Length;

            public byte ReadByte(int position)
            {
                return _data[position];
            }

            public byte ReadByte(ref int position)
            {
                // No range check of its own: array indexing throws on a bad position, and
                // DeserializeIntoExistingMesh converts that into MeshException.
                return _data[position++];
            }

            public uint ReadUInt32(int position)
            {
                // BitConverter decodes using the platform's byte order.
                return BitConverter.ToUInt32(_data, position);
            }

            public uint ReadUInt32(ref int position)
            {
                uint value = BitConverter.ToUInt32(_data, position);
                position += 4;
                return value;
            }

            public double ReadDouble(ref int position)
            {
                double value = BitConverter.ToDouble(_data, position);
                position += 8;
                return value;
            }

            public string ReadUtf8String(int position, int byteCount)
            {
                return Encoding.UTF8.GetString(_data, position, byteCount);
            }
        }

        private sealed class IntPtrBufferSource : IBufferSource
        {
            private readonly IntPtr _data;
            private readonly int _length;

            public IntPtrBufferSource(IntPtr data, int length)
            {
                _data = data;
                _length = length;
            }

            public int Length => _length;

            private void EnsureRange(int position, int count)
            {
                // Same overflow-free form as EnsureAvailable, comparing against _length - count.
                if (position < 0 || count < 0 || position > _length - count)
                    throw new MeshException("Mesh buffer is truncated.");
            }

            public byte ReadByte(int position)
            {
                EnsureRange(position, 1);
                return Marshal.ReadByte(_data, position);
            }

            public byte ReadByte(ref int position)
            {
                EnsureRange(position, 1);
                return Marshal.ReadByte(_data, position++);
            }

            public uint ReadUInt32(int position)
            {
                EnsureRange(position, 4);
                // Marshal.ReadInt32 returns a signed value whose bits are reinterpreted, so
                // all-ones bytes give 4294967295 rather than -1.
                return (uint)Marshal.ReadInt32(_data, position);
            }

            public uint ReadUInt32(ref int position)
            {
                EnsureRange(position, 4);
                int value = Marshal.ReadInt32(_data, position);
                position += 4;
                return unchecked((uint)value);
            }

            public double ReadDouble(ref int position)
            {
                EnsureRange(position, 8);
                long bits = Marshal.ReadInt64(_data, position);
                position += 8;
                return BitConverter.Int64BitsToDouble(bits);
            }

            public string ReadUtf8String(int position, int byteCount)
            {
                EnsureRange(position, byteCount);
                byte[] utf8Bytes = new byte[byteCount];
                // Native bytes are copied into a managed array first because this
                // Encoding.UTF8.GetString overload takes an array.
                Marshal.Copy(_data + position, utf8Bytes, 0, byteCount);
                return Encoding.UTF8.GetString(utf8Bytes);
            }
        }
    }
}
