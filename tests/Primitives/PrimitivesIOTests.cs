/*
 * Round-trips geometry primitives through the JSON IO layer. Every named primitive is run under
 * both JSON format specifications and both schema versions. Each case writes the value with its
 * type id, reads it back through the object factory, and checks the id, its schema suffix and
 * value equality. A geometry container with curves, surfaces, points and binary references is
 * round-tripped as well. The change-set reader is checked to refuse an unknown version and to wrap
 * missing content. Format and schema are global, so each test instance captures them at
 * construction and Dispose puts them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;
using Xunit;
using DX = Autodesk.GeometryUtilities.PrimitivesAPI.DX;
using IOBase = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components.Base;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.ObjectFactory;

namespace Tests.Primitives
{
    /// <summary>
    /// The JSON layer reads the format and schema from global settings, so these tests restore
    /// the settings.
    /// </summary>
    public class PrimitivesIOTests : IDisposable
    {
        /// <summary>
        /// Negative and fractional components in these shared values make a dropped sign or a
        /// rounded field show up in the equality checks.
        /// </summary>
        static readonly Point3d C = new Point3d(1.5, -2.0, 3.25);
        static readonly Vector3d Z = new Vector3d(0, 0, 1);
        static readonly Vector3d X2 = new Vector3d(2, 0, 0);
        /// <summary>
        /// A finite range from 0.25 to 1.5, given to curves and surfaces so that each one
        /// round-trips a range.
        /// </summary>
        static readonly ParamRange Arc = new ParamRange(ParamRange.RangeType.Finite, 0.25, 1.5);

        /// <summary>
        /// Entries are builders called once per test case, and the keys both name the cases and
        /// select the builder. The B-spline entries have matching sizes: degree 2 with three
        /// control points takes 3 + 2 + 1 = 6 knots, and the degree-1 surface takes 2 + 1 + 1 = 4
        /// knots per direction for its 2 by 2 grid of four points.
        /// </summary>
        static readonly Dictionary<string, Func<Base>> Primitives = new Dictionary<string, Func<Base>>
        {
            ["Line"] = () => new Line(C, new Vector3d(0, 3, 4)) { Range = Arc },
            ["Circle"] = () => Factory.CreateArc(C, Z, X2, 0.5, 2.0),
            ["Ellipse"] = () => new Ellipse(C, Z, X2, 0.5) { Range = Arc },
            ["BCurve"] = () => new BCurve
            {
                Degree = 2, Range = Arc, Knots = { 0, 0, 0, 1, 1, 1 },
                ControlPoints = { new Point3d(0, 0, 0), new Point3d(1, 2, 0), new Point3d(3, 0, 1) }, Weights = { 1, 0.5, 1 },
                UserRange = true,
            },
            ["CompositeCurve"] = () => new CompositeCurve { Curves = { new Line(C, Z), new Circle(C, Z, X2) } },
            ["Polyline"] = () => new Polyline { Closed = true, Points = { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0) } },
            ["Helix"] = () => new Helix(C, Z, new Point3d(3, 0, 0), 0.5, 4.0, 0.1) { Range = Arc },
            ["Point"] = () => new Point(C),
            ["Plane"] = () => new Plane(C, Z, X2) { URange = Arc },
            ["Cone"] = () => new Cone(C, Z, X2, 0.3, 2.0) { VRange = Arc },
            ["Cylinder"] = () => new Cylinder(C, Z, X2, 2.0) { URange = Arc },
            ["Sphere"] = () => new Sphere(C, X2, Z),
            ["Torus"] = () => new Torus(C, Z, 5.0, 1.0, X2, true),
            ["EllipticalCone"] = () => new EllipticalCone(C, Z, X2, 0.5, 0.3, 2.0) { URange = Arc },
            ["EllipticalCylinder"] = () => new EllipticalCylinder(C, Z, X2, 0.5, 2.0) { VRange = Arc },
            ["BSurface"] = () => new BSurface
            {
                UDegree = 1, VDegree = 1, UKnots = { 0, 0, 1, 1 }, VKnots = { 0, 0, 1, 1 },
                ControlPoints = { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 1, 0), new Point3d(1, 1, 1) },
                Weights = { 1, 2, 1, 1 }, URange = Arc, UserURange = true,
            },
            ["BoundingBox3d"] = () => new BoundingBox3d(new Point3d(-1, -2, -3), C),
            ["Matrix3d"] = () => { var m = Matrix3d.Identity; m[0, 3] = 7; m[2, 1] = -0.5; return m; },
            ["ParamRange"] = () => Arc,
            ["Point3d"] = () => C,
            ["Vector3d"] = () => X2,
        };

        /// <summary>
        /// xUnit creates the class anew for each test, so these initializers capture the settings
        /// as they stand before the test changes them.
        /// </summary>
        readonly JSONFormatSpecification _format = DefaultJSONFormatSpec;
        readonly SchemaVersion _schema = DXTypes.Schema;

        public void Dispose()
        {
            // Restoring both settings keeps one test's format or schema from leaking into the
            // next, and tests in this assembly run one at a time.
            DefaultJSONFormatSpec = _format;
            DXTypes.Schema = _schema;
        }

        /// <summary>
        /// The cross product gives 21 primitives × 2 formats × 2 schemas = 84 cases.
        /// </summary>
        public static IEnumerable<object[]> Cases() =>
            from name in Primitives.Keys
            from format in new[] { JSONFormatSpecification.ChangeSet, JSONFormatSpecification.APSJSON }
            from schema in new[] { SchemaVersion.V1, SchemaVersion.V2 }
            select new object[] { name, format, schema };

        /// <summary>
        /// Writes the primitive through the IO class ObjectFactory picks, with its type id, and
        /// reads it back through the factory from that id.
        /// </summary>
        static Base RoundTrip(Base data, out JObject json)
        {
            // The IO object's JSON is turned into text and parsed again, so the read starts from
            // plain JSON rather than from the writer's own object.
            json = JObject.Parse(data.ToIOObject().ToJSON(true).ToString());
            // The factory picks the IO class from the type id stored in the JSON, and Data unwraps
            // the primitive.
            return json.FromObjectTypeId<IOBase>().Data;
        }

        [Theory]
        [MemberData(nameof(Cases))]
        public void Primitive_RoundTripsThroughObjectFactory(string name, JSONFormatSpecification format, SchemaVersion schema)
        {
            // Both settings are set before the primitive is built and written, because the JSON
            // layer reads them from global state.
            DefaultJSONFormatSpec = format;
            DXTypes.Schema = schema;
            var original = Primitives[name]();

            var read = RoundTrip(original, out var json);

            // The id written to the JSON must be the one the IO object reports, and its suffix
            // names the schema, for example 2.0.0 under V2.
            Assert.Equal(original.ToIOObject().TypeId.FullId, (string)json[TypeIds.TypeIdKey]);
            Assert.EndsWith(schema == SchemaVersion.V1 ? "1.0.0" : "2.0.0", (string)json[TypeIds.TypeIdKey]);
            // Equal checks value equality, while NotSame requires the read to build a new object
            // rather than hand back the original.
            Assert.Equal(original, read);
            Assert.NotSame(original, read);
        }

        [Theory]
        [InlineData(SchemaVersion.V1)]
        [InlineData(SchemaVersion.V2)]
        public void GeometryContainer_RoundTripsCurveSurfaceAndBinaryReferences(SchemaVersion schema)
        {
            // Only the schema is set here, and the format stays at its current global value.
            DXTypes.Schema = schema;
            var container = new DX.GeometryContainer();
            container.Curves.Add(new Line(C, Z));
            container.Surfaces.Add(new Cone(C, Z, X2, 0.3, 2.0));
            container.Points.Add(new Point(C));
            // The BRep and the mesh carry only binary reference components, so the test checks
            // that id, revision, start and end survive alongside the inline geometry.
            container.BReps.Add(new DX.BRep { ReferenceComp = new DX.BinaryReferenceComponent { Id = "brep-1", Revision = "r2", Start = 16, End = 4096 } });
            container.Meshes.Add(new DX.Mesh { ReferenceComp = new DX.BinaryReferenceComponent { Id = "mesh-1", Revision = "r1", Start = 0, End = 77 } });

            // This path writes the whole container and reads it back through the design-layer
            // container class from the JSON text, not through the object factory.
            var json = container.ToIOObject().ToJSON(false).ToString();
            var read = new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.GeometryContainer(json).Data;

            Assert.Equal(container, read);
            Assert.Equal("brep-1", read.BReps.Single().ReferenceComp.Id);
            Assert.Equal(4096, read.BReps.Single().ReferenceComp.End);
        }

        [Fact]
        public void ChangeSetReader_RejectsUnknownVersionAndWrapsBadContent()
        {
            // The change-set form is requested explicitly here, independent of the global format
            // setting.
            var json = new Line(C, Z).ToIOObject().ToJSON(JSONFormatSpecification.ChangeSet, false);

            // The reader is given version 3.0.0, which it does not accept, and reports that as
            // JSONVersionException.
            Assert.Throws<JSONVersionException>(() => new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry.Line("3.0.0", json));
            // Removing the entry keyed by the Point3d type id leaves the line without its point,
            // which the reader reports as JSONParseException.
            json.Remove(DXTypes.Ids.Point3d.FullId);
            Assert.Throws<JSONParseException>(() => new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry.Line("2.0.0", json));
        }
    }
}
