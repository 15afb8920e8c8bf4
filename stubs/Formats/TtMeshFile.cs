// STAND-IN FORMAT: the .ttmesh layout of this program's stand-ins, not the real engine's.
// The native toolkit stand-in (stubs/NativeInterop) and the translator stand-in program
// (stubs/Translator) both compile this one file, so each reads what the other writes. A .ttmesh
// made elsewhere does not start with its magic and is refused with InvalidDataException.
//
// Layout (little-endian): "TTMS", u32 version 1, id (BinaryWriter string), u8 mesh-colour flag
// [4 floats RGBA 0..1], i32 vertex count + 3 doubles each, i32 face count, then per face:
// i32 corner count + that many i32 vertex indices, i32 normal-double count + that many doubles,
// u8 colour flag [4 floats RGBA 0..1].
using System.Text;

namespace StandIn.Formats;

public sealed class TtMeshFile
{
    const uint Magic = 0x534D5454; // "TTMS"

    public sealed class Face
    {
        public int[] Corners = [];
        /// <summary>Three doubles a normal; empty when the face has none.</summary>
        public double[] Normals = [];
        /// <summary>RGBA from 0 to 1, or null.</summary>
        public float[] Color;
    }

    public string Id = "";
    /// <summary>RGBA from 0 to 1, or null.</summary>
    public float[] MeshColor;
    /// <summary>Three doubles a vertex.</summary>
    public List<double> Vertices = new();
    public List<Face> Faces = new();

    public void Write(string path)
    {
        using var writer = new BinaryWriter(File.Create(path), Encoding.UTF8);
        writer.Write(Magic);
        writer.Write(1u);
        writer.Write(Id ?? "");
        WriteColor(writer, MeshColor);
        writer.Write(Vertices.Count / 3);
        foreach (var d in Vertices) writer.Write(d);
        writer.Write(Faces.Count);
        foreach (var face in Faces)
        {
            writer.Write(face.Corners.Length);
            foreach (var c in face.Corners) writer.Write(c);
            writer.Write(face.Normals.Length);
            foreach (var n in face.Normals) writer.Write(n);
            WriteColor(writer, face.Color);
        }
    }

    public static TtMeshFile Read(string path) => Read(File.OpenRead(path), path);

    /// <summary>Reads the layout from a stream, which it closes; name says where it came from.</summary>
    public static TtMeshFile Read(Stream stream, string name)
    {
        using var reader = new BinaryReader(stream, Encoding.UTF8);
        if (reader.BaseStream.Length < 8 || reader.ReadUInt32() != Magic || reader.ReadUInt32() != 1)
        {
            throw new InvalidDataException($"{name} is not a .ttmesh file of this program's stand-ins.");
        }
        var mesh = new TtMeshFile { Id = reader.ReadString(), MeshColor = ReadColor(reader) };
        var vertexCount = reader.ReadInt32();
        for (var i = 0; i < vertexCount * 3; i++) mesh.Vertices.Add(reader.ReadDouble());
        var faceCount = reader.ReadInt32();
        for (var f = 0; f < faceCount; f++)
        {
            var face = new Face { Corners = new int[reader.ReadInt32()] };
            for (var i = 0; i < face.Corners.Length; i++) face.Corners[i] = reader.ReadInt32();
            face.Normals = new double[reader.ReadInt32()];
            for (var i = 0; i < face.Normals.Length; i++) face.Normals[i] = reader.ReadDouble();
            face.Color = ReadColor(reader);
            mesh.Faces.Add(face);
        }
        return mesh;
    }

    static void WriteColor(BinaryWriter writer, float[] color)
    {
        writer.Write(color != null);
        if (color == null) return;
        for (var i = 0; i < 4; i++) writer.Write(color[i]);
    }

    static float[] ReadColor(BinaryReader reader)
    {
        if (!reader.ReadBoolean()) return null;
        var color = new float[4];
        for (var i = 0; i < 4; i++) color[i] = reader.ReadSingle();
        return color;
    }
}
