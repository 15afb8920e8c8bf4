/*
 * Tests the geometry model without IO: the factory's radius-based constructors, the factory's
 * rejection of bad input, Validate on built shapes, and value equality. Bad calls and shapes sit
 * in keyed tables whose keys drive the theories, so each row becomes its own test case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Xunit;

namespace Tests.Primitives
{
    public class PrimitivesModelTests
    {
        static readonly Point3d O = new Point3d(0, 0, 0);
        static readonly Vector3d Z = new Vector3d(0, 0, 1);
        static readonly Vector3d X = new Vector3d(1, 0, 0);

        [Fact]
        public void Factory_BuildsShapesFromRadii()
        {
            var ellipse = Factory.CreateEllipse(O, Z, 5.0, 2.0, new Vector3d(0, 3, 0));
            var arc = Factory.CreateArc(O, Z, -2.0, new Vector3d(0, 0.5, 0), 0.0, 1.0);

            // A radius of 5 along the 0,3,0 direction gives a major radius vector of 0,5,0, and a
            // minor radius of 2 over 5 gives the ratio 0.4.
            Assert.Equal(new Vector3d(0, 5, 0), ellipse.MajorRadius);
            Assert.Equal(0.4, ellipse.RadiusRatio, 12);
            // The negative radius of -2 flips the 0,0.5,0 direction, giving 0,-2,0.
            Assert.Equal(new Vector3d(0, -2, 0), arc.Radius);
            Assert.Equal(ParamRange.RangeType.Finite, arc.Range.Type);
            // The end angle of the finite range is the end value passed in, 1.0.
            Assert.Equal(1.0, arc.EndAngle());
        }

        /// <summary>
        /// Each entry breaks one rule: a zero or near-zero radius, a minor radius above the major,
        /// a non-finite coordinate, or a box whose first corner lies above its second in x.
        /// </summary>
        static readonly Dictionary<string, Action> BadFactoryCalls = new Dictionary<string, Action>
        {
            ["zero circle radius"] = () => Factory.CreateCircle(O, Z, 0.0, X),
            ["near-zero arc radius"] = () => Factory.CreateArc(O, Z, 1e-12, X, 0, 1),
            ["minor radius above major"] = () => Factory.CreateEllipse(O, Z, 2.0, 3.0, X),
            ["zero minor radius"] = () => Factory.CreateEllipticalArc(O, Z, 2.0, 0.0, X, 0, 1),
            ["NaN point"] = () => Factory.CreatePoint3d(double.NaN, 0, 0),
            ["infinite vector"] = () => Factory.CreateVector2d(double.PositiveInfinity, 0),
            ["NaN matrix entry"] = () => Factory.CreateMatrix3d(new double[4, 4] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, double.NaN, 0 }, { 0, 0, 0, 1 } }),
            ["reversed box"] = () => Factory.CreateBoundingBox3d(new Point3d(1, 0, 0), O),
        };

        /// <summary>
        /// Only the key goes into the theory data, and the test looks the delegate up by it, so
        /// each case has a plain string argument.
        /// </summary>
        public static IEnumerable<object[]> BadFactoryCallNames() => BadFactoryCalls.Keys.Select(name => new object[] { name });

        [Theory]
        [MemberData(nameof(BadFactoryCallNames))]
        public void Factory_RejectsBadData(string call)
        {
            // Each entry must fail with ValidateGeometryException in particular, not just any
            // exception.
            Assert.Throws<ValidateGeometryException>(BadFactoryCalls[call]);
        }

        [Fact]
        public void Factory_RejectsMatrixOfWrongShape()
        {
            // A 3 by 3 array is a shape error reported as ArgumentException, unlike the NaN entry
            // in a 4 by 4 array, which fails validation.
            Assert.Throws<ArgumentException>(() => Factory.CreateMatrix3d(new double[3, 3]));
        }

        /// <summary>
        /// Each shape pairs a builder with whether Validate should accept it. Rows come in pairs on
        /// either side of a limit: an elliptical cone angle of PI/2 (about 1.5708) passes while 1.6
        /// fails, and a ratio of 1 passes while 1.5 fails.
        /// </summary>
        static readonly Dictionary<string, (Func<Geometry> Make, bool Valid)> Shapes = new Dictionary<string, (Func<Geometry>, bool)>
        {
            // A direction of length 1e-3 passes while 1e-7 counts as a null direction, so the
            // zero-length tolerance lies between them.
            ["line"] = (() => new Line(O, new Vector3d(0, 0, 1e-3)), true),
            ["line, null direction"] = (() => new Line(O, new Vector3d(0, 0, 1e-7)), false),
            ["helix"] = (() => new Helix(O, Z, new Point3d(1, 0, 0), 0.0, 0.5, 0.0), true),
            ["helix, no turns"] = (() => new Helix(O, Z, new Point3d(1, 0, 0), 1.0, 0.0, 0.0), false),
            ["helix, NaN taper"] = (() => new Helix(O, Z, new Point3d(1, 0, 0), 1.0, 1.0, double.NaN), false),
            ["elliptical cone, ratio 1, angle PI/2"] = (() => new EllipticalCone(O, Z, X, 1.0, Math.PI / 2, 1.0), true),
            ["elliptical cone, tilted radius"] = (() => new EllipticalCone(O, Z, new Vector3d(1, 0, 0.01), 0.5, 0.1, 1.0), false),
            ["elliptical cone, angle above PI/2"] = (() => new EllipticalCone(O, Z, X, 0.5, 1.6, 1.0), false),
            ["elliptical cylinder"] = (() => new EllipticalCylinder(O, new Vector3d(0, 0, 7), new Vector3d(3, 0, 0), 0.25, 2.0), true),
            ["elliptical cylinder, ratio above 1"] = (() => new EllipticalCylinder(O, Z, X, 1.5, 1.0), false),
            ["elliptical cylinder, zero scale"] = (() => new EllipticalCylinder(O, Z, X, 0.5, 1e-12), false),
        };

        /// <summary>
        /// The Valid flag travels with the key, so the theory knows which outcome to assert.
        /// </summary>
        public static IEnumerable<object[]> ShapeCases() => Shapes.Select(s => new object[] { s.Key, s.Value.Valid });

        [Theory]
        [MemberData(nameof(ShapeCases))]
        public void Validate_AcceptsGoodAndRejectsBadShapes(string shape, bool valid)
        {
            var geometry = Shapes[shape].Make();

            // Record.Exception captures any throw from Validate, so the valid case can assert null
            // and the invalid case can check the exact type.
            var error = Record.Exception(geometry.Validate);

            if (valid)
                Assert.Null(error);
            else
                Assert.IsType<ValidateGeometryException>(error);
        }

        [Fact]
        public void Equality_TellsAChangedCopyApart()
        {
            // The two circles differ only in the range end, 1 against 2, so equality must include
            // the range.
            var a = new Circle(O, Z, X) { Range = new ParamRange(ParamRange.RangeType.Finite, 0, 1) };
            var otherRange = new Circle(O, Z, X) { Range = new ParamRange(ParamRange.RangeType.Finite, 0, 2) };

            Assert.NotEqual(a, otherRange);
            // Doubling the direction changes the line even though it points the same way, so
            // equality compares the vector itself.
            Assert.False(new Line(O, Z).Equals(new Line(O, Z * 2.0)));
            // A Vertex and a Point3d with equal coordinates still differ, so equality also takes
            // the type into account.
            Assert.NotEqual<Base>(new Vertex(1, 2, 3), new Point3d(1, 2, 3));
        }
    }
}
