using System;
using System.Diagnostics.Contracts;

namespace Autodesk.GeometryPrimitives.IO.JSON
{
    using static ObjectFactory;
    /// <summary>
    /// A class that encapsulates an type identifier and its version
    /// For now these are just strings in the form of {type}-{version}
    /// This is where the validation of typedId lives.
    /// </summary>
    public class TypeId : IEquatable<TypeId>, IComparable, IComparable<TypeId>
    {
        /// <summary>
        /// Accepts "type", "type-version" or "array&lt;type-version&gt;". The array wrapper is
        /// removed first. For example, "array&lt;Line-2&gt;" gives Type "Line" and Version "2".
        /// </summary>
        public TypeId(string typeId)
        {
            if (string.IsNullOrWhiteSpace(typeId))
                throw new ArgumentNullException(nameof(typeId));

            //Strip array tag if there is one
            if (typeId.StartsWith("array<"))
            {
                // The identifier already starts with "array<", so i0 is always 6. Only a missing
                // '>' can fail this check.
                var i0 = typeId.IndexOf('<');
                var i1 = typeId.IndexOf('>');
                if (i0 == -1 || i1 == -1)
                    throw new ArgumentException("Badly formed array type string.");
                // Takes the text between the first '<' and the first '>'. A '>' before the '<'
                // would give a negative length, and Substring would throw.
                typeId = typeId.Substring(i0 + 1, i1 - i0 - 1);
            }

            // Format is {othername}-{version}
            var subStrs = typeId.Split('-');
            // Only set type if there is a version number, otherwise the entire value is the type
            Type = (subStrs.Length == 2) ? subStrs[0] : typeId;
            // If there is no dash, or more than one, the whole string becomes Type and Version is
            // empty. For example, "a-b-c" gives Type "a-b-c".
            Version = (subStrs.Length == 2) ? subStrs[1] : string.Empty;
        }

        /// <summary>
        /// A null or whitespace version is stored as empty, so FullId then omits the dash.
        /// </summary>
        public TypeId(string typeSpec, string version)
        {
            if (string.IsNullOrWhiteSpace(typeSpec))
                throw new ArgumentNullException(nameof(typeSpec));

            Type = typeSpec;
            Version = (string.IsNullOrWhiteSpace(version)) ? string.Empty : version;
        }

        public string Type { get; }
        public string Version { get; }
        /// <summary>
        /// Round-trips with the one-argument constructor. Type "Line" with Version "2" gives
        /// "Line-2".
        /// </summary>
        public string FullId => string.IsNullOrEmpty(Version) ? Type + "" : Type + "-" + Version;
        public string FullArrayId { get { return "array<" + FullId + ">"; } }


        /// <summary>
        /// Returns only the type name. Exception messages that format a TypeId therefore show no
        /// version.
        /// </summary>
        public override string ToString() => Type;

        /// <summary>
        /// Equality, ordering and hashing all use Type alone. "Line-1" and "Line-2" are equal and
        /// share a dictionary slot.
        /// </summary>
        public bool Equals(TypeId other)
        {
            if (other is null)    return false;
            if (ReferenceEquals(this, other)) return true;

            return Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TypeId);
        }

        public int CompareTo(TypeId other)
        {
            // Comparing with null, or with an object that is not a TypeId, throws
            // ArgumentNullException instead of sorting null first.
            if (other is null)    throw new ArgumentNullException(nameof(other));
            if (ReferenceEquals(this, other)) return 0;

            return Type.CompareTo(other.Type);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as TypeId);
        }

        public override int GetHashCode() => Type.GetHashCode();

        public static bool operator ==(TypeId left, TypeId right)
        {
            if (left is null)
                return right is null;

            return left.Equals(right);
        }

        public static bool operator !=(TypeId left, TypeId right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The string is parsed first, so "Line-3" == a Line TypeId is true. A null left side
        /// equals only a null string. A blank right string is unequal to any id.
        /// </summary>
        public static bool operator ==(TypeId left, string right)
        {
            if (left is null)
                return right is null;

            return !string.IsNullOrWhiteSpace(right) && left.Equals(new TypeId(right));
        }

        public static bool operator !=(TypeId left, string right)
        {
            return !(left == right);
        }
    }

    /// <summary>
    /// A collection of built-in types for the system.
    /// Plugins should derive another TypeId class, and expose their types
    /// to the system in the same manner.
    /// </summary>
    public abstract class TypeIds
    {
        public static string ArrayType(string typeStr) { return "array<" + typeStr + ">"; }

        /// <summary>
        /// "typeid" for ChangeSet and "$typeid" for every other format.
        /// </summary>
        public static string TypeIdKey
        {
            get => DefaultJSONFormatSpec == JSONFormatSpecification.ChangeSet ? "typeid" : "$typeid";
        }

        protected TypeIds()
        {
        }

        public abstract TypeId JalranixPlatformChangeset { get; }
        public abstract TypeId BaseComponent { get; }
        public abstract TypeId BCurve { get; }
        public abstract TypeId BSurface { get; }
        public abstract TypeId BinaryReferenceComponent { get; }
        public abstract TypeId Bool { get; }
        public abstract TypeId BoundingBox3d { get; }
        public abstract TypeId BRep { get; }
        public abstract TypeId Circle { get; }
        public abstract TypeId CompositeCurve { get; }
        public abstract TypeId Curve { get; }
        public abstract TypeId CurveSet { get; }
        public abstract TypeId DesignPoint { get; }
        public abstract TypeId Ellipse { get; }
        public abstract TypeId FdxAccHost { get; }
        public abstract TypeId FdxExchangeContainer { get; }
        public abstract TypeId Float64 { get; }
        public abstract TypeId Geometry { get; }
        public abstract TypeId GeometryAsset { get; }
        public abstract TypeId GeometryComponent { get; }
        public abstract TypeId GeometryContainer { get; }
        public abstract TypeId GeometryData { get; }
        public abstract TypeId Line { get; }
        public abstract TypeId Matrix3d { get; }
        public abstract TypeId Mesh { get; }
        public abstract TypeId ParamRange { get; }
        public abstract TypeId ParamRangeType { get; }
        public abstract TypeId Plane { get; }
        public abstract TypeId Point { get; }
        public abstract TypeId Point3d { get; }
        public abstract TypeId Polyline { get; }
        public abstract TypeId String { get; }
        public abstract TypeId Surface { get; }
        public abstract TypeId TransformationComponent { get; }
        public abstract TypeId Uint32 { get; }
        public abstract TypeId UnitCentimeters { get; }
        public abstract TypeId UnitComponent { get; }
        public abstract TypeId UnitRadians { get; }
        public abstract TypeId Vector3d { get; }
    }
}
