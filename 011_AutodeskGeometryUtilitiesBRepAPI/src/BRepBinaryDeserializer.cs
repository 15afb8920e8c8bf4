/*
 * Rebuilds a Body from a little-endian binary buffer by walking it once with a single read
 * position that every Read helper advances. After the header is checked, the stream is read
 * strictly in order: the body ID and transform, a flat vertex table, a flat edge table that refers
 * back to vertices by index, and then nested lumps, shells, faces, loops and coedges that refer to
 * edges by index. Curves and surfaces are read inline by ReadCurve and ReadSurface, which dispatch
 * on a one-byte type tag. Counts for flat lists are checked against the remaining bytes before
 * lists are allocated, and bad indices or tags raise exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.BRepAPI;

/// <summary>
/// Deserializes BRep topology from a packed binary layout.
/// </summary>
public static class BRepBinaryDeserializer
{
    /// <summary>
    /// Four ASCII bytes that ValidateHeader compares, one by one, against the first bytes at the
    /// start offset.
    /// </summary>
    private static readonly byte[] MAGIC_BYTES = Encoding.ASCII.GetBytes("BREP");
    /// <summary>
    /// The only version value ValidateHeader accepts; any other value makes the header invalid.
    /// </summary>
    private const uint FORMAT_VERSION = 1u;
    /// <summary>
    /// Minimum number of bytes ValidateHeader requires from the start offset before it looks at the
    /// magic or version.
    /// </summary>
    private const int HEADER_SIZE = 32;

    /// <summary>
    /// One-byte tag that precedes every curve in the stream; Unknown (0) means the curve has no
    /// further bytes and is read as null.
    /// </summary>
    private enum CurveType : byte
    {
        Unknown = 0,
        Line = 1,
        Circle = 2,
        Ellipse = 3,
        BCurve = 4,
        Helix = 5
    }

    /// <summary>
    /// One-byte tag that precedes every surface in the stream; Unknown (0) means the surface has no
    /// further bytes and is read as null.
    /// </summary>
    private enum SurfaceType : byte
    {
        Unknown = 0,
        Plane = 1,
        Cone = 2,
        Torus = 3,
        Sphere = 4,
        BSurface = 5,
        EllipticalCone = 6,
        Cylinder = 7,
        EllipticalCylinder = 8
    }

    /// <summary>
    /// Deserializes a <see cref="Body"/> from a binary byte array.
    /// </summary>
    /// <param name="data">Binary buffer (must include the 32-byte header).</param>
    /// <returns>Reconstructed body topology.</returns>
    public static Body DeserializeFromBytes(byte[] data)
    {
        // A null buffer and an empty buffer are rejected here with argument exceptions, before any
        // header parsing.
        if (data == null)
            throw new ArgumentNullException(nameof(data));
        if (data.Length == 0)
            throw new ArgumentException("Empty BRep buffer.", nameof(data));

        // Parsing always starts at offset 0; the position reached after the body is discarded.
        int pos = 0;
        return DeserializeBodyFromBuffer(data, ref pos);
    }

    /// <summary>
    /// Reads one body starting at position and leaves position just past the last byte consumed, so
    /// a caller can read a body embedded at any offset. An invalid header, a truncated list, a bad
    /// index or an unsupported tag ends parsing with an exception, and no partial body is returned.
    /// </summary>
    internal static Body DeserializeBodyFromBuffer(byte[] data, ref int position)
    {
        if (!ValidateHeader(data, position))
            throw new InvalidOperationException("Invalid binary BRep format header.");

        // ValidateHeader reads by offset without moving position, so the magic and the version are
        // skipped here by hand.
        position += 8; // magic + version (already validated)

        uint nStrLen = ReadUInt32(data, ref position);
        uint nVert = ReadUInt32(data, ref position);
        uint nEdge = ReadUInt32(data, ref position);
        uint nLump = ReadUInt32(data, ref position);
        // Twelve header bytes that this reader does not interpret.
        position += 12;

        // Reads nStrLen bytes as UTF-8. A blank result still works, because the Body.ID setter
        // replaces null or whitespace with a new GUID.
        string id = ReadString(data, ref position, (int)nStrLen);
        // One byte after the ID string is skipped without being read.
        position += 1;

        var body = new Body { ID = id };
        // The transform is 16 doubles (128 bytes), read row by row by ReadMatrix3d.
        body.Transform = ReadMatrix3d(data, ref position);

        // Each vertex holds at least a point (3 doubles) and a colour flag.
        EnsureElementsAvailable(data, position, nVert, 3 * 8 + 1);
        // The vertex list keeps stream order, so edge entries can refer to vertices by zero-based
        // index. The capacity cast is bounded by the check above. For example, with 100 bytes
        // remaining, at most 100 / 25 = 4 vertices can pass.
        var vertexObjects = new System.Collections.Generic.List<Vertex>((int)nVert);
        for (uint i = 0; i < nVert; i++)
        {
            var pt = ReadPoint3d(data, ref position);
            var vert = body.AddVertex(pt);
            // When the colour flag is set, four more doubles (32 bytes) follow, in r, g, b, a
            // order; otherwise the vertex takes no colour.
            if (ReadBool(data, ref position))
            {
                double r = ReadDouble(data, ref position);
                double g = ReadDouble(data, ref position);
                double b = ReadDouble(data, ref position);
                double a = ReadDouble(data, ref position);
                var col = new Color();
                col.SetFromFractionalComponents(r, g, b, a);
                vert.EntityColor = col;
            }
            vertexObjects.Add(vert);
        }

        // Each edge holds at least two vertex indices, two flags and a curve type.
        EnsureElementsAvailable(data, position, nEdge, 4 + 4 + 1 + 1 + 1);
        // Holds the edges in stream order so coedges and wire coedges can refer to them by index.
        // The bound uses the 11-byte minimum edge, so variable-size curves are checked only by the
        // individual reads.
        var edgeObjects = new System.Collections.Generic.List<Edge>((int)nEdge);
        for (uint i = 0; i < nEdge; i++)
        {
            // Vertex indices are signed, so a stored value of 0xFFFFFFFF becomes -1 and is
            // rejected by the range check below.
            int i1 = ReadInt32(data, ref position);
            int i2 = ReadInt32(data, ref position);
            bool rev = ReadBool(data, ref position);
            bool hasEdgeColor = ReadBool(data, ref position);
            Color? edgeColor = null;
            if (hasEdgeColor)
            {
                double r = ReadDouble(data, ref position);
                double g = ReadDouble(data, ref position);
                double b = ReadDouble(data, ref position);
                double a = ReadDouble(data, ref position);
                edgeColor = new Color();
                edgeColor.SetFromFractionalComponents(r, g, b, a);
            }
            // The curve bytes come after the colour and before the indices are checked. A type tag
            // of 0 yields null geometry, which is passed on as is and later reported by
            // Edge.Validate.
            var curve = ReadCurve(data, ref position);
            // Both indices must fall within the vertex table read above. Because vertices are read
            // first, an edge can never refer to a vertex later in the stream.
            if (i1 < 0 || i1 >= vertexObjects.Count || i2 < 0 || i2 >= vertexObjects.Count)
                throw new InvalidOperationException("Invalid vertex index in edge.");
            var edge = body.AddEdge(curve!, vertexObjects[i1], vertexObjects[i2], rev);
            if (edgeColor != null)
                edge.EntityColor = edgeColor;
            edgeObjects.Add(edge);
        }

        // Lump, shell, face, loop and coedge counts are not checked ahead of time. A count larger
        // than the data ends in an array index exception from one of the reads.
        for (uint i = 0; i < nLump; i++)
        {
            var lump = body.AddLump();
            uint nShell = ReadUInt32(data, ref position);
            for (uint s = 0; s < nShell; s++)
            {
                var shell = lump.AddShell();
                uint nFace = ReadUInt32(data, ref position);
                for (uint f = 0; f < nFace; f++)
                {
                    // Each face record holds a reverse flag, a colour flag, an optional 32-byte
                    // colour, a surface, and then its loops.
                    bool faceRev = ReadBool(data, ref position);
                    bool hasFaceColor = ReadBool(data, ref position);
                    Color? faceColor = null;
                    if (hasFaceColor)
                    {
                        double r = ReadDouble(data, ref position);
                        double g = ReadDouble(data, ref position);
                        double b = ReadDouble(data, ref position);
                        double a = ReadDouble(data, ref position);
                        faceColor = new Color();
                        faceColor.SetFromFractionalComponents(r, g, b, a);
                    }
                    // A surface tag of 0 yields null, which AddFace receives as is through the
                    // null-forgiving operator.
                    var surface = ReadSurface(data, ref position);
                    var face = shell.AddFace(surface!, faceRev);
                    if (faceColor != null)
                        face.EntityColor = faceColor;

                    uint nLoop = ReadUInt32(data, ref position);
                    for (uint lp = 0; lp < nLoop; lp++)
                    {
                        var loop = face.AddLoop();
                        uint nCoedge = ReadUInt32(data, ref position);
                        for (uint ce = 0; ce < nCoedge; ce++)
                        {
                            // Coedges refer to the edge table by zero-based index. The same edge
                            // may appear in several loops, each time with its own reverse flag.
                            int edgeIdx = ReadInt32(data, ref position);
                            bool ceRev = ReadBool(data, ref position);
                            if (edgeIdx < 0 || edgeIdx >= edgeObjects.Count)
                                throw new InvalidOperationException("Invalid edge index in coedge.");
                            loop.AddCoEdge(edgeObjects[edgeIdx], ceRev);
                        }
                    }
                }

                // The wire flag follows all the faces of the shell; when it is set, the shell's
                // wire section is read before the next shell.
                if (ReadBool(data, ref position))
                {
                    // The wire is owned by the body, not by the shell, although it is attached to
                    // the shell afterwards.
                    var wire = new Wire { Owner = body };
                    wire.IsWireDirected = ReadBool(data, ref position);
                    uint nWireCoedge = ReadUInt32(data, ref position);
                    for (uint w = 0; w < nWireCoedge; w++)
                    {
                        int edgeIdx = ReadInt32(data, ref position);
                        bool ceRev = ReadBool(data, ref position);
                        // Wire coedges use the same edge index range as face coedges.
                        if (edgeIdx < 0 || edgeIdx >= edgeObjects.Count)
                            throw new InvalidOperationException("Invalid edge index in wire coedge.");
                        wire.AddCoEdge(edgeObjects[edgeIdx], ceRev);
                    }
                    shell.AddWire(wire);
                }
            }
        }

        return body;
    }

    private static bool ValidateHeader(byte[] data, int offset)
    {
        // The offset must leave at least HEADER_SIZE bytes, so the magic and version reads below
        // stay inside the buffer.
        if (data.Length - offset < HEADER_SIZE)
            return false;

        for (int i = 0; i < MAGIC_BYTES.Length; i++)
        {
            if (data[offset + i] != MAGIC_BYTES[i])
                return false;
        }

        // The version is the little-endian uint32 at offset + 4, directly after the four magic
        // bytes.
        return ReadUInt32(data, offset + 4) == FORMAT_VERSION;
    }

    /// <summary>
    /// Throws when count elements of at least elementSize bytes can't fit between position and the
    /// end of the buffer. Dividing the remaining length avoids the overflow that count *
    /// elementSize could cause. A count read as a negative int also fails the check.
    /// </summary>
    private static void EnsureElementsAvailable(byte[] data, int position, long count, int elementSize)
    {
        if (count < 0 || position < 0 || position > data.Length || count > (data.Length - position) / elementSize)
            throw new InvalidOperationException("BRep buffer is truncated reading element list.");
    }

    /// <summary>
    /// Little-endian: the first byte is the least significant. Bytes 01 00 00 00 give 1, and 00 01
    /// 00 00 give 256. The position is not moved.
    /// </summary>
    private static uint ReadUInt32(byte[] data, int position)
    {
        return (uint)(data[position] |
                      (data[position + 1] << 8) |
                      (data[position + 2] << 16) |
                      (data[position + 3] << 24));
    }

    private static uint ReadUInt32(byte[] data, ref int position)
    {
        var v = ReadUInt32(data, position);
        position += 4;
        return v;
    }

    /// <summary>
    /// Reinterprets the unsigned value as signed, so values from 0x80000000 upward come out
    /// negative.
    /// </summary>
    private static int ReadInt32(byte[] data, ref int position)
    {
        var u = (int)ReadUInt32(data, position);
        position += 4;
        return u;
    }

    private static byte ReadByte(byte[] data, ref int position)
    {
        // Indexes the array directly, so reading past the end throws IndexOutOfRangeException, not
        // a format exception.
        return data[position++];
    }

    private static bool ReadBool(byte[] data, ref int position)
    {
        // Any nonzero byte counts as true, not just 1.
        return ReadByte(data, ref position) != 0;
    }

    private static double ReadDouble(byte[] data, ref int position)
    {
        // Assembles eight little-endian bytes into the IEEE-754 bit pattern. For example, 00 00 00
        // 00 00 00 F0 3F gives 0x3FF0000000000000, which is 1.0.
        ulong bits = (ulong)data[position]
                  | ((ulong)data[position + 1] << 8)
                  | ((ulong)data[position + 2] << 16)
                  | ((ulong)data[position + 3] << 24)
                  | ((ulong)data[position + 4] << 32)
                  | ((ulong)data[position + 5] << 40)
                  | ((ulong)data[position + 6] << 48)
                  | ((ulong)data[position + 7] << 56);
        position += 8;
        return BitConverter.Int64BitsToDouble((long)bits);
    }

    private static string ReadString(byte[] data, ref int position, int length)
    {
        // The length comes from a uint cast to int, so very large stored lengths turn negative and
        // are rejected here, along with reads past the end.
        if (position < 0 || length < 0 || position + length > data.Length)
            throw new InvalidOperationException("BRep buffer is truncated reading string.");

        var s = Encoding.UTF8.GetString(data, position, length);
        position += length;
        return s;
    }

    private static Matrix3d ReadMatrix3d(byte[] data, ref int position)
    {
        var m = new Matrix3d();
        // Row-major order: element (r, c) is the (r * 4 + c)-th double. For example, (1, 2) is the
        // seventh double, at byte offset 48 from the matrix start.
        for (int r = 0; r < 4; r++)
        {
            for (int c = 0; c < 4; c++)
            {
                m[r, c] = ReadDouble(data, ref position);
            }
        }

        return m;
    }

    private static Point3d ReadPoint3d(byte[] data, ref int position)
    {
        double x = ReadDouble(data, ref position);
        double y = ReadDouble(data, ref position);
        double z = ReadDouble(data, ref position);

        return new Point3d(x, y, z);
    }

    private static Vector3d ReadVector3d(byte[] data, ref int position)
    {
        double x = ReadDouble(data, ref position);
        double y = ReadDouble(data, ref position);
        double z = ReadDouble(data, ref position);

        return new Vector3d(x, y, z);
    }

    private static ParamRange ReadParamRange(byte[] data, ref int position)
    {
        // A range is 17 bytes: a type byte, then min and max doubles. The byte is cast to the enum
        // without checking it is a defined value.
        byte rangeType = ReadByte(data, ref position);
        double min = ReadDouble(data, ref position);
        double max = ReadDouble(data, ref position);
        return new ParamRange((ParamRange.RangeType)rangeType, min, max);
    }

    private static Curve? ReadCurve(byte[] data, ref int position)
    {
        var type = (CurveType)ReadByte(data, ref position);
        // An Unknown curve takes exactly one byte, with no range and no geometry after it.
        if (type == CurveType.Unknown)
            return null;

        // The range is read before the shape data for every known type, so an unsupported tag
        // still consumes these 17 bytes before the exception.
        var range = ReadParamRange(data, ref position);

        switch (type)
        {
            case CurveType.Line:
            {
                // C# evaluates arguments left to right, so the point is read before the direction.
                // Reordering these calls would change the byte layout.
                var line = new Line(ReadPoint3d(data, ref position), ReadVector3d(data, ref position));
                line.Range = range;
                return line;
            }
            case CurveType.Circle:
            {
                var center = ReadPoint3d(data, ref position);
                var axis = ReadVector3d(data, ref position);
                var refDir = ReadVector3d(data, ref position);
                var circle = new Circle(center, axis, refDir);
                circle.Range = range;
                return circle;
            }
            case CurveType.Ellipse:
            {
                var center = ReadPoint3d(data, ref position);
                var axis = ReadVector3d(data, ref position);
                var refDir = ReadVector3d(data, ref position);
                double ratio = ReadDouble(data, ref position);
                var ellipse = new Ellipse(center, axis, refDir, ratio);
                ellipse.Range = range;
                return ellipse;
            }
            case CurveType.Helix:
            {
                // A helix takes 12 doubles (axis point, axis, start point, pitch, turns, taper)
                // and then two flag bytes, 98 bytes after the range.
                var axisPoint = ReadPoint3d(data, ref position);
                var axis = ReadVector3d(data, ref position);
                Point3d startPoint = ReadPoint3d(data, ref position);
                double pitch = ReadDouble(data, ref position);
                double turns = ReadDouble(data, ref position);
                double taper = ReadDouble(data, ref position);
                bool isSpiral = ReadBool(data, ref position);
                bool isTapered = ReadBool(data, ref position);
                var helix = new Helix(axisPoint, axis, startPoint, pitch, turns, taper)
                {
                    IsSpiral = isSpiral,
                    IsTapered = isTapered
                };
                helix.Range = range;
                return helix;
            }
            case CurveType.BCurve:
            {
                // A B-curve is a degree, then three separately counted lists: knots, control
                // points and weights. The weight count is read on its own and is not tied to the
                // point count.
                int degree = ReadInt32(data, ref position);
                // A count at or above 0x80000000 becomes negative after the cast, and
                // EnsureElementsAvailable then rejects it before the list is allocated.
                int nKnots = (int)ReadUInt32(data, ref position);
                EnsureElementsAvailable(data, position, nKnots, 8);
                var knots = new List<double>(nKnots);
                for (int i = 0; i < nKnots; i++)
                {
                    knots.Add(ReadDouble(data, ref position));
                }

                int nPts = (int)ReadUInt32(data, ref position);
                EnsureElementsAvailable(data, position, nPts, 3 * 8);
                var pts = new List<Point3d>(nPts);
                for (int i = 0; i < nPts; i++)
                {
                    pts.Add(ReadPoint3d(data, ref position));
                }

                int nW = (int)ReadUInt32(data, ref position);
                EnsureElementsAvailable(data, position, nW, 8);
                var weights = new List<double>(nW);
                for (int i = 0; i < nW; i++)
                {
                    weights.Add(ReadDouble(data, ref position));
                }

                var bc = new BCurve
                {
                    Degree = degree,
                    Knots = knots,
                    ControlPoints = pts,
                    Weights = weights
                };
                bc.Range = range;
                return bc;
            }
            default:
                throw new NotSupportedException($"Unsupported curve type: {type}");
        }
    }

    private static Surface? ReadSurface(byte[] data, ref int position)
    {
        var type = (SurfaceType)ReadByte(data, ref position);
        // An Unknown surface takes one byte, with no ranges after it.
        if (type == SurfaceType.Unknown)
            return null;

        // Every known surface has two 17-byte ranges, U then V, ahead of its shape data.
        var uRange = ReadParamRange(data, ref position);
        var vRange = ReadParamRange(data, ref position);

        switch (type)
        {
            case SurfaceType.Plane:
            {
                var pln = new Plane(ReadPoint3d(data, ref position), ReadVector3d(data, ref position), ReadVector3d(data, ref position));
                pln.URange = uRange;
                pln.VRange = vRange;
                return pln;
            }
            case SurfaceType.Cone:
            {
                // Arguments are read left to right: point, two vectors, then two doubles. The
                // constructor parameter order therefore fixes the byte layout.
                var cone = new Cone(ReadPoint3d(data, ref position), ReadVector3d(data, ref position), ReadVector3d(data, ref position), ReadDouble(data, ref position), ReadDouble(data, ref position))
                {
                    URange = uRange,
                    VRange = vRange
                };
                return cone;
            }
            case SurfaceType.EllipticalCone:
            {
                // Same layout as the cone, but with three trailing doubles.
                var econe = new EllipticalCone(ReadPoint3d(data, ref position), ReadVector3d(data, ref position), ReadVector3d(data, ref position),
                    ReadDouble(data, ref position), ReadDouble(data, ref position), ReadDouble(data, ref position))
                {
                    URange = uRange,
                    VRange = vRange
                };
                return econe;
            }
            case SurfaceType.Cylinder:
            {
                // Point, two vectors, then one double.
                var cyl = new Cylinder(ReadPoint3d(data, ref position), ReadVector3d(data, ref position), ReadVector3d(data, ref position), ReadDouble(data, ref position))
                {
                    URange = uRange,
                    VRange = vRange
                };
                return cyl;
            }
            case SurfaceType.EllipticalCylinder:
            {
                // Point, two vectors, then two doubles.
                var ecyl = new EllipticalCylinder(ReadPoint3d(data, ref position), ReadVector3d(data, ref position), ReadVector3d(data, ref position), ReadDouble(data, ref position), ReadDouble(data, ref position))
                {
                    URange = uRange,
                    VRange = vRange
                };
                return ecyl;
            }
            case SurfaceType.Torus:
            {
                // The torus order differs from the other shapes: the two radii come between the
                // axis and the second vector, and a flag byte follows.
                var center = ReadPoint3d(data, ref position);
                var axis = ReadVector3d(data, ref position);
                double majorRadius = ReadDouble(data, ref position);
                double minorRadius = ReadDouble(data, ref position);
                var coordAxis = ReadVector3d(data, ref position);
                bool lemon = ReadBool(data, ref position);
                var tor = new Torus(center, axis, majorRadius, minorRadius, coordAxis, lemon)
                {
                    URange = uRange,
                    VRange = vRange
                };
                return tor;
            }
            case SurfaceType.Sphere:
            {
                // The sphere reads only a point and two vectors after its ranges; no scalar
                // follows.
                var sph = new Sphere(ReadPoint3d(data, ref position), ReadVector3d(data, ref position), ReadVector3d(data, ref position))
                {
                    URange = uRange,
                    VRange = vRange
                };
                return sph;
            }
            case SurfaceType.BSurface:
            {
                // After the degrees, both control-point dimensions are read before either knot
                // list, so the point count is known only once both knot lists have been consumed.
                int uDeg = ReadInt32(data, ref position);
                int vDeg = ReadInt32(data, ref position);
                int nUPts = (int)ReadUInt32(data, ref position);
                int nVPts = (int)ReadUInt32(data, ref position);
                int nUKnots = (int)ReadUInt32(data, ref position);
                EnsureElementsAvailable(data, position, nUKnots, 8);
                var uKnots = new List<double>(nUKnots);
                for (int i = 0; i < nUKnots; i++) uKnots.Add(ReadDouble(data, ref position));
                int nVKnots = (int)ReadUInt32(data, ref position);
                EnsureElementsAvailable(data, position, nVKnots, 8);
                var vKnots = new List<double>(nVKnots);
                for (int i = 0; i < nVKnots; i++) vKnots.Add(ReadDouble(data, ref position));
                // Negative dimensions are rejected first, so the long product below can't turn a
                // pair of negatives into a positive count.
                if (nUPts < 0 || nVPts < 0)
                    throw new InvalidOperationException("BRep buffer is truncated reading element list.");
                // The product is computed in long so large dimensions can't overflow int. For
                // example, 65536 × 65536 = 4,294,967,296 is rejected by the size check before the
                // cast below.
                long nCpTotal = (long)nUPts * nVPts;
                EnsureElementsAvailable(data, position, nCpTotal, 3 * 8);
                int nCp = (int)nCpTotal;
                // Control points are kept as one flat list of nUPts × nVPts entries. Any U/V grid
                // order is left to the consumers of BSurface.
                var pts = new List<Point3d>(nCp);
                for (int i = 0; i < nCp; i++) pts.Add(ReadPoint3d(data, ref position));
                // The weight count is read separately and is not checked against the control-point
                // count.
                int nW = (int)ReadUInt32(data, ref position);
                EnsureElementsAvailable(data, position, nW, 8);
                var weights = new List<double>(nW);
                for (int i = 0; i < nW; i++) weights.Add(ReadDouble(data, ref position));

                var bs = new BSurface
                {
                    UDegree = uDeg,
                    VDegree = vDeg,
                    UKnots = uKnots,
                    VKnots = vKnots,
                    ControlPoints = pts,
                    Weights = weights,
                    URange = uRange,
                    VRange = vRange
                };
                return bs;
            }
            default:
                throw new NotSupportedException($"Unsupported surface type: {type}");
        }
    }
}
