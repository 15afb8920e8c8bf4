/*
 * Tests the toolkit's boundary-representation layer: building a body by hand, round-tripping it
 * through the binary serializer and ASM files, querying its bounds, meshing it, and adding seams
 * to periodic faces. Most tests start from the Quad body and compare results by serializing both
 * sides to bytes, so byte equality stands in for structural equality. xUnit creates a new instance
 * for each test, so each test gets its own temporary directory, which Dispose deletes with its
 * contents.
 */
using Autodesk.GeometryToolkit;
using Autodesk.GeometryUtilities.BRepAPI;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Xunit;
using Face = Autodesk.GeometryUtilities.BRepAPI.Face;
using Vertex = Autodesk.GeometryUtilities.BRepAPI.Vertex;

namespace Tests.Toolkit;

public class BRepTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory("brep").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// A planar quadrilateral face at z = 3, bounded by four line edges.
    /// </summary>
    static Body Quad()
    {
        var body = new Body();
        var points = new[] { new Point3d(1, 2, 3), new Point3d(4, 2, 3), new Point3d(4, 6, 3), new Point3d(1, 6, 3) };
        // Vertices are added in the same order as the points, so vertices[i] sits at points[i] and
        // the edge loop below can index both lists alike.
        var vertices = points.Select(body.AddVertex).ToList();
        // The face lies on a plane through the first corner, built with the Z and X axes, and gets
        // a single loop that the four edges fill.
        var loop = body.AddFace(new Plane(points[0], Vector3d.ZAxis, Vector3d.XAxis), false).AddLoop();
        for (int i = 0; i < 4; i++)
        {
            // Each line starts at corner i and its direction is the vector to the next corner, so
            // the range 0 to 1 covers exactly that side; for i = 3 it starts at (1,6,3) and steps
            // by (0,-4,0) back to (1,2,3).
            var line = new Line(points[i], points[(i + 1) % 4] - points[i]) { Range = new ParamRange(ParamRange.RangeType.Finite, 0, 1) };
            // Edge i joins vertex i to vertex (i+1) mod 4, and coedges are appended in that order,
            // so the loop ends on vertex 0, where it began.
            loop.AddCoEdge(body.AddEdge(line, vertices[i], vertices[(i + 1) % 4], false), false);
        }
        return body;
    }

    [Fact]
    public void BRepBinaryRoundTripIsByteIdentical()
    {
        var bytes = BRepBinarySerializer.SerializeToBytes(Quad());

        var back = BRepBinaryDeserializer.DeserializeFromBytes(bytes);

        // Re-serializing the rebuilt body and matching bytes shows the reader keeps everything the
        // writer emits; Validate then checks the rebuilt topology.
        Assert.Equal(bytes, BRepBinarySerializer.SerializeToBytes(back));
        back.Validate();
    }

    [Fact]
    public void EdgeOfAnUnknownCurveKindReadsBackAsNoCurveAndTheRestIntact()
    {
        var body = Quad();
        // A Polyline replaces the curve of edge 0; the test expects that edge to come back with no
        // curve while the edges after it still read correctly.
        body.Edges[0].Geometry = new Polyline { Points = { new Point3d(1, 2, 3), new Point3d(4, 2, 3) } };

        var back = BRepBinaryDeserializer.DeserializeFromBytes(BRepBinarySerializer.SerializeToBytes(body));

        Assert.Null(back.Edges[0].Geometry);
        Assert.Equal(body.Edges[1].Geometry, back.Edges[1].Geometry);
        // Four coedges show the loop still refers to every edge after the dropped curve.
        Assert.Equal(4, back.Lumps[0].Shells[0].Faces[0].Loops[0].CoEdges.Count);
    }

    [Theory]
    [InlineData(BRepSaveFormat.SMB, ".smb", false)]
    [InlineData(BRepSaveFormat.SMT, ".smt", true)]
    public void BodiesWrittenToAnAsmFileReadBackFromTheFileAndFromItsBytes(BRepSaveFormat format, string extension, bool isText)
    {
        // Two bodies make the reader return more than one, so index 1 checks that the second body
        // is found, not only the first.
        var bodies = new List<Body> { Quad(), Quad() };
        IO.BRepToAsmFile(bodies, "part", new BRepSaveOptions { Format = format, OutputDirectory = dir });
        // The file name is the base name passed in plus the extension of the chosen format.
        var path = Path.Combine(dir, "part" + extension);

        var fromFile = IO.AsmFileToBRep(path);
        var fromBytes = IO.SmbBufferToBRep(File.ReadAllBytes(path));

        var expected = BRepBinarySerializer.SerializeToBytes(bodies[1]);
        Assert.Equal(expected, BRepBinarySerializer.SerializeToBytes(fromFile[1]));
        Assert.Equal(expected, BRepBinarySerializer.SerializeToBytes(fromBytes[1]));
        Assert.Equal(2, fromBytes.Count);
        // SMT is the text format, SMB the binary one.
        Assert.Equal(isText, !File.ReadAllBytes(path).Contains((byte)0));
    }

    [Fact]
    public void BoundingBoxOfABodyHoldsItsVertices()
    {
        // The box corners are the per-axis minimum and maximum of the four corners: x from 1 to 4,
        // y from 2 to 6, z fixed at 3.
        var box = Query.GetBoundingBox(Quad());

        Assert.Equal(new Point3d(1, 2, 3), box.Min);
        Assert.Equal(new Point3d(4, 6, 3), box.Max);
    }

    [Fact]
    public void BRepToMeshReportsTheEngineFailureAsMeshException()
    {
        // Meshing this body is expected to fail, and the failure must reach the caller as a
        // MeshException whose message mentions the geometry kernel.
        var error = Assert.Throws<MeshException>(() => IO.BRepToMesh(Quad()));

        Assert.Contains("geometry kernel", error.Message);
    }

    [Theory]
    [InlineData("a\nb", "a\nb", false, "")]
    [InlineData("a\nc", "a\nb", true, "line 2")]
    public void DebugCheckSumReportsOnlyADifference(string current, string baseline, bool differs, string detail)
    {
        Assert.Equal(differs, DebugCheckSumHelper.DebugCheckSum(current, baseline, out string diff));
        Assert.Contains(detail, diff);
    }

    /// <summary>
    /// The tori share centre, axis and minor radius 2 and vary only the major radius: 5, 2 and 1
    /// give the ring, cusp and horn, and -1 with the last flag set gives the inner part.
    /// </summary>
    public static TheoryData<Surface> PeriodicSurfaces() => new()
    {
        new Torus(new Point3d(1, 1, 1), Vector3d.ZAxis, 5, 2, Vector3d.XAxis, false),   // ring
        new Torus(new Point3d(1, 1, 1), Vector3d.ZAxis, 2, 2, Vector3d.XAxis, false),   // cusp
        new Torus(new Point3d(1, 1, 1), Vector3d.ZAxis, 1, 2, Vector3d.XAxis, false),   // horn
        new Torus(new Point3d(1, 1, 1), Vector3d.ZAxis, -1, 2, Vector3d.XAxis, true),   // inner part
        new Sphere(new Point3d(1, 1, 1), new Vector3d(3, 0, 0), Vector3d.ZAxis),
    };

    [Theory]
    [MemberData(nameof(PeriodicSurfaces))]
    public void SeamOfAPeriodicFaceIsAConnectedLoopOnItsSurface(Surface surface)
    {
        var body = new Body();
        var face = body.AddFace(surface, false);

        SeamBuilder.AddSeamsForPeriodicFaces(body);

        body.Validate();
        var coEdges = face.Loops.Single().CoEdges.ToList();
        // The coedge and edge flags are combined with XOR, so reversing both cancels out and the
        // coedge runs from Vertex1 to Vertex2 again.
        Vertex Start(CoEdge c) => c.Reversed ^ c.Edge.Reversed ? c.Edge.Vertex2 : c.Edge.Vertex1;
        Vertex End(CoEdge c) => c.Reversed ^ c.Edge.Reversed ? c.Edge.Vertex1 : c.Edge.Vertex2;
        // Each coedge's end must be the very same vertex object as the next one's start, with the
        // last wrapping to the first, so the loop closes.
        for (int i = 0; i < coEdges.Count; i++)
        {
            Assert.Same(End(coEdges[i]), Start(coEdges[(i + 1) % coEdges.Count]));
        }
        foreach (var vertex in body.Vertices)
        {
            Assert.Equal(0, DistanceToSurface(surface, vertex.Position), 9);
        }
        // Each seam arc runs from its edge's first vertex to its second; a default range is the full circle.
        foreach (var edge in body.Edges)
        {
            // The cast succeeds only if every seam edge is a Circle; any other curve throws and
            // fails the test.
            var circle = (Circle)edge.Geometry;
            Assert.Equal(0, (PointOn(circle, circle.Range.Low) - edge.Vertex1.Position).Magnitude, 9);
            Assert.Equal(0, (PointOn(circle, circle.Range.High) - edge.Vertex2.Position).Magnitude, 9);
        }
    }

    /// <summary>
    /// At angle 0 this yields Center + Radius, so Radius is the vector to the zero-angle point, and
    /// the sine term adds the second in-plane direction.
    /// </summary>
    static Point3d PointOn(Circle circle, double angle) =>
        circle.Center + circle.Radius * Math.Cos(angle) + (circle.Normal.Unit * circle.Radius) * Math.Sin(angle);

    [Fact]
    public void InnerPartOfASelfIntersectingTorusTurnsFullyAroundItsAxisAsTheHornDoes()
    {
        var horn = new Torus(new Point3d(1, 1, 1), Vector3d.ZAxis, 1, 2, Vector3d.XAxis, false);
        var inner = new Torus(new Point3d(1, 1, 1), Vector3d.ZAxis, -1, 2, Vector3d.XAxis, true);
        var body = new Body();
        body.AddFace(horn, false);
        body.AddFace(inner, false);

        SeamBuilder.AddSeamsForPeriodicFaces(body);

        // U is the turn around the axis, V the angle along the tube, which the poles bound.
        Assert.Equal(2 * Math.PI, horn.URange.High - horn.URange.Low, 9);
        Assert.Equal(2 * Math.PI, inner.URange.High - inner.URange.Low, 9);
        // 0.5 is the ratio of the absolute major radius 1 to the minor radius 2, so the inner
        // part's V range must end at acos(0.5), about 1.0472.
        Assert.Equal(Math.Acos(0.5), inner.VRange.High, 9);
    }

    /// <summary>
    /// Returns a signed distance, negative inside. For a torus the offset splits into an axial
    /// height and a radial distance. For a ring torus centred at (1,1,1), the point (8,1,1) gives
    /// radial 7 and height 0, so sqrt((7-5)^2) - 2 = 0.
    /// </summary>
    static double DistanceToSurface(Surface surface, Point3d p)
    {
        if (surface is Sphere sphere)
        {
            return (p - sphere.Center).Magnitude - sphere.Radius.Magnitude;
        }
        var torus = (Torus)surface;
        var d = p - torus.Center;
        double height = d.DotProduct(torus.Axis.Unit);
        double radial = (d - torus.Axis.Unit * height).Magnitude;
        return Math.Sqrt(Math.Pow(radial - torus.MajorRadius, 2) + height * height) - Math.Abs(torus.MinorRadius);
    }
}
