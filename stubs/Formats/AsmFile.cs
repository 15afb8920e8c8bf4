// STAND-IN FORMAT: the .smb/.smt/.sab/.sat layout of this program's stand-ins, not any real
// geometry kernel's. It holds bodies as BREP v1 payloads (the layout of 011's
// BRepBinarySerializer), unchanged. The native toolkit stand-in (stubs/NativeInterop) compiles
// this one file; any other stand-in that reads or writes these files compiles it too. A file made
// elsewhere does not start with its magic and is refused with InvalidDataException.
//
// Binary (.smb, .sab; little-endian): "SASM", u32 version 1, u32 body count, then per body:
// i32 byte count + that many bytes.
// Text (.smt, .sat; UTF-8 lines): "SASM-TEXT 1", the body count, then one line per body holding
// its bytes in base64.
using System.Text;

namespace StandIn.Formats;

public sealed class AsmFile
{
    const uint Magic = 0x4D534153; // "SASM"
    const string TextHeader = "SASM-TEXT 1";

    /// <summary>One BREP v1 payload a body.</summary>
    public List<byte[]> Bodies = new();

    public void Write(string path, bool isText)
    {
        if (isText)
        {
            var lines = new List<string> { TextHeader, Bodies.Count.ToString() };
            lines.AddRange(Bodies.Select(Convert.ToBase64String));
            File.WriteAllLines(path, lines);
            return;
        }
        using var writer = new BinaryWriter(File.Create(path));
        writer.Write(Magic);
        writer.Write(1u);
        writer.Write(Bodies.Count);
        foreach (var body in Bodies)
        {
            writer.Write(body.Length);
            writer.Write(body);
        }
    }

    /// <summary>Reads either variant from the whole content of a file or buffer.</summary>
    public static AsmFile Read(byte[] data, string name)
    {
        var file = new AsmFile();
        var textHeader = Encoding.UTF8.GetBytes(TextHeader);
        if (data.AsSpan().StartsWith(textHeader))
        {
            var lines = Encoding.UTF8.GetString(data).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var count = int.Parse(lines[1]);
            for (var i = 0; i < count; i++) file.Bodies.Add(Convert.FromBase64String(lines[2 + i]));
            return file;
        }
        using var reader = new BinaryReader(new MemoryStream(data));
        if (data.Length < 12 || reader.ReadUInt32() != Magic || reader.ReadUInt32() != 1)
        {
            throw new InvalidDataException($"{name} is not a SAT-family file of this program's stand-ins.");
        }
        var bodyCount = reader.ReadInt32();
        for (var i = 0; i < bodyCount; i++) file.Bodies.Add(reader.ReadBytes(reader.ReadInt32()));
        return file;
    }
}
