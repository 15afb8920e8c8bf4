/*
 * Tests mesh file I/O along two paths, the buffer methods WriteTo and ReadFrom and their
 * flat-array counterparts, plus a binary serializer round trip and the mapping of toolkit failures
 * to MeshException. Square builds every fixture, and AssertSameGeometry compares vertices, corner
 * indices and normals but not colours, which tests assert on their own. Each instance gets its own
 * temporary directory, which Dispose deletes with its contents.
 */
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Xunit;

namespace Tests.Toolkit;

public class MeshIOTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory("meshio").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// Two triangles with normals; the first is red, the second takes the mesh colour.
    /// </summary>
    static Mesh Square(string id, double z = 0) => new Mesh
    {
        ID = id,
        MeshColor = new Color(10, 20, 30, 255),
        WantOutputColorInfo = true,
        Vertices = { new Vertex(0, 0, z), new Vertex(1, 0, z), new Vertex(1, 1, z), new Vertex(0, 1, z) },
        Faces =
        {
            new Face { Corners = { 0, 1, 2 }, Normals = Up(), FaceColor = new Color(255, 0, 0, 255) },
            new Face { Corners = { 0, 2, 3 }, Normals = Up() },
        },
    };

    /// <summary>
    /// Each call returns a new list holding one normal for each corner, so the two faces never
    /// share a list.
    /// </summary>
    static List<Normal> Up() => [new Normal(0, 0, 1), new Normal(0, 0, 1), new Normal(0, 0, 1)];

    static void AssertSameGeometry(Mesh expected, Mesh actual)
    {
        Assert.Equal(expected.Vertices, actual.Vertices);
        // Corner indices are compared face by face as sequences, so reordering faces or corners
        // fails the check.
        Assert.Equal(expected.Faces.Select(f => f.Corners), actual.Faces.Select(f => f.Corners));
        Assert.Equal(expected.Faces.Select(f => f.Normals), actual.Faces.Select(f => f.Normals));
    }

    [Fact]
    public void MeshWrittenByBufferReadsBackWhole()
    {
        var mesh = Square("square");
        var path = Path.Combine(dir, "square.ttmesh");
        mesh.WriteTo(path);

        var read = new Mesh();
        read.ReadFrom(path);

        AssertSameGeometry(mesh, read);
        Assert.Equal("square", read.ID);
        Assert.Equal(mesh.MeshColor, read.MeshColor);
        // Through the buffer path only the first face keeps a colour; the second, given none,
        // reads back null, unlike the flat-array path below.
        Assert.Equal([new Color(255, 0, 0, 255), null], read.Faces.Select(f => f.FaceColor));
    }

    [Fact]
    public void BatchWrittenByBufferGoesToEachPathsOwnFolder()
    {
        var paths = new[] { Path.Combine(dir, "a", "one.ttmesh"), Path.Combine(dir, "b", "two.ttmesh") };
        // Both folders are made first; the missing-folder test below shows a batch write fails
        // when the target folder does not exist.
        Directory.CreateDirectory(Path.Combine(dir, "a"));
        Directory.CreateDirectory(Path.Combine(dir, "b"));
        new List<(Mesh, string)> { (Square("one", 0), paths[0]), (Square("two", 5), paths[1]) }.WriteTo();

        // The batch read returns a lookup keyed by the same path strings passed in.
        var read = paths.ReadFrom();

        Assert.Equal(["one", "two"], paths.Select(p => read[p].ID));
        // The second mesh sits at z = 5, so matching its vertices shows the offset survived and it
        // was not swapped with the first.
        AssertSameGeometry(Square("two", 5), read[paths[1]]);
    }

    [Fact]
    public void MeshesWrittenByFlatArraysReadBackOneAndBatch()
    {
        var paths = new[] { Path.Combine(dir, "one.ttmesh"), Path.Combine(dir, "two.ttmesh") };
        // Unlike the buffer test, the files go straight into the temporary directory, with no
        // subfolders.
        new List<(Mesh, string)> { (Square("one", 0), paths[0]), (Square("two", 5), paths[1]) }.WriteToDirectArrays(1);

        var one = new Mesh();
        // A single mesh is read from the flat-array file, and the whole batch is then read again
        // by path.
        one.ReadFromDirectArrays(paths[0]);
        var both = paths.ReadFromDirectArrays();

        AssertSameGeometry(Square("one", 0), one);
        AssertSameGeometry(Square("two", 5), both[paths[1]]);
        // The flat arrays carry a colour a corner: a face without its own takes the mesh colour.
        Assert.Equal([new Color(255, 0, 0, 255), new Color(10, 20, 30, 255)], one.Faces.Select(f => f.FaceColor));
    }

    [Fact]
    public void ReadingAFileTheToolkitCannotReadThrowsMeshException()
    {
        var path = Path.Combine(dir, "foreign.ttmesh");
        // A plain-text file gives both readers content that is not a mesh.
        File.WriteAllText(path, "not a mesh");

        Assert.Throws<MeshException>(() => new Mesh().ReadFrom(path));
        // The flat-array reader must map the same failure to MeshException as the buffer reader.
        Assert.Throws<MeshException>(() => new Mesh().ReadFromDirectArrays(path));
    }

    [Fact]
    public void BatchWriteThatTheToolkitFailsForAMeshThrowsMeshException()
    {
        // The "missing" folder is never created, so the write for this path cannot succeed.
        var path = Path.Combine(dir, "missing", "one.ttmesh");

        // Returned as if written before the toolkit's error for the mesh was raised.
        Assert.Throws<MeshException>(() => new List<(Mesh, string)> { (Square("one", 0), path) }.WriteTo());
    }

    [Fact]
    public void MeshBinaryRoundTripIsByteIdentical()
    {
        var bytes = MeshBinarySerializer.SerializeToBytes(Square("square"));

        var back = MeshBinaryDeserializer.DeserializeFromBytes(bytes);

        // Re-serializing the read-back mesh must give identical bytes, and the geometry is also
        // checked against a freshly built Square.
        Assert.Equal(bytes, MeshBinarySerializer.SerializeToBytes(back));
        AssertSameGeometry(Square("square"), back);
    }
}
