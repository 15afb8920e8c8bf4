/*
 * Turns a BRep body, or a list of bodies, into one little-endian byte array whose layout is fixed
 * by the order of writes. SerializeToBytes and SerializeBodiesToBytes first size the buffer with
 * CalculateBufferSize, which walks the same vertices, edges, lumps, shells, faces, loops and wires
 * as SerializeBodyToBuffer and adds a 1024-byte margin. They then allocate once and write through
 * a shared ref position. Edges and coedges refer to vertices and edges by their index in the
 * body's lists. Each curve and surface is written as a one-byte type tag followed by a payload
 * that the size helpers must mirror exactly.
 */
using System;
using System.Collections.Generic;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using System.Text;

namespace Autodesk.GeometryUtilities.BRepAPI
{
    /// <summary>
    /// Minimal binary serializer for BRep bodies.
    /// Writes body topology, geometry and colors into a little-endian byte buffer.
    /// </summary>
    public static class BRepBinarySerializer
    {
        /// <summary>
        /// Four ASCII bytes written at the start of every single-body block and of the multi-body
        /// header.
        /// </summary>
        private static readonly byte[] MAGIC_BYTES = Encoding.ASCII.GetBytes("BREP");
        /// <summary>
        /// Version stamp written inside each body block, including each block inside a multi-body
        /// container.
        /// </summary>
        private const uint FORMAT_VERSION = 1;
        /// <summary>
        /// Version stamp written only in the multi-body container header, so a reader can tell a
        /// container from a lone body.
        /// </summary>
        private const uint FORMAT_VERSION_MULTI = 2;
        
        /// <summary>
        /// Each value is stored as a single byte tag ahead of the curve payload, so changing a
        /// number changes the file format.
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
        /// Stored as a single byte tag ahead of the surface payload. The numbers are part of the
        /// format and do not follow the order in which GetSurfaceType tests the types.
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
        /// Serialize a body to a byte array.
        /// </summary>
        public static byte[] SerializeToBytes(Body body)
        {
            if (body == null)
                throw new ArgumentNullException(nameof(body));

            // The array is allocated once from this estimate and never grown. Any write past its
            // end throws IndexOutOfRangeException instead of growing the buffer.
            long bufferSize = CalculateBufferSize(body);
            // A zero or negative size, or one above int.MaxValue, cannot become a byte array index
            // range, so it is rejected before allocation.
            if (bufferSize <= 0 || bufferSize > int.MaxValue)
                throw new InvalidOperationException("Computed BRep buffer size is invalid.");

            // A new array is zero-filled, and the serializer relies on that: reserved fields and
            // the ID terminator are skipped, not written.
            byte[] bytes = new byte[bufferSize];
            int position = 0;

            SerializeBodyToBuffer(body, bytes, ref position);

            // The array keeps its full computed length, so bytes past the last write, including
            // the 1024-byte margin, stay zero.
            return bytes;
        }

        public static byte[] SerializeBodiesToBytes(IReadOnlyList<Body> bodies)
        {
            // An empty list is rejected with the same exception type as a null one.
            if (bodies == null || bodies.Count == 0)
                throw new ArgumentNullException(nameof(bodies));

            long bufferSize = CalculateMultiBodyBufferSize(bodies);
            if (bufferSize <= 0 || bufferSize > int.MaxValue)
                throw new InvalidOperationException("Computed multi-body BRep buffer size is invalid.");

            byte[] bytes = new byte[bufferSize];
            int position = 0;

            // The container header is 32 bytes: magic 4, version 4, body count 4 and 20 reserved
            // zero bytes. It matches the 32 counted in CalculateMultiBodyBufferSize.
            Buffer.BlockCopy(MAGIC_BYTES, 0, bytes, position, MAGIC_BYTES.Length);
            position += MAGIC_BYTES.Length;
            WriteUInt32(bytes, ref position, FORMAT_VERSION_MULTI);
            WriteUInt32(bytes, ref position, (uint)bodies.Count);
            position += 20; // Reserved

            foreach (Body body in bodies)
            {
                // Each body gets an 8-byte length prefix. Its slot is reserved now and back-filled
                // once the body's size is known.
                int sizePosition = position;
                position += 8; // Will write blob size after serialization
                int payloadStart = position;

                SerializeBodyToBuffer(body, bytes, ref position);

                // The size covers the body payload only, not the 8-byte prefix. For example, a
                // prefix at 32 and a payload ending at 540 gives 540 - 40 = 500.
                long blobSize = position - payloadStart;
                int currentPos = position;
                // Jump back to the reserved slot, write the length, then restore the write
                // position so the next body follows this one.
                position = sizePosition;
                WriteUInt64(bytes, ref position, (ulong)blobSize);
                position = currentPos;
            }

            return bytes;
        }

        private static long CalculateMultiBodyBufferSize(IReadOnlyList<Body> bodies)
        {
            // Each body adds its own prefix plus its single-body estimate, so per-body margins add
            // up across the list.
            long totalSize = 32; // Header
            foreach (Body body in bodies)
            {
                totalSize += 8; // blob size
                totalSize += CalculateBufferSize(body);
            }
            return totalSize;
        }

        private static long CalculateBufferSize(Body body)
        {
            // The total is an estimate. It adds fixed sizes per record, the curve and surface
            // sizes from the helpers below, and a 1024-byte margin.
            long size = 0;

            // Header: 32 bytes
            size += 32;

            // Body ID: UTF8 bytes + null terminator
            size += Encoding.UTF8.GetByteCount(body.ID) + 1;

            // Transform matrix: 16 doubles = 128 bytes
            size += 128;

            // Vertex count: 4
            size += 4;

            // Each vertex: 3 doubles (24) + flags (1) + optional color (32)
            foreach (Vertex v in body.Vertices)
            {
                // A vertex writes its position as three doubles. The flag byte and 32 bytes of
                // four colour doubles are counted the same way as in the write loop.
                size += 24;
                size += 1; // has color flag
                if (v.EntityColor != null)
                    size += 32;
            }

            // Edge count: 4
            size += 4;

            // Each edge: vertex1 (4) + vertex2 (4) + reversed (1) + has color (1) + optional color (32) + curve
            foreach (Edge e in body.Edges)
            {
                // Two int32 vertex indices, the reversed byte and the colour-flag byte.
                size += 4 + 4 + 1 + 1;
                
                if (e.EntityColor != null)
                    size += 32;

                // Curve serialization
                size += CalculateCurveSize(e.Geometry);
            }

            // Lump count: 4
            size += 4;

            // For each lump
            foreach (Lump lump in body.Lumps)
            {
                // Shell count: 4
                size += 4;

                // The sizes of shells, faces, loops and coedges depend on nesting, so each level
                // of the hierarchy is visited here just as the writer visits it.
                foreach (Shell shell in lump.Shells)
                {
                    // Face count: 4
                    size += 4;

                    foreach (Face face in shell.Faces)
                    {
                        // Reversed: 1 + has color: 1 + color: 32 + surface
                        size += 2;
                        if (face.EntityColor != null)
                            size += 32;

                        // A null or unrecognised surface counts as the one tag byte only.
                        size += CalculateSurfaceSize(face.Geometry);

                        // Loop count: 4
                        size += 4;

                        foreach (Loop loop in face.Loops)
                        {
                            // CoEdge count: 4
                            size += 4;

                            // Each coedge is an int32 edge index plus one reversed byte.
                            foreach (CoEdge coEdge in loop.CoEdges)
                            {
                                // Edge index: 4 + Reversed: 1
                                size += 5;
                            }
                        }
                    }

                    // Has wire: 1
                    size += 1;
                    // Without a wire only the flag byte is written. With one come the direction
                    // byte, the coedge count and 5 bytes per coedge.
                    if (shell.Wire != null)
                    {
                        // IsWireDirected: 1
                        size += 1;
                        // CoEdge count: 4
                        size += 4;

                        foreach (CoEdge coEdge in shell.Wire.CoEdges)
                        {
                            // Edge index: 4 + Reversed: 1
                            size += 5;
                        }
                    }
                }
            }

            // Extra buffer for safety
            size += 1024;

            return size;
        }

        /// <summary>
        /// Must mirror WriteCurve. A null curve and an unrecognised curve type write only their
        /// type byte.
        /// </summary>
        private static long CalculateCurveSize(Curve? curve)
        {
            // Example: a Line is 1 tag + 17 range + 48 = 66 bytes. A BCurve of 8 knots, 4 points
            // and 4 weights is 1 + 17 + 4 + (4+64) + (4+96) + (4+32) = 226.
            long size = 1; // CurveType enum

            // This must match WriteCurve's early return: both a null and an unknown type write
            // only the tag byte.
            if (curve == null || GetCurveType(curve) == CurveType.Unknown)
            {
                return size;
            }

            // Range: 1 byte enum + 2 doubles (16 bytes)
            size += 17;

            // Curve-specific data
            if (curve is Line line)
            {
                size += 48; // Point3d (24 bytes) + Vector3d (24 bytes)
            }
            else if (curve is Circle circle)
            {
                size += 72; // Point3d + 2 Vector3d (24 bytes)
            }
            else if (curve is Ellipse ellipse)
            {
                size += 80; // Point3d + 2 Vector3d + 1 double
            }
            else if (curve is Helix helix)
            {
                // Three 24-byte point or vector values, three doubles and two flag bytes: 72 + 24
                // + 2 = 98.
                size += 98; // Point3d + Vector3d + Point3d + 3 doubles + 2 bools
            }
            else if (curve is BCurve bCurve)
            {
                size += 4; // Degree
                // Each list carries a 4-byte count before its elements, exactly as WriteCurve
                // emits them.
                size += 4 + bCurve.Knots.Count * 8; // Knots
                size += 4 + bCurve.ControlPoints.Count * 24; // Control points
                size += 4 + bCurve.Weights.Count * 8; // Weights
            }

            return size;
        }

        private static long CalculateSurfaceSize(Surface? surface)
        {
            // Example: a Plane is 1 tag + 34 ranges + 72 = 107 bytes.
            long size = 1; // SurfaceType enum

            // A null or unrecognised surface writes only the tag byte, as in WriteSurface.
            if (surface == null || GetSurfaceType(surface) == SurfaceType.Unknown)
            {
                return size;
            }

            // URange + VRange: 2 * (1 byte enum + 2 doubles) = 34 bytes
            size += 34;

            // Surface-specific data
            if (surface is Plane plane)
            {
                size += 72; // Origin + Normal + UAxis (3 * 24)
            }
            else if (surface is Cone cone)
            {
                size += 88; // Center + Axis + Radius + 2 doubles
            }
            else if (surface is EllipticalCone ellipticalCone)
            {
                size += 96; // Center + Axis + MajorRadius + 3 doubles
            }
            else if (surface is Cylinder cylinder)
            {
                size += 80; // Center + Axis + Radius + 1 double
            }
            else if (surface is EllipticalCylinder ellipticalCylinder)
            {
                size += 88; // Center + Axis + MajorRadius + 2 doubles
            }
            else if (surface is Torus torus)
            {
                // Center, axis and coordinate axis are 24 bytes each, the two radii are doubles,
                // and Lemon is one byte: 72 + 16 + 1 = 89.
                size += 89; // Center + Axis + MajorRadius + MinorRadius + CoordAxis + 1 byte
            }
            else if (surface is Sphere sphere)
            {
                size += 72; // Center + Radius + Axis
            }
            else if (surface is BSurface bSurface)
            {
                // Example: degrees 3 and 2, 8 U knots, 6 V knots, 12 control points and 12 weights
                // give 1 + 34 + 8 + 8 + 68 + 52 + 288 + 100 = 559 bytes.
                size += 8; // UDegree + VDegree
                size += 8; // ControlPointsU + ControlPointsV
                size += 4 + bSurface.UKnots.Count * 8; // UKnots
                size += 4 + bSurface.VKnots.Count * 8; // VKnots
                // No count prefix is added for control points because WriteSurface writes none.
                size += bSurface.ControlPoints.Count * 24; // Control points
                size += 4 + bSurface.Weights.Count * 8; // Weights
            }

            return size;
        }

        /// <summary>
        /// Writes one body block: a header with magic, version, ID length and three counts, then
        /// the ID, transform, vertices and edges. Lumps with their shells, faces, loops and wires
        /// come last.
        /// </summary>
        private static void SerializeBodyToBuffer(Body body, byte[] bytes, ref int position)
        {
            // Write magic bytes
            Buffer.BlockCopy(MAGIC_BYTES, 0, bytes, position, MAGIC_BYTES.Length);
            position += MAGIC_BYTES.Length;

            // Write version
            WriteUInt32(bytes, ref position, FORMAT_VERSION);

            // Write body ID
            byte[] idBytes = Encoding.UTF8.GetBytes(body.ID);
            // The length is the UTF-8 byte count. Example: an ID of "é" stores 2, not 1.
            WriteUInt32(bytes, ref position, (uint)idBytes.Length);

            // Write topology counts
            WriteUInt32(bytes, ref position, (uint)body.Vertices.Count);
            WriteUInt32(bytes, ref position, (uint)body.Edges.Count);
            // The header is 24 bytes here. The 12 reserved bytes skipped next bring it to 36, so
            // the ID always starts 36 bytes into the block.
            WriteUInt32(bytes, ref position, (uint)body.Lumps.Count);

            // Reserved space for future use
            position += 12;

            // Write body ID bytes
            Buffer.BlockCopy(idBytes, 0, bytes, position, idBytes.Length);
            // The terminator byte is skipped, not written. It reads as zero only because the array
            // started zero-filled.
            position += idBytes.Length + 1; // +1 for null terminator

            // Write transform
            WriteMatrix3d(bytes, ref position, body.Transform);

            // Write vertices
            foreach (Vertex v in body.Vertices)
            {
                // Vertices go out in list order, and that order defines the indices the edges
                // write below.
                WritePoint3d(bytes, ref position, v.Position);
                
                // Write color if present
                bool hasColor = v.EntityColor != null;
                // One flag byte, 1 or 0, tells whether four colour doubles follow.
                bytes[position++] = (byte)(hasColor ? 1 : 0);
                if (hasColor)
                {
                    // Colour is stored as the fractional red, green, blue and alpha components, 8
                    // bytes each.
                    WriteDouble(bytes, ref position, v.EntityColor!.FractionalRed);
                    WriteDouble(bytes, ref position, v.EntityColor.FractionalGreen);
                    WriteDouble(bytes, ref position, v.EntityColor.FractionalBlue);
                    WriteDouble(bytes, ref position, v.EntityColor.FractionalAlpha);
                }
            }

            // Write edges
            foreach (Edge e in body.Edges)
            {
                // Vertex indices
                int vIdx1 = body.Vertices.IndexOf(e.Vertex1);
                // Endpoints are stored as positions in body.Vertices, which are the same positions
                // the vertex loop above used.
                int vIdx2 = body.Vertices.IndexOf(e.Vertex2);
                WriteInt32(bytes, ref position, vIdx1);
                WriteInt32(bytes, ref position, vIdx2);
                // Each boolean is a full byte, 1 for true and 0 for false.
                bytes[position++] = (byte)(e.Reversed ? 1 : 0);

                // Color
                bool hasColor = e.EntityColor != null;
                bytes[position++] = (byte)(hasColor ? 1 : 0);
                if (hasColor)
                {
                    WriteDouble(bytes, ref position, e.EntityColor!.FractionalRed);
                    WriteDouble(bytes, ref position, e.EntityColor.FractionalGreen);
                    WriteDouble(bytes, ref position, e.EntityColor.FractionalBlue);
                    WriteDouble(bytes, ref position, e.EntityColor.FractionalAlpha);
                }

                // Curve
                WriteCurve(bytes, ref position, e.Geometry);
            }

            // Write topology
            foreach (Lump lump in body.Lumps)
            {
                // No lump count is written here. The lump count sits in the block header, and each
                // lump starts with its shell count.
                WriteUInt32(bytes, ref position, (uint)lump.Shells.Count);

                foreach (Shell shell in lump.Shells)
                {
                    WriteUInt32(bytes, ref position, (uint)shell.Faces.Count);

                    foreach (Face face in shell.Faces)
                    {
                        // Face records have no count of their own. The shell's face count written
                        // just above tells how many follow.
                        bytes[position++] = (byte)(face.Reversed ? 1 : 0);

                        // Color
                        bool hasColor = face.EntityColor != null;
                        bytes[position++] = (byte)(hasColor ? 1 : 0);
                        if (hasColor)
                        {
                            WriteDouble(bytes, ref position, face.EntityColor!.FractionalRed);
                            WriteDouble(bytes, ref position, face.EntityColor.FractionalGreen);
                            WriteDouble(bytes, ref position, face.EntityColor.FractionalBlue);
                            WriteDouble(bytes, ref position, face.EntityColor.FractionalAlpha);
                        }

                        // Surface
                        WriteSurface(bytes, ref position, face.Geometry);

                        // Loops
                        WriteUInt32(bytes, ref position, (uint)face.Loops.Count);

                        foreach (Loop loop in face.Loops)
                        {
                            WriteUInt32(bytes, ref position, (uint)loop.CoEdges.Count);

                            foreach (CoEdge coEdge in loop.CoEdges)
                            {
                                // Edge index + reversed flag
                                int edgeIndex = body.Edges.IndexOf(coEdge.Edge);
                                // The index refers to the edge order written earlier in this
                                // block, so edges must always be written before topology.
                                WriteInt32(bytes, ref position, edgeIndex);
                                bytes[position++] = (byte)(coEdge.Reversed ? 1 : 0);
                            }
                        }
                    }

                    // Wire
                    bool hasWire = shell.Wire != null;
                    // The wire flag follows the last face of the shell and is written for every
                    // shell, whether or not it has a wire.
                    bytes[position++] = (byte)(hasWire ? 1 : 0);
                    if (hasWire && shell.Wire is not null)
                    {
                        // The wire's direction byte comes before its coedge count.
                        bytes[position++] = (byte)(shell.Wire.IsWireDirected ? 1 : 0);
                        WriteUInt32(bytes, ref position, (uint)shell.Wire.CoEdges.Count);

                        foreach (CoEdge coEdge in shell.Wire.CoEdges)
                        {
                            // Wire coedges use the same index-plus-reversed-byte encoding as loop
                            // coedges.
                            int edgeIndex = body.Edges.IndexOf(coEdge.Edge);
                            WriteInt32(bytes, ref position, edgeIndex);
                            bytes[position++] = (byte)(coEdge.Reversed ? 1 : 0);
                        }
                    }
                }
            }
        }

        private static void WriteMatrix3d(byte[] bytes, ref int position, Matrix3d matrix)
        {
            // Elements go out with the first index as the outer loop, [0,0], [0,1] through [3,3],
            // giving 16 doubles or 128 bytes.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    WriteDouble(bytes, ref position, matrix[i, j]);
                }
            }
        }

        /// <summary>
        /// A point is three doubles in X, Y, Z order, 24 bytes. WriteVector3d uses the same layout.
        /// </summary>
        private static void WritePoint3d(byte[] bytes, ref int position, Point3d point)
        {
            WriteDouble(bytes, ref position, point.X);
            WriteDouble(bytes, ref position, point.Y);
            WriteDouble(bytes, ref position, point.Z);
        }

        private static void WriteVector3d(byte[] bytes, ref int position, Vector3d vector)
        {
            WriteDouble(bytes, ref position, vector.X);
            WriteDouble(bytes, ref position, vector.Y);
            WriteDouble(bytes, ref position, vector.Z);
        }

        private static void WriteParamRange(byte[] bytes, ref int position, ParamRange range)
        {
            // The range type is cast to one byte, then Low and High follow as doubles, 17 bytes in
            // all.
            bytes[position++] = (byte)range.Type;
            WriteDouble(bytes, ref position, range.Low);
            WriteDouble(bytes, ref position, range.High);
        }

        /// <summary>
        /// Writes the tag, then the range, then type-specific fields. The bytes each branch writes
        /// must equal the count in CalculateCurveSize for the same type.
        /// </summary>
        private static void WriteCurve(byte[] bytes, ref int position, Curve? curve)
        {
            // A null curve and a curve of none of the known types are both written as tag 0 alone,
            // which the reader reads back as a null curve.
            var type = GetCurveType(curve);
            bytes[position++] = (byte)type;
            if (type == CurveType.Unknown)
            {
                return;
            }

            // The curve is non-null here, because a null curve maps to Unknown and has already
            // returned.
            WriteParamRange(bytes, ref position, curve.Range);

            if (curve is Line line)
            {
                WritePoint3d(bytes, ref position, line.Position);
                WriteVector3d(bytes, ref position, line.Direction);
            }
            else if (curve is Circle circle)
            {
                WritePoint3d(bytes, ref position, circle.Center);
                WriteVector3d(bytes, ref position, circle.Normal);
                // The circle's radius is written as a 24-byte vector, not as a scalar.
                WriteVector3d(bytes, ref position, circle.Radius);
            }
            else if (curve is Ellipse ellipse)
            {
                WritePoint3d(bytes, ref position, ellipse.Center);
                WriteVector3d(bytes, ref position, ellipse.Normal);
                WriteVector3d(bytes, ref position, ellipse.MajorRadius);
                // RadiusRatio is the one scalar that follows the ellipse's three vectors, which
                // makes 80 bytes.
                WriteDouble(bytes, ref position, ellipse.RadiusRatio);
            }
            else if (curve is Helix helix)
            {
                WritePoint3d(bytes, ref position, helix.AxisPoint);
                WriteVector3d(bytes, ref position, helix.Axis);
                WritePoint3d(bytes, ref position, helix.StartPoint);
                WriteDouble(bytes, ref position, helix.Pitch);
                WriteDouble(bytes, ref position, helix.Turns);
                WriteDouble(bytes, ref position, helix.Taper);
                // The two helix flags are single bytes at the end of the record.
                bytes[position++] = (byte)(helix.IsSpiral ? 1 : 0);
                bytes[position++] = (byte)(helix.IsTapered ? 1 : 0);
            }
            else if (curve is BCurve bCurve)
            {
                // The degree is a signed int32. Each list after it is a uint32 count followed by
                // its elements.
                WriteInt32(bytes, ref position, bCurve.Degree);
                
                WriteUInt32(bytes, ref position, (uint)bCurve.Knots.Count);
                foreach (double knot in bCurve.Knots)
                {
                    WriteDouble(bytes, ref position, knot);
                }

                WriteUInt32(bytes, ref position, (uint)bCurve.ControlPoints.Count);
                foreach (Point3d pt in bCurve.ControlPoints)
                {
                    WritePoint3d(bytes, ref position, pt);
                }

                WriteUInt32(bytes, ref position, (uint)bCurve.Weights.Count);
                foreach (double weight in bCurve.Weights)
                {
                    WriteDouble(bytes, ref position, weight);
                }
            }
        }

        /// <summary>
        /// Follows the same tag, ranges, payload pattern as WriteCurve and must stay byte-for-byte
        /// in step with CalculateSurfaceSize.
        /// </summary>
        private static void WriteSurface(byte[] bytes, ref int position, Surface? surface)
        {
            // As for curves, an unknown surface type is written as tag 0 alone.
            var type = GetSurfaceType(surface);
            bytes[position++] = (byte)type;
            if (type == SurfaceType.Unknown)
            {
                return;
            }

            // U range then V range, 17 bytes each.
            WriteParamRange(bytes, ref position, surface.URange);
            WriteParamRange(bytes, ref position, surface.VRange);

            if (surface is Plane plane)
            {
                WritePoint3d(bytes, ref position, plane.Origin);
                WriteVector3d(bytes, ref position, plane.Normal);
                WriteVector3d(bytes, ref position, plane.UAxis);
            }
            else if (surface is Cone cone)
            {
                WritePoint3d(bytes, ref position, cone.Center);
                WriteVector3d(bytes, ref position, cone.Axis);
                WriteVector3d(bytes, ref position, cone.Radius);
                // The cone writes two scalars after its three vectors, for 88 bytes.
                WriteDouble(bytes, ref position, cone.Angle);
                WriteDouble(bytes, ref position, cone.GenCoordScale);
            }
            else if (surface is EllipticalCone ellipticalCone)
            {
                WritePoint3d(bytes, ref position, ellipticalCone.Center);
                WriteVector3d(bytes, ref position, ellipticalCone.Axis);
                WriteVector3d(bytes, ref position, ellipticalCone.MajorRadius);
                WriteDouble(bytes, ref position, ellipticalCone.RadiusRatio);
                WriteDouble(bytes, ref position, ellipticalCone.Angle);
                WriteDouble(bytes, ref position, ellipticalCone.GenCoordScale);
            }
            else if (surface is Cylinder cylinder)
            {
                WritePoint3d(bytes, ref position, cylinder.Center);
                WriteVector3d(bytes, ref position, cylinder.Axis);
                WriteVector3d(bytes, ref position, cylinder.Radius);
                WriteDouble(bytes, ref position, cylinder.GenCoordScale);
            }
            else if (surface is EllipticalCylinder ellipticalCylinder)
            {
                WritePoint3d(bytes, ref position, ellipticalCylinder.Center);
                WriteVector3d(bytes, ref position, ellipticalCylinder.Axis);
                WriteVector3d(bytes, ref position, ellipticalCylinder.MajorRadius);
                WriteDouble(bytes, ref position, ellipticalCylinder.RadiusRatio);
                WriteDouble(bytes, ref position, ellipticalCylinder.GenCoordScale);
            }
            else if (surface is Torus torus)
            {
                WritePoint3d(bytes, ref position, torus.Center);
                WriteVector3d(bytes, ref position, torus.Axis);
                WriteDouble(bytes, ref position, torus.MajorRadius);
                WriteDouble(bytes, ref position, torus.MinorRadius);
                WriteVector3d(bytes, ref position, torus.CoordAxis);
                // The torus record ends with the Lemon flag as one byte.
                bytes[position++] = (byte)(torus.Lemon ? 1 : 0);
            }
            else if (surface is Sphere sphere)
            {
                WritePoint3d(bytes, ref position, sphere.Center);
                WriteVector3d(bytes, ref position, sphere.Radius);
                WriteVector3d(bytes, ref position, sphere.Axis);
            }
            else if (surface is BSurface bSurface)
            {
                // Both degrees are signed int32 values.
                WriteInt32(bytes, ref position, bSurface.UDegree);
                WriteInt32(bytes, ref position, bSurface.VDegree);
                
                // The U and V counts are knot count minus degree minus one, clamped at zero.
                // Example: 8 U knots at degree 3 gives 4. Fewer knots than degree + 1 gives 0, not
                // a negative value.
                int uCount = Math.Max(0, bSurface.UKnots.Count - bSurface.UDegree - 1);
                int vCount = Math.Max(0, bSurface.VKnots.Count - bSurface.VDegree - 1);
                WriteUInt32(bytes, ref position, (uint)uCount);
                WriteUInt32(bytes, ref position, (uint)vCount);

                WriteUInt32(bytes, ref position, (uint)bSurface.UKnots.Count);
                foreach (double knot in bSurface.UKnots)
                {
                    WriteDouble(bytes, ref position, knot);
                }

                WriteUInt32(bytes, ref position, (uint)bSurface.VKnots.Count);
                foreach (double knot in bSurface.VKnots)
                {
                    WriteDouble(bytes, ref position, knot);
                }

                // Control points carry no count prefix. The uCount and vCount written above are
                // the only counts in this record.
                foreach (Point3d pt in bSurface.ControlPoints)
                {
                    WritePoint3d(bytes, ref position, pt);
                }

                // Weights, unlike control points, get their own count.
                WriteUInt32(bytes, ref position, (uint)bSurface.Weights.Count);
                foreach (double weight in bSurface.Weights)
                {
                    WriteDouble(bytes, ref position, weight);
                }
            }
        }

        /// <summary>
        /// Returns Unknown for a null curve, because an `is` test on null is false for every type.
        /// </summary>
        private static CurveType GetCurveType(Curve curve)
        {
            if (curve is Line) return CurveType.Line;
            if (curve is Circle) return CurveType.Circle;
            if (curve is Ellipse) return CurveType.Ellipse;
            if (curve is BCurve) return CurveType.BCurve;
            if (curve is Helix) return CurveType.Helix;
            return CurveType.Unknown;
        }

        private static SurfaceType GetSurfaceType(Surface surface)
        {
            if (surface is Plane) return SurfaceType.Plane;
            // In an if-chain the first match wins, and here EllipticalCone and EllipticalCylinder
            // are tested ahead of Cone and Cylinder.
            if (surface is EllipticalCone) return SurfaceType.EllipticalCone;
            if (surface is Cone) return SurfaceType.Cone;
            if (surface is EllipticalCylinder) return SurfaceType.EllipticalCylinder;
            if (surface is Cylinder) return SurfaceType.Cylinder;
            if (surface is Torus) return SurfaceType.Torus;
            if (surface is Sphere) return SurfaceType.Sphere;
            if (surface is BSurface) return SurfaceType.BSurface;
            return SurfaceType.Unknown;
        }

        // Serialization helpers - minimal typed methods

        private static void WriteUInt32(byte[] bytes, ref int position, uint value)
        {
            // Lowest byte first (little-endian). Example: 0x01020304 is stored as 04 03 02 01.
            bytes[position] = (byte)value;
            bytes[position + 1] = (byte)(value >> 8);
            bytes[position + 2] = (byte)(value >> 16);
            bytes[position + 3] = (byte)(value >> 24);
            position += 4;
        }

        private static void WriteInt32(byte[] bytes, ref int position, int value)
        {
            // A negative value goes out in two's complement. Example: -1 is stored as FF FF FF FF.
            bytes[position] = (byte)value;
            bytes[position + 1] = (byte)(value >> 8);
            bytes[position + 2] = (byte)(value >> 16);
            bytes[position + 3] = (byte)(value >> 24);
            position += 4;
        }

        private static void WriteUInt64(byte[] bytes, ref int position, ulong value)
        {
            // Eight bytes, lowest first. The multi-body writer uses this only for the body length
            // prefixes.
            bytes[position] = (byte)value;
            bytes[position + 1] = (byte)(value >> 8);
            bytes[position + 2] = (byte)(value >> 16);
            bytes[position + 3] = (byte)(value >> 24);
            bytes[position + 4] = (byte)(value >> 32);
            bytes[position + 5] = (byte)(value >> 40);
            bytes[position + 6] = (byte)(value >> 48);
            bytes[position + 7] = (byte)(value >> 56);
            position += 8;
        }

        private static void WriteDouble(byte[] bytes, ref int position, double value)
        {
            // The raw IEEE 754 bit pattern is written little-endian, so every value, including NaN
            // and infinities, keeps its exact bits.
            long bits = BitConverter.DoubleToInt64Bits(value);
            bytes[position] = (byte)bits;
            bytes[position + 1] = (byte)(bits >> 8);
            bytes[position + 2] = (byte)(bits >> 16);
            bytes[position + 3] = (byte)(bits >> 24);
            bytes[position + 4] = (byte)(bits >> 32);
            bytes[position + 5] = (byte)(bits >> 40);
            bytes[position + 6] = (byte)(bits >> 48);
            bytes[position + 7] = (byte)(bits >> 56);
            position += 8;
        }
    }
}
