// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
using System;
using System.IO;
using System.Linq;
using System.Text;
using StandIn.Formats;

namespace Autodesk.NativeInterop
{
    /// <summary>
    /// The engine side of the MESH v1 buffers that 006's MeshBinarySerializer writes and its
    /// MeshBinaryDeserializer reads (little-endian): "MESH", u32 1, u32 id length, u32 vertex
    /// count, u32 face count, u8 mesh colour flag, u8 want-colour flag, 10 reserved bytes; the id
    /// and a 0 byte; [4 bytes RGBA]; 3 doubles a vertex; per face u32 corner count + corners,
    /// u32 normal count + 3 doubles each, u8 colour flag + [4 bytes RGBA].
    /// </summary>
    internal static class MeshBuffer
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("MESH");

        public static TtMeshFile Read(byte[] data)
        {
            if (data.Length < 32 || !data.AsSpan(0, 4).SequenceEqual(Magic) || BitConverter.ToUInt32(data, 4) != 1)
            {
                throw new InvalidDataException("Input buffer is not a MESH v1 buffer.");
            }
            using var reader = new BinaryReader(new MemoryStream(data));
            reader.BaseStream.Position = 8;
            int idLength = reader.ReadInt32();
            int vertexCount = reader.ReadInt32();
            int faceCount = reader.ReadInt32();
            bool hasMeshColor = reader.ReadByte() != 0;
            reader.BaseStream.Position = 32;
            var mesh = new TtMeshFile { Id = Encoding.UTF8.GetString(reader.ReadBytes(idLength)) };
            reader.ReadByte();
            if (hasMeshColor) mesh.MeshColor = ReadColor(reader);
            for (int i = 0; i < vertexCount * 3; i++) mesh.Vertices.Add(reader.ReadDouble());
            for (int f = 0; f < faceCount; f++)
            {
                var face = new TtMeshFile.Face { Corners = new int[reader.ReadInt32()] };
                for (int i = 0; i < face.Corners.Length; i++) face.Corners[i] = reader.ReadInt32();
                face.Normals = new double[reader.ReadInt32() * 3];
                for (int i = 0; i < face.Normals.Length; i++) face.Normals[i] = reader.ReadDouble();
                if (reader.ReadByte() != 0) face.Color = ReadColor(reader);
                mesh.Faces.Add(face);
            }
            return mesh;
        }

        /// <param name="wantColor">Value of the want-colour flag of the written buffer.</param>
        public static byte[] Write(TtMeshFile mesh, string id, bool wantColor)
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            var idBytes = Encoding.UTF8.GetBytes(id ?? "");
            writer.Write(Magic);
            writer.Write(1u);
            writer.Write(idBytes.Length);
            writer.Write(mesh.Vertices.Count / 3);
            writer.Write(mesh.Faces.Count);
            writer.Write((byte)(mesh.MeshColor != null ? 1 : 0));
            writer.Write((byte)(wantColor ? 1 : 0));
            writer.Write(new byte[10]);
            writer.Write(idBytes);
            writer.Write((byte)0);
            if (mesh.MeshColor != null) WriteColor(writer, mesh.MeshColor);
            foreach (var d in mesh.Vertices) writer.Write(d);
            foreach (var face in mesh.Faces)
            {
                writer.Write(face.Corners.Length);
                foreach (var c in face.Corners) writer.Write(c);
                writer.Write(face.Normals.Length / 3);
                foreach (var n in face.Normals) writer.Write(n);
                writer.Write((byte)(face.Color != null ? 1 : 0));
                if (face.Color != null) WriteColor(writer, face.Color);
            }
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// Bytes 0..255 in the buffer, fractions 0..1 in the .ttmesh file.
        /// </summary>
        private static float[] ReadColor(BinaryReader reader) =>
            reader.ReadBytes(4).Select(b => b / 255f).ToArray();

        private static void WriteColor(BinaryWriter writer, float[] color) =>
            writer.Write(color.Select(f => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f)).ToArray());
    }
}
