/*
 * Builds protobuf messages, serializes each with ToByteArray and parses the bytes back through the
 * generated Parser. Generated value equality compares the copies, and the file descriptor's import
 * list is checked as well.
 */
using FDX.Proto;
using Google.Protobuf;
using Xunit;

namespace Tests;

public class FdxProtoTests
{
    [Fact]
    public void MessagesLoadAndRoundTripThroughBytes()
    {
        var ids = new IdSetSet { Idsets = { new IdSet { Id = { "a", "b" } }, new IdSet { Id = { "c" } } } };
        Assert.Equal(ids, IdSetSet.Parser.ParseFrom(ids.ToByteArray()));

        var brep = new BrepTopologicalData
        {
            Body = ByteString.CopyFrom(1, 2, 3),
            SubEntityStyles = new SubEntitySyles(),
            DataIdToPersistentIdMap = new DataIdToPersistentIdMap(),
            SourceGeometryType = SourceGeometryTypeEnum.KSourceGeometryTypeBrepSheet,
            LinearTolerance = 0.001,
        };
        var back = BrepTopologicalData.Parser.ParseFrom(brep.ToByteArray());
        Assert.Equal(brep, back);
        // Dependencies follow the import order of the schema file, so the expected names are
        // compared as an ordered sequence.
        Assert.Equal(new[] { "subEntityStyles.proto", "subObjectPersistentIds.proto" },
            BrepReflection.Descriptor.Dependencies.Select(d => d.Name));
    }
}
