using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON
{
    /// <summary>
    /// Identifies a type in our system in a way that can roundtrip through JSON.
    /// Type ids are normally of the form:  [prefix]:[namespace].[typename]
    /// where [namespace] further qualifies the full typename.
    /// </summary>
    public class TypeId : IEquatable<TypeId>, IComparable, IComparable<TypeId>
    {
        /// <summary>
        /// Create a type id
        /// </summary>
        /// <param name="typeId"></param>
        public TypeId(string typeId)
        {
            // Whitespace-only input is rejected too, with ArgumentNullException rather than
            // ArgumentException, so callers catching either type see the same failure for "" and "
            // ".
            if (string.IsNullOrWhiteSpace(typeId))
                throw new ArgumentNullException(nameof(typeId));

            // The prefix match is case-sensitive, so "Array<Float64>" is not unwrapped and its
            // whole text becomes the type. After unwrapping, only the element type is kept and the
            // array form is lost. FullArrayId can rebuild it.
            if (typeId.StartsWith("array<"))
            {
                // s is always 5 here, because the prefix guarantees a '<'. Only a missing '>' can
                // trigger the throw below.
                int s = typeId.IndexOf('<');
                // e is the first '>', so the element text ends there and anything after it is
                // dropped. For example, "array<Float64>" gives "Float64", and "array<a>b" gives
                // "a".
                int e = typeId.IndexOf('>');

                if (s == -1 || e == -1)
                    throw new ArgumentException("Badly formed array type string.");

                typeId = typeId.Substring(s + 1, e - s - 1);
            }

            // The version is split off only when there is exactly one '-'.
            // "autodesk.math:point3d-2.0.0" gives Type "autodesk.math:point3d" and Version
            // "2.0.0". "Float64" has no '-', and "a-b-c" has two, so in both cases the whole text
            // stays in Type and Version is empty.
            string[] tokens = typeId.Split('-');
            // Type always holds the full text when there is no single split, so it is never null
            // or empty after the guard above.
            Type = (tokens.Length == 2) ? tokens[0] : typeId;
            // An empty Version means "no version", and FullId then omits the '-' separator.
            Version = (tokens.Length == 2) ? tokens[1] : string.Empty;
        }

        /// <summary>
        /// Create a type ID from a pre-split type string.
        /// </summary>
        /// <param name="typeSpec">String portion before the '-' (i.e. "autodesk.design:components.unit")</param>
        /// <param name="version">Version</param>
        public TypeId(string typeSpec, string version)
        {
            // This constructor does no array unwrapping or '-' splitting, so typeSpec is stored as
            // given. A '-' inside it will survive into Type.
            if (string.IsNullOrWhiteSpace(typeSpec))
                throw new ArgumentNullException(nameof(typeSpec));

            // Type is taken verbatim, so two ids built from "x-1" through the two constructors can
            // differ in Type and compare unequal.
            Type = typeSpec;
            // A null or whitespace version is normalised to empty, so FullId never ends in a bare
            // '-'.
            Version = string.IsNullOrWhiteSpace(version) ? string.Empty : version;
        }

        // Defaults to stripping array denotation, separating the type from the version
        // if present.

        /// <summary>
        /// The type for this type ID.
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// The version of this type ID.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// The full type ID string (TypeSpec-Version).
        /// </summary>
        public string FullId
        {
            // Version decides the form: with a version, "autodesk.math:point3d" + "-" + "2.0.0";
            // without one, just the Type. The constructors never leave Type null, so the ?? ""
            // fallback is not reached through them.
            get => !string.IsNullOrEmpty(Version) ? Type + "-" + Version : Type ?? "";
        }

        /// <summary>
        /// The full type ID string as an array definition (array&lt;TypeSpec-Version&gt;).
        /// </summary>
        public string FullArrayId
        {
            // This wraps the versioned FullId, for example "array<Float64>" or
            // "array<autodesk.math:point3d-2.0.0>". It matches what the first constructor unwraps,
            // so the id round-trips apart from the array marker.
            get => "array<" + FullId + ">";
        }

        /// <inheritdoc/>
        public override string ToString() => Type;

        /// <inheritdoc/>
        public bool Equals(TypeId other)
        {
            // A null argument is never equal, which lets the operators and Equals(object) pass a
            // failed cast straight through.
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Equality uses Type alone with an ordinal, case-sensitive comparison, and ignores
            // Version. "autodesk.math:point3d-1.0.0" equals "autodesk.math:point3d-2.0.0", so V1
            // and V2 ids for the same type match each other.
            return Type == other.Type;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) => Equals(obj as TypeId);

        /// <inheritdoc/>
        public int CompareTo(TypeId other)
        {
            // Unlike Equals, a null argument throws instead of returning a result. This also
            // applies to CompareTo(object) given a non-TypeId.
            if (other is null)
                throw new ArgumentNullException(nameof(other));

            if (ReferenceEquals(this, other))
                return 0;

            // string.CompareTo compares with the current culture, while Equals compares ordinally.
            // Sort order and equality therefore use different rules, and Version has no effect on
            // either.
            return Type.CompareTo(other.Type);
        }

        /// <inheritdoc/>
        public int CompareTo(object obj) => CompareTo(obj as TypeId);

        /// <inheritdoc/>
        public override int GetHashCode() => Type.GetHashCode();

        /// <summary>Tests for TypeId object equality </summary>
        public static bool operator ==(TypeId left, TypeId right)
        {
            // Two null ids are equal. A null left side with a non-null right side is not.
            if (left is null)
                return right is null;

            // Equals handles case of null on right side.
            return left.Equals(right);
        }
        /// <summary>Tests for TypeId object equality </summary>
        public static bool operator !=(TypeId left, TypeId right) => !(left == right);

        /// <summary>Tests for string == TypeId </summary>
        public static bool operator ==(TypeId left, string right)
        {
            // Overloads are ambiguous, so explicitly cast string to TypeId
            return (left is null) ? right is null : !string.IsNullOrWhiteSpace(right) && left.Equals(new TypeId(right));
        }
        /// <summary>Tests for TypeId != string </summary>
        public static bool operator !=(TypeId left, string right) => !(left == right);
    }

    /// <summary>
    /// List of TypeIds pertinent to our system.
    /// Resolving them is problematic - handle it here as an abstract
    /// base class with implementations keyed off of SupportedVersions.
    /// </summary>
    public abstract class TypeIds
    {
        #region COMMON

        /// <summary>
        /// Produces a string that encodes for an array of a particular element type.
        /// </summary>
        /// <param name="typeStr">Type of each element in the JSON array being created.</param>
        /// <returns>"array&lt;" + typeStr + "&gt;"</returns>
        public static string ArrayType(string typeStr) => "array<" + typeStr + ">";

        /// <summary>
        /// Gets the type ID key to use in JSON file.
        /// </summary>
        public static string TypeIdKey
        {
            get
            {
                // The key follows the global default format, not the format of the object being
                // written. Changing ObjectFactory.DefaultJSONFormatSpec between writing and
                // reading changes which key is expected.
                switch (ObjectFactory.DefaultJSONFormatSpec)
                {
                    // The ChangeSet format uses the key without '$'.
                    case ObjectFactory.JSONFormatSpecification.ChangeSet:
                        return "typeid";
                    // Every other format, including any added later, falls back to "$typeid".
                    default:
                        return "$typeid";
                }
            }
        }
        #endregion

        /// <summary>
        /// The APS service returns this type.
        /// </summary>
        public abstract TypeId AdskPlatformChangeset { get; }

        /// <summary>
        /// Base component
        /// </summary>
        public abstract TypeId BaseComponent { get; }

        /// <summary>
        /// B-curve
        /// </summary>
        public abstract TypeId BCurve { get; }

        /// <summary>
        /// B-surface.
        /// </summary>
        public abstract TypeId BSurface { get; }

        /// <summary>
        /// Binary reference component, used for specifying external binary files.
        /// </summary>
        public abstract TypeId BinaryReferenceComponent { get; }

        /// <summary>
        /// Boolean value
        /// </summary>
        public abstract TypeId Bool { get; }

        /// <summary>
        /// The 3d bounding box
        /// </summary>
        public abstract TypeId BoundingBox3d { get; }

        /// <summary>
        /// BRep.
        /// </summary>
        public abstract TypeId BRep { get; }

        /// <summary>
        /// Circle.
        /// </summary>
        public abstract TypeId Circle { get; }

        /// <summary>
        /// Composite curve
        /// </summary>
        public abstract TypeId CompositeCurve { get; }

        /// <summary>
        /// Cone.
        /// </summary>
        public abstract TypeId Cone { get; }

        /// <summary>
        /// General curve.
        /// </summary>
        public abstract TypeId Curve { get; }

        /// <summary>
        /// CurveSet.
        /// </summary>
        public abstract TypeId CurveSet { get; }


        /// <summary>
        /// Cylinder.
        /// </summary>
        public abstract TypeId Cylinder { get; }

        /// <summary>
        /// Point.
        /// </summary>
        public abstract TypeId DesignPoint { get; }

        /// <summary>
        /// Ellipse
        /// </summary>
        public abstract TypeId Ellipse { get; }

        /// <summary>
        /// ElipticalCone.
        /// </summary>
        public abstract TypeId EllipticalCone { get; }

        /// <summary>
        /// ElipticalCylinder.
        /// </summary>
        public abstract TypeId EllipticalCylinder { get; }

        /// <summary>
        /// A host that has been published to ACC
        /// </summary>
        public abstract TypeId FdxAccHost { get; }

        /// <summary>
        /// An exchange container
        /// </summary>
        public abstract TypeId FdxExchangeContainer { get; }

        /// <summary>
        /// Floating-point double
        /// </summary>
        public abstract TypeId Float64 { get; }

        /// <summary>
        /// A basic, fully instantiated geometry object -
        /// identifier must resolve to geometry with no serialized parameters.
        /// </summary>
        public abstract TypeId Geometry { get; }

        /// <summary>
        /// An asset composed of geometries.
        /// </summary>
        public abstract TypeId GeometryAsset { get; }

        /// <summary>
        /// Geometry component
        /// </summary>
        public abstract TypeId GeometryComponent { get; }

        /// <summary>
        /// GeometityContainer
        /// </summary>
        public abstract TypeId GeometryContainer { get; }

        /// <summary>
        /// A container for geometry content on the ACC platform.
        /// NOTE: Used for no longer supported geometry leaf
        /// and GeometryReference.
        /// </summary>
        public abstract TypeId GeometryData { get; }

        /// <summary>
        /// Helix.
        /// </summary>
        public abstract TypeId Helix { get; }

        /// <summary>
        /// Line.
        /// </summary>
        public abstract TypeId Line { get; }

        /// <summary>
        /// A 4x4 transformation matrix
        /// </summary>
        public abstract TypeId Matrix3d { get; }

        /// <summary>
        /// Mesh.
        /// </summary>
        public abstract TypeId Mesh { get; }

        /// <summary>
        /// The parameter range of a geometry
        /// </summary>
        public abstract TypeId ParamRange { get; }

        /// <summary>
        /// The type of the range
        /// </summary>
        public abstract TypeId ParamRangeType { get; }

        /// <summary>
        /// Plane.
        /// </summary>
        public abstract TypeId Plane { get; }

        /// <summary>
        /// The base type for Point2d/Point3D geometry
        /// </summary>
        public abstract TypeId Point { get; }

        /// <summary>
        /// Represents a point in a 2d space as the PrimitaivesAPI uses
        /// </summary>
        public abstract TypeId Point2d { get; }

        /// <summary>
        /// Represents a point in a 3d space as the PrimitaivesAPI uses
        /// </summary>
        public abstract TypeId Point3d { get; }

        /// <summary>
        /// Polyline
        /// </summary>
        public abstract TypeId Polyline { get; }

        /// <summary>
        /// Sphere
        /// </summary>
        public abstract TypeId Sphere { get; }

        /// <summary>
        /// String.
        /// </summary>
        public abstract TypeId String { get; }

        /// <summary>
        /// Surface
        /// </summary>
        public abstract TypeId Surface { get; }

        /// <summary>
        /// Torus
        /// </summary>
        public abstract TypeId Torus { get; }

        /// <summary>
        /// A Transformation component
        /// </summary>
        public abstract TypeId TransformationComponent { get; }

        /// <summary>
        /// Unsigned 32 bit integer
        /// </summary>
        public abstract TypeId Uint32 { get; }

        /// <summary>
        /// Centimeters
        /// </summary>
        public abstract TypeId UnitCentimeters { get; }

        /// <summary>
        /// Unit component.
        /// </summary>
        public abstract TypeId UnitComponent { get; }

        /// <summary>
        /// Radians.
        /// </summary>
        public abstract TypeId UnitRadians { get; }

        /// <summary>
        /// Vector2d.
        /// </summary>
        public abstract TypeId Vector2d { get; }

        /// <summary>
        /// Vector3d.
        /// </summary>
        public abstract TypeId Vector3d { get; }
    }

    /// <summary>
    /// TypeIds that are compatible with legacy (v1) standard,
    /// used in Fusion Design Transmittal File Format.
    /// </summary>
    public class TypeIdsV1 : TypeIds
    {
        /// <inheritdoc/>
        public override TypeId AdskPlatformChangeset => new TypeId("autodesk.data:adskPlatformChangeset-1.0.0");

        /// <inheritdoc/>
        public override TypeId BaseComponent => new TypeId("autodesk.design:components.base-1.0.0");

        /// <inheritdoc/>
        public override TypeId BCurve => new TypeId("autodesk.geometry.curve:bcurve-1.0.0");

        /// <inheritdoc/>
        public override TypeId BSurface => new TypeId("autodesk.geometry.surface:bsurface-1.0.0");

        /// <inheritdoc/>
        public override TypeId BinaryReferenceComponent => new TypeId("autodesk.data:binary.reference.component-1.0.0");

        /// <inheritdoc/>
        public override TypeId Bool => new TypeId("Bool");

        /// <inheritdoc/>
        public override TypeId BoundingBox3d => new TypeId("autodesk.geometry:boundingbox3d-1.0.0");

        /// <inheritdoc/>
        public override TypeId BRep => new TypeId("autodesk.design:geometry.brep-1.0.0");

        /// <inheritdoc/>
        public override TypeId Circle => new TypeId("autodesk.geometry.curve:circle-1.0.0");

        /// <inheritdoc/>
        public override TypeId CompositeCurve => new TypeId("autodesk.geometry.curve:compositecurve-1.0.0");

        /// <inheritdoc/>
        public override TypeId Cone => new TypeId("autodesk.geometry.surface:cone-1.0.0");

        /// <inheritdoc/>
        public override TypeId Curve => new TypeId("autodesk.geometry.curve:curve-1.0.0");

        /// <inheritdoc/>
        public override TypeId CurveSet => new TypeId("autodesk.design:geometry.curveset-1.0.0");

        /// <inheritdoc/>
        public override TypeId Cylinder => new TypeId("autodesk.geometry.surface:cylinder-1.0.0");

        /// <inheritdoc/>
        public override TypeId DesignPoint => new TypeId("autodesk.design:geometry.point-1.0.0");

        /// <inheritdoc/>
        public override TypeId Ellipse => new TypeId("autodesk.geometry.curve:ellipse-1.0.0");

        /// <inheritdoc/>
        public override TypeId EllipticalCone => new TypeId("autodesk.geometry.surface:ellipticalcone-1.0.0");

        /// <inheritdoc/>
        public override TypeId EllipticalCylinder => new TypeId("autodesk.geometry.surface:ellipticalcylinder-1.0.0");

        /// <inheritdoc/>
        public override TypeId FdxAccHost => new TypeId("autodesk.fdx:host.acc-1.0.0");

        /// <inheritdoc/>
        public override TypeId FdxExchangeContainer => new TypeId("autodesk.fdx:space.exchangecontainer-1.0.0");

        /// <inheritdoc/>
        public override TypeId Float64 => new TypeId("Float64");

        /// <inheritdoc/>
        public override TypeId Geometry => new TypeId("autodesk.geometry:geometry-1.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryAsset => new TypeId("autodesk.design:assets.geometry-1.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryComponent => new TypeId("autodesk.design:components.geometry-1.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryContainer => new TypeId("autodesk.design:geometry.geometrycontainer-1.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryData => new TypeId("autodesk.design:geometry.geometryData-1.0.0");

        /// <inheritdoc/>
        public override TypeId Helix => new TypeId("autodesk.geometry.curve:helix-1.0.0");

        /// <inheritdoc/>
        public override TypeId Line => new TypeId("autodesk.geometry.curve:line-1.0.0");

        /// <inheritdoc/>
        public override TypeId Matrix3d => new TypeId("autodesk.math:matrix44d-1.0.0");

        /// <inheritdoc/>
        public override TypeId Mesh => new TypeId("autodesk.design:geometry.tritonmesh-1.0.0");

        /// <inheritdoc/>
        public override TypeId ParamRange => new TypeId("autodesk.geometry:paramrange-1.0.0");

        /// <inheritdoc/>
        public override TypeId ParamRangeType => new TypeId("unused");

        /// <inheritdoc/>
        public override TypeId Plane => new TypeId("autodesk.geometry.surface:plane-1.0.0");

        /// <inheritdoc/>
        public override TypeId Point => new TypeId("autodesk.geometry:point-1.0.0");

        /// <inheritdoc/>
        public override TypeId Point2d => new TypeId("autodesk.math:point2d-1.0.0");

        /// <inheritdoc/>
        public override TypeId Point3d => new TypeId("autodesk.math:point3d-1.0.0");

        /// <inheritdoc/>
        public override TypeId Polyline => new TypeId("autodesk.geometry.curve:polyline-1.0.0");

        /// <inheritdoc/>
        public override TypeId Sphere => new TypeId("autodesk.geometry.surface:sphere-1.0.0");

        /// <inheritdoc/>
        public override TypeId String => new TypeId("String");

        /// <inheritdoc/>
        public override TypeId Surface => new TypeId("autodesk.geometry.surface:surface-1.0.0");

        /// <inheritdoc/>
        public override TypeId Torus => new TypeId("autodesk.geometry.surface:torus-1.0.0");

        /// <inheritdoc/>
        public override TypeId TransformationComponent => new TypeId("autodesk.design:components.transformation-1.0.0");

        /// <inheritdoc/>
        public override TypeId Uint32 => new TypeId("Uint32");

        /// <inheritdoc/>
        public override TypeId UnitCentimeters => new TypeId("autodesk.unit.unit:centimeters-1.0.1");

        /// <inheritdoc/>
        public override TypeId UnitComponent => new TypeId("autodesk.design:components.unit-1.0.0");

        /// <inheritdoc/>
        public override TypeId UnitRadians => new TypeId("autodesk.unit.unit:radians-1.0.0");

        /// <inheritdoc/>
        public override TypeId Vector2d => new TypeId("autodesk.math:vector2d-1.0.0");

        /// <inheritdoc/>
        public override TypeId Vector3d => new TypeId("autodesk.math:vector3d-1.0.0");
    }
    /// <summary>
    /// TypeIds that are compatible with static library (v2) standard,
    /// used in ACC Transmittal and Fusion Team Transmittal.
    /// </summary>
    public class TypeIdsV2 : TypeIds
    {
        /// <inheritdoc/>
        public override TypeId AdskPlatformChangeset => new TypeId("autodesk.data:binaryFormat.adskPlatformChangeset-1.0.0");

        /// <inheritdoc/>
        public override TypeId BaseComponent => new TypeId("autodesk.data:exchange.component.base-1.0.0");

        /// <inheritdoc/>
        public override TypeId BCurve => new TypeId("autodesk.geometry.curve:bcurve-2.0.0");

        /// <inheritdoc/>
        public override TypeId BSurface => new TypeId("autodesk.geometry.surface:bsurface-2.0.0");

        /// <inheritdoc/>
        public override TypeId BinaryReferenceComponent => new TypeId("autodesk.data:binary.reference.component-1.0.0");

        /// <inheritdoc/>
        public override TypeId Bool => new TypeId("Bool");

        /// <inheritdoc/>
        public override TypeId BoundingBox3d => new TypeId("autodesk.geometry:boundingbox3d-2.0.0");

        /// <inheritdoc/>
        public override TypeId BRep => new TypeId("autodesk.data:exchange.geometry.brep-1.0.0");

        /// <inheritdoc/>
        public override TypeId Circle => new TypeId("autodesk.geometry.curve:circle-2.0.0");

        /// <inheritdoc/>
        public override TypeId CompositeCurve => new TypeId("autodesk.geometry.curve:compositecurve-2.0.0");

        /// <inheritdoc/>
        public override TypeId Cone => new TypeId("autodesk.geometry.surface:cone-2.0.0");

        /// <inheritdoc/>
        public override TypeId Curve => new TypeId("autodesk.geometry.curve:curve-2.0.0");

        /// <inheritdoc/>
        public override TypeId CurveSet => new TypeId("autodesk.data:exchange.geometry.curveSet-1.0.0");

        /// <inheritdoc/>
        public override TypeId Cylinder => new TypeId("autodesk.geometry.surface:cylinder-2.0.0");

        /// <inheritdoc/>
        public override TypeId DesignPoint => new TypeId("autodesk.data:exchange.geometry.point-1.0.0");

        /// <inheritdoc/>
        public override TypeId Ellipse => new TypeId("autodesk.geometry.curve:ellipse-2.0.0");

        /// <inheritdoc/>
        public override TypeId EllipticalCone => new TypeId("autodesk.geometry.surface:ellipticalcone-2.0.0");

        /// <inheritdoc/>
        public override TypeId EllipticalCylinder => new TypeId("autodesk.geometry.surface:ellipticalcylinder-2.0.0");

        /// <inheritdoc/>
        public override TypeId FdxAccHost => new TypeId("autodesk.data:exchange.host.acc-2.0.0");

        /// <inheritdoc/>
        public override TypeId FdxExchangeContainer => new TypeId("autodesk.fdx:space.exchangecontainer-1.0.0");

        /// <inheritdoc/>
        public override TypeId Float64 => new TypeId("Float64");

        /// <inheritdoc/>
        public override TypeId Geometry => new TypeId("autodesk.geometry:geometry-2.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryAsset => new TypeId("autodesk.data:exchange.asset.geometry-1.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryComponent => new TypeId("autodesk.data:exchange.component.geometry-1.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryContainer => new TypeId("autodesk.data:exchange.geometry.geometryContainer-1.0.0");

        /// <inheritdoc/>
        public override TypeId GeometryData => new TypeId("autodesk.data:exchange.geometry.geometryData-2.0.0");

        /// <inheritdoc/>
        public override TypeId Helix => new TypeId("autodesk.geometry.curve:helix-2.0.0");

        /// <inheritdoc/>
        public override TypeId Line => new TypeId("autodesk.geometry.curve:line-2.0.0");

        /// <inheritdoc/>
        public override TypeId Matrix3d => new TypeId("autodesk.math:matrix44d-2.0.0");

        /// <inheritdoc/>
        public override TypeId Mesh => new TypeId("autodesk.data:exchange.geometry.tritonMesh-1.0.0");

        /// <inheritdoc/>
        public override TypeId ParamRange => new TypeId("autodesk.geometry:paramrange-2.0.0");

        /// <inheritdoc/>
        public override TypeId ParamRangeType => new TypeId("autodesk.geometry:paramrange.type-1.0.0");

        /// <inheritdoc/>
        public override TypeId Plane => new TypeId("autodesk.geometry.surface:plane-2.0.0");

        /// <inheritdoc/>
        public override TypeId Point => new TypeId("autodesk.geometry:point-2.0.0");

        /// <inheritdoc/>
        public override TypeId Point2d => new TypeId("autodesk.math:point2d-2.0.0");

        /// <inheritdoc/>
        public override TypeId Point3d => new TypeId("autodesk.math:point3d-2.0.0");

        /// <inheritdoc/>
        public override TypeId Polyline => new TypeId("autodesk.geometry.curve:polyline-2.0.0");

        /// <inheritdoc/>
        public override TypeId Sphere => new TypeId("autodesk.geometry.surface:sphere-2.0.0");

        /// <inheritdoc/>
        public override TypeId String => new TypeId("String");

        /// <inheritdoc/>
        public override TypeId Surface => new TypeId("autodesk.geometry.surface:surface-2.0.0");

        /// <inheritdoc/>
        public override TypeId Torus => new TypeId("autodesk.geometry.surface:torus-2.0.0");

        /// <inheritdoc/>
        public override TypeId TransformationComponent => new TypeId("autodesk.data:exchange.component.transformation-1.0.0");

        /// <inheritdoc/>
        public override TypeId Uint32 => new TypeId("Uint32");

        /// <inheritdoc/>
        public override TypeId UnitCentimeters => new TypeId("autodesk.unit.unit:centimeters-2.0.0");

        /// <inheritdoc/>
        public override TypeId UnitComponent => new TypeId("autodesk.data:exchange.component.unit-1.0.0");

        /// <inheritdoc/>
        public override TypeId UnitRadians => new TypeId("autodesk.unit.unit:radians-2.0.0");

        /// <inheritdoc/>
        public override TypeId Vector2d => new TypeId("autodesk.math:vector2d-2.0.0");

        /// <inheritdoc/>
        public override TypeId Vector3d => new TypeId("autodesk.math:vector3d-2.0.0");
    }
}
