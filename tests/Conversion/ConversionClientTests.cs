/*
 * Runs the conversion Client end to end. Each test builds a source (an in-memory mesh or body, an
 * OBJ written to the test's temporary folder, an exchange folder or a multi-source spec), converts
 * it into an "out" subfolder, and checks the target's status, path and leftover files. xUnit
 * constructs the class once per test, so each test gets its own temporary folder, and Dispose
 * deletes it recursively. Further tests cover JSON round-trips of multi-source specs,
 * circular-reference validation, a missing output folder, and cleanup on timeout and cancellation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.GeometryUtilities.BRepAPI;
using Autodesk.GeometryUtilities.ConversionAPI;
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.ConversionAPI.Properties;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Xunit;
using Mesh = Autodesk.GeometryUtilities.MeshAPI.Mesh;
using MeshFace = Autodesk.GeometryUtilities.MeshAPI.Face;
using MeshVertex = Autodesk.GeometryUtilities.PrimitivesAPI.Vertex;

namespace Tests.Conversion
{
    /// <summary>
    /// The conversion library's jobs through Client, on the translator and toolkit stand-ins.
    /// </summary>
    public class ConversionClientTests : IDisposable
    {
        /// <summary>
        /// Created once per test instance, so nothing written by one test is seen by another, and
        /// Dispose can remove everything with one call.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("conv").FullName;
        /// <summary>
        /// CreateDirectory does nothing when the folder already exists, so every read returns the
        /// same path and also guarantees the folder is there; a test that needs a missing output
        /// folder uses another path.
        /// </summary>
        private string Out => Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;

        /// <summary>
        /// Recursive, so inputs, outputs and the "out" subfolder all go with it.
        /// </summary>
        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// An OBJ file with two objects, each with its own material.
        /// </summary>
        private string TwoObjectObj(string name = "two")
        {
            // Red is diffuse 1 0 0 and Blue is 0 0 1, which StylesOfObjFile checks as channel
            // values 255 and 0.
            File.WriteAllText(Path.Combine(_dir, name + ".mtl"), "newmtl Red\nKd 1 0 0\nnewmtl Blue\nKd 0 0 1\n");
            var path = Path.Combine(_dir, name + ".obj");
            // Two objects, Left and Right, each one triangle over global 1-based indices (1-3 and
            // 4-6) with its own usemtl; mtllib names the MTL written above, so both files share
            // the base name, which also becomes the output name ("two").
            File.WriteAllText(path, $"mtllib {name}.mtl\no Left\nv 0 0 0\nv 1 0 0\nv 0 1 0\nusemtl Red\nf 1 2 3\n" +
                "o Right\nv 2 0 0\nv 3 0 0\nv 2 1 0\nusemtl Blue\nf 4 5 6\n");
            return path;
        }

        /// <summary>
        /// The ID "tri" becomes the output's base name, as checked in MeshToTtmesh.
        /// </summary>
        private static Mesh Triangle()
        {
            var mesh = new Mesh { ID = "tri", MeshColor = new Color(0, 255, 0, 255) };
            mesh.Vertices.AddRange(new[] { new MeshVertex(0, 0, 0), new MeshVertex(1, 0, 0), new MeshVertex(0, 1, 0) });
            mesh.Faces.Add(new MeshFace { Corners = new List<int> { 0, 1, 2 } });
            return mesh;
        }

        /// <summary>
        /// A fresh Client converts one spec; Single asserts exactly one target comes back, and
        /// callers cast it to FileTargetSpec or GeometryTargetSpec depending on the target format.
        /// </summary>
        private TargetSpec ConvertOne(SourceSpec source, DataFormat target)
        {
            var client = new Client(Out);
            return client.ConvertSources(new[] { new AssetConversionSpec { Source = source, TargetFormat = target } }).Single();
        }

        [Fact]
        public void MeshToTtmesh()
        {
            var target = (FileTargetSpec)ConvertOne(new GeometrySourceSpec { ID = "tri", GeometryData = Triangle() }, DataFormat.TTMESH);

            Assert.Equal(ConversionStatus.Succeeded, target.Status);
            // The output path is the source ID plus the format's suffix, inside the output folder.
            Assert.Equal(Path.Combine(Out, "tri.ttmesh"), target.Path);
            var read = new Mesh();
            // Reading the file back checks it holds the triangle's three vertices, not merely that
            // it exists.
            read.ReadFromDirectArrays(target.Path);
            Assert.Equal(3, read.Vertices.Count);
        }

        [Fact]
        public void BodyToSmb()
        {
            var body = new Body();
            // A body with a single spherical face centred at the origin.
            body.AddFace(new Sphere(new Point3d(0, 0, 0), new Vector3d(1, 0, 0), new Vector3d(0, 0, 1)), false);

            var target = (FileTargetSpec)ConvertOne(new GeometrySourceSpec { ID = "ball", GeometryData = body }, DataFormat.SMB);

            Assert.Equal(ConversionStatus.Succeeded, target.Status);
            // The SMB must read back as exactly one body.
            Assert.Single(IO.AsmFileToBRep(target.Path));
        }

        [Theory]
        [InlineData(DataFormat.OBJ, ".obj")]
        [InlineData(DataFormat.STEP, ".stp")]
        [InlineData(DataFormat.IFC, ".ifc")]
        public void ObjFileToFile(DataFormat format, string suffix)
        {
            // Only the input's base name carries over; the suffix comes from the target format,
            // for example .stp for STEP rather than the enum's name.
            var target = (FileTargetSpec)ConvertOne(new FileSourceSpec { Path = TwoObjectObj() }, format);

            // Incomplete before FileTargetSpec was given a status.
            Assert.Equal(ConversionStatus.Succeeded, target.Status);
            Assert.Equal(Path.Combine(Out, "two" + suffix), target.Path);
            Console.WriteLine("PATH=" + target.Path + " st=" + target.Status + " " + string.Join(";", Directory.GetFiles(Out)));
            // A matching path alone would not show that the translator wrote anything.
            Assert.True(File.Exists(target.Path));
        }

        [Fact]
        public void ObjFileToMesh()
        {
            // The Mesh target is reached through a .ttmesh in the output folder, which is read
            // back into memory.
            var target = (GeometryTargetSpec)ConvertOne(new FileSourceSpec { Path = TwoObjectObj() }, DataFormat.Mesh);

            Assert.Equal(ConversionStatus.Succeeded, target.Status);
            // Each OBJ object contributes one triangle, so the single returned Mesh has two faces.
            Assert.Equal(2, ((Mesh)target.GeometryData).Faces.Count);
            // The intermediate .ttmesh is removed.
            Assert.Empty(Directory.GetFiles(Out));
        }

        [Fact]
        public void ObjQuadToMeshAsTwoTriangles()
        {
            var path = Path.Combine(_dir, "quad.obj");
            // Four vertices of a 2-by-1 rectangle and one four-corner face.
            File.WriteAllText(path, "v 0 0 0\nv 2 0 0\nv 2 1 0\nv 0 1 0\nf 1 2 3 4\n");

            // Fanning from the first corner turns the 0-based quad 0,1,2,3 into the triangles
            // 0,1,2 and 0,2,3.
            var mesh = (Mesh)((GeometryTargetSpec)ConvertOne(new FileSourceSpec { Path = path }, DataFormat.Mesh)).GeometryData;

            // Before the translator fanned polygons, the .ttmesh kept the quad and only [0,1,2] came back.
            Assert.Equal(new[] { "0,1,2", "0,2,3" }, mesh.Faces.Select(f => string.Join(",", f.Corners)));
        }

        [Fact]
        public void TtmeshFileToMesh()
        {
            var path = Path.Combine(_dir, "tri.ttmesh");
            // The source is already a .ttmesh, so the Mesh target is reached from a file in that
            // format.
            Triangle().WriteTo(path);

            var target = (GeometryTargetSpec)ConvertOne(new FileSourceSpec { Path = path }, DataFormat.Mesh);

            Assert.Equal(ConversionStatus.Succeeded, target.Status);
            Assert.Equal(3, ((Mesh)target.GeometryData).Vertices.Count);
        }

        [Fact]
        public void ExchangeToObj()
        {
            // The exchange's content is taken from the folder named by the environment variable
            // below, from a file named after its ExchangeId (ex1.obj).
            var folder = Directory.CreateDirectory(Path.Combine(_dir, "exchanges")).FullName;
            File.Copy(TwoObjectObj(), Path.Combine(folder, "ex1.obj"));
            // The variable is set only for this block, and the conversion runs inside it.
            using (new EnvironmentScope(("DESIGNTRANSLATOR_EXCHANGE_FOLDER", folder)))
            {
                var exchange = new ExchangeConversionSpec
                {
                    Exchange = new Exchange { CollectionId = "col1", ExchangeId = "ex1", AccessToken = "token" },
                    TargetFormat = DataFormat.OBJ
                };

                // ExchangeConversionSpec goes into the same ConvertSources call; the output is
                // named after the ExchangeId.
                var target = (FileTargetSpec)new Client(Out).ConvertSources(new[] { exchange }).Single();

                Assert.Equal(ConversionStatus.Succeeded, target.Status);
                Assert.True(File.Exists(Path.Combine(Out, "ex1.obj")));
            }
        }

        [Fact]
        public void StylesOfObjFile()
        {
            // One style per MTL material used by the OBJ.
            var styles = new Client(Out).GetStylesInfo(new FileSourceSpec { Path = TwoObjectObj() }).ToList();

            Assert.Equal(2, styles.Count);
            // Kd 1 0 0 is read back as Red 255 and Blue 0.
            Assert.Contains(styles, s => s.DiffuseColor.Red == 255 && s.DiffuseColor.Blue == 0);
            Assert.Contains(styles, s => s.DiffuseColor.Red == 0 && s.DiffuseColor.Blue == 255);
        }

        [Fact]
        public void BodyCountOfObjFile()
        {
            // One body per OBJ object.
            Assert.Equal(2, new Client(Out).SourceBodyCount(new FileSourceSpec { Path = TwoObjectObj() }));
        }

        [Fact]
        public void BodyInfoOfObjFile()
        {
            var bodies = new Client(Out).SourceBodyInfo(new FileSourceSpec { Path = TwoObjectObj() }).ToList();

            Assert.Equal(2, bodies.Count);
            // Each body gets its own ID.
            Assert.Equal(2, bodies.Select(b => b.BodyId).Distinct().Count());
        }

        [Fact]
        public void SourceInfoOfObjFile()
        {
            var spec = new FileSourceSpec { Path = TwoObjectObj() };

            var info = new Client(Out).SourceInfo(new[] { spec }).Single();

            // The info carries the very spec instance it was given, so results can be matched to
            // inputs by reference.
            Assert.Same(spec, info.SourceSpec);
            Assert.Equal(2, info.BodyInfo.Count());
            Assert.Equal(2, info.StyleInfo.Count());
        }

        [Fact]
        public void MultiSourceWithPropertiesWrittenAndReadBack()
        {
            var multi = new MultiSourceSpec { ID = "root", LengthUnits = UnitType.MilliMeter };
            // The property is defined once on the root under ID p1; the instance below refers to
            // it by that ID only.
            multi.Properties.Add(new PropertySingle("p1", "Material", new ValueString("steel")));
            // part.ttmesh is never opened, since the spec is only written and read back, not
            // converted.
            var instance = new InstanceSpec { ID = "i1", InstanceOf = new FileSourceSpec { ID = "f1", Path = "part.ttmesh" } };
            instance.Properties.Add("p1");
            multi.Sources.Add(instance);
            var path = Path.Combine(_dir, "multi.json");

            SourceSpecUtil.WriteToJsonFile(multi, path, "tests");
            // Threw ReadOnlyPropertyException while the loader set Label through its setter.
            var read = SourceSpecUtil.ReadFromJsonFile(path);

            Assert.Equal(UnitType.MilliMeter, read.LengthUnits);
            // The label is restored from the JSON, not just the ID.
            Assert.Equal("Material", read.Properties["p1"].Label);
            var readInstance = Assert.IsType<InstanceSpec>(read.Sources.Single());
            Assert.Equal("part.ttmesh", ((FileSourceSpec)readInstance.InstanceOf).Path);
            // The instance still holds its reference as the ID string "p1".
            Assert.Equal(new[] { "p1" }, readInstance.Properties);
        }

        [Fact]
        public void TimePropertyWrittenUnderOneCultureReadsBackWholeUnderAnother()
        {
            // AddTicks adds 0.1234567 s, so the round trip must keep all seven sub-second digits,
            // not whole seconds only.
            var time = new DateTime(2026, 12, 18, 10, 20, 30, DateTimeKind.Utc).AddTicks(1234567);
            var multi = new MultiSourceSpec { ID = "root", LengthUnits = UnitType.MilliMeter };
            multi.Properties.Add(new PropertySingle("t", "Made", new ValueTime(time)));
            multi.Sources.Add(new InstanceSpec { ID = "i1", InstanceOf = new FileSourceSpec { ID = "f1", Path = "part.ttmesh" } });
            var path = Path.Combine(_dir, "timed.json");
            // Kept so the finally block can restore the thread's culture for later tests on this
            // thread.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Writing under de-DE and reading under en-US makes any culture-dependent date
                // text fail to parse back.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                SourceSpecUtil.WriteToJsonFile(multi, path, "tests");
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                var read = ((ValueTime)((PropertySingle)SourceSpecUtil.ReadFromJsonFile(path).Properties["t"]).Value).Value;

                // Was written as "18.12.2026 10:20:30", which en-US does not parse: the value stayed unset.
                Assert.Equal(time, read);
                // DateTime equality compares ticks only, so Kind needs its own check.
                Assert.Equal(DateTimeKind.Utc, read.Kind);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MultiSourceWithAnInstanceOfAnInstanceWrittenAndReadBack()
        {
            var multi = new MultiSourceSpec { ID = "root", LengthUnits = UnitType.MilliMeter };
            var inner = new InstanceSpec { ID = "i1", InstanceOf = new FileSourceSpec { ID = "f1", Path = "part.ttmesh" } };
            multi.Sources.Add(inner);
            // i2 points at i1, which is also a direct child of the root, so the writer reaches i1
            // twice.
            multi.Sources.Add(new InstanceSpec { ID = "i2", InstanceOf = inner });
            var path = Path.Combine(_dir, "nested.json");

            SourceSpecUtil.WriteToJsonFile(multi, path);
            // i1 was written twice, once after the root, so the root was no longer last.
            var read = SourceSpecUtil.ReadFromJsonFile(path);

            Assert.Equal("root", read.ID);
            // Same checks that the reader resolves both uses to one i1 object rather than two
            // copies.
            Assert.Same(read.Sources[0], ((InstanceSpec)read.Sources[1]).InstanceOf);
        }

        [Fact]
        public void InstancesSharingAMultiSourceAreNotCircularButAMultiSourceInsideItselfIs()
        {
            var client = new Client(Out);
            // A diamond: top holds a, a points at middle, middle's b and c both point at shared,
            // and shared's d points at part; d is reached twice without any cycle.
            var part = new FileSourceSpec { ID = "f", Path = Path.Combine(_dir, "part.ttmesh") };
            // Gives the part's path an existing file; only Validate runs, so the empty content is
            // never converted.
            File.WriteAllText(part.Path, "");
            var shared = new MultiSourceSpec { ID = "shared" };
            shared.Sources.Add(new InstanceSpec { ID = "d", InstanceOf = part });
            var middle = new MultiSourceSpec { ID = "middle" };
            middle.Sources.Add(new InstanceSpec { ID = "b", InstanceOf = shared });
            middle.Sources.Add(new InstanceSpec { ID = "c", InstanceOf = shared });
            var top = new MultiSourceSpec { ID = "top", LengthUnits = UnitType.MilliMeter };
            top.Sources.Add(new InstanceSpec { ID = "a", InstanceOf = middle });

            // "d" is reached through "b" and through "c"; it was reported as circular.
            client.Validate(new[] { new AssetConversionSpec { Source = top, TargetFormat = DataFormat.OBJ } });

            var loop = new MultiSourceSpec { ID = "loop" };
            // loop contains an instance of itself, a cycle of length one, reached from outer
            // through e.
            loop.Sources.Add(new InstanceSpec { ID = "self", InstanceOf = loop });
            var outer = new MultiSourceSpec { ID = "outer", LengthUnits = UnitType.MilliMeter };
            outer.Sources.Add(new InstanceSpec { ID = "e", InstanceOf = loop });
            Assert.Throws<CircularReferenceException>(() => client.Validate(new[] { new AssetConversionSpec { Source = outer, TargetFormat = DataFormat.OBJ } }));
        }

        [Fact]
        public void MissingOutputDirectoryIsRefused()
        {
            // Unlike Out, this path is never created, so the client's output folder does not exist
            // and ConvertSources throws.
            var client = new Client(Path.Combine(_dir, "missing"));
            var spec = new AssetConversionSpec { Source = new FileSourceSpec { Path = TwoObjectObj() }, TargetFormat = DataFormat.OBJ };

            Assert.Throws<OutputDirectoryException>(() => client.ConvertSources(new[] { spec }));
        }

        [Theory]
        [InlineData("mesh", DataFormat.TTMESH, DataFormat.OBJ, "tri.ttmesh")]
        [InlineData("body", DataFormat.SMB, DataFormat.OBJ, "ball.smb")]
        [InlineData("obj", DataFormat.TTMESH, DataFormat.Mesh, "two.ttmesh")]
        public void AnOutputIsNotTakenForTheIntermediateFileOfAnotherConversion(string source, DataFormat first, DataFormat second, string output)
        {
            // Builds a new source for each spec, so the two conversions share only the output
            // folder and base name.
            SourceSpec Source()
            {
                if (source == "obj")
                    return new FileSourceSpec { Path = TwoObjectObj() };
                if (source == "mesh")
                    return new GeometrySourceSpec { ID = "tri", GeometryData = Triangle() };
                var body = new Body();
                body.AddFace(new Sphere(new Point3d(0, 0, 0), new Vector3d(1, 0, 0), new Vector3d(0, 0, 1)), false);
                return new GeometrySourceSpec { ID = "ball", GeometryData = body };
            }

            // Both specs go in one call: the first writes tri.ttmesh, ball.smb or two.ttmesh, and
            // the second needs an intermediate file with exactly that name in the same folder, for
            // example two.ttmesh before reading the OBJ into a Mesh.
            new Client(Out).ConvertSources(new[] { first, second }.Select(format => new AssetConversionSpec { Source = Source(), TargetFormat = format }).ToList());

            // The second conversion wrote its intermediate file over the first one's output, then deleted it.
            Assert.True(File.Exists(Path.Combine(Out, output)));
        }

        [Fact]
        public void AFailedConversionLeavesNoWatcherToDeleteOutputsOnALaterCancel()
        {
            var client = new Client(Out);
            // The cast reaches FullContext's test switches and timeout settings.
            var context = (FullContext)client.Context;
            // The translator hangs and is stopped at its timeout, which fails the conversion.
            context.TranslationCancellationTesting = true;
            // With a timeout of 1 and zero retries, the first timeout ends the conversion.
            context.TranslatorFileTimeoutPeriod = 1;
            context.TranslatorFileRetryCount = 0;
            // A fresh token source, so the later Cancel reaches anything this conversion left
            // registered on it.
            context.CancellationTokenSource = new CancellationTokenSource();
            var earlier = Path.Combine(Out, "two.obj");
            // Same name the OBJ target uses, standing for output from an earlier run that a
            // leftover cleanup would delete.
            File.WriteAllText(earlier, "an earlier output");
            var spec = new AssetConversionSpec { Source = new FileSourceSpec { Path = TwoObjectObj() }, TargetFormat = DataFormat.OBJ };

            Assert.Throws<GeometryConversionException>(() => client.ConvertSources(new[] { spec }));
            // Cancels only after the failure, then waits half a second so anything still
            // registered on the token has time to act before the check.
            context.CancellationTokenSource.Cancel();
            Thread.Sleep(500);

            Assert.True(File.Exists(earlier));
        }

        [Fact]
        public void CancelledConversionRemovesItsOutput()
        {
            var client = new Client(Out);
            var context = (FullContext)client.Context;
            context.TranslationCancellationTesting = true;
            context.CancellationTokenSource = new CancellationTokenSource();
            var partial = Path.Combine(Out, "two.stp");
            // A pre-existing file with the STEP target's name, so the test can see whether the
            // cleanup after cancellation removes it.
            File.WriteAllText(partial, "partial output");
            var spec = new AssetConversionSpec { Source = new FileSourceSpec { Path = TwoObjectObj() }, TargetFormat = DataFormat.STEP };

            // Runs on a pool thread so this thread can cancel while the translator is running.
            var run = Task.Run(() => client.ConvertSources(new[] { spec }));
            // Cancelled once the translator runs; it shows up a moment before ProcessManager tracks it.
            Assert.True(SpinWait.SpinUntil(() => ServiceProcess.HasChildProcess(Environment.ProcessId), 10000));
            // The extra pause gives tracking time to catch up with the child process; cancelling
            // too early could miss it.
            Thread.Sleep(300);
            context.CancellationTokenSource.Cancel();

            // WaitAsync bounds the wait at 60 seconds, and GetResult rethrows the task's exception
            // directly rather than wrapped in AggregateException.
            Assert.Throws<GeometryConversionException>(() => run.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult());
            // The cleanup globbed "two*.STEP" (the enum's name), not the suffix.
            Assert.True(SpinWait.SpinUntil(() => !File.Exists(partial), 5000));
        }
    }
}
