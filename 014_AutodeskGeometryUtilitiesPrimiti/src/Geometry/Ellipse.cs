using System;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using JSON = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Dx = Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    // Declared here to win over the core type of this name in the enclosing namespace.
    using Point3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Point3d;
    using Vector3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Vector3d;

    /// <summary>
    /// Serialization wrapper for Dx.Ellipse. Data is stored untyped in the base class and exposed
    /// typed through the Data property below, so a non-ellipse object set on the base would make
    /// the getter throw an InvalidCastException.
    /// </summary>
    public class Ellipse : Curve
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Ellipse() : base()
        {
        }

        /// <summary>
        /// Construct a Ellipse serialization object from a JSON input.
        /// </summary>
        /// <param name="json">A JSON string of serialized Ellipse</param>
        /// <exception cref="JSONVersionException">A serious parse error - the JSON
        /// is corrupt or invalid.</exception>
        public Ellipse(string json)
        {
            Parse(json);
        }

        /// <summary>
        /// Constructor that takes a version string and a JSON object as input.
        /// </summary>
        /// <param name="version">Version of the JSON schema</param>
        /// <param name="jsonToken">A parsed JObject</param>
        /// <exception cref="JSONVersionException">A serious parse error - the JSON
        /// is corrupt or invalid</exception>
        public Ellipse(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        /// <summary>
        /// The Data property gets or sets the Ellipse object
        /// contained by this serialization object.
        /// </summary>
        new public Dx.Ellipse Data
        {
            get => (Dx.Ellipse)base.Data;
            set => base.Data = value;

        }

        /// <summary>
        /// Returns the TypeId associated with this serialization object.
        /// </summary>
        override public JSON.TypeId TypeId => Dx.IO.JSON.DXTypes.Ids.Ellipse;

        /// <summary>
        /// Internal method that parses a JObject and populates this 
        /// serialization object.
        /// </summary>
        /// <param name="version">The JSON schema version for ChangeSet documents</param>
        /// <param name="jsonToken">The JSON schema</param>
        /// <exception cref="JSONParseException">A serious parse error - the JSON
        /// is corrupt or invalid</exception>
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Versions 1.0.0 and 2.0.0 share one ellipse layout, so both go through the same path.
            // Any other version string, including null, throws JSONVersionException before any
            // token is read.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    // The cast throws InvalidCastException when the token is not an object (for
                    // example an array or a value). The catch below rethrows it as
                    // JSONParseException.
                    JObject obj = (JObject)jsonToken;
                    (string prefix, JToken range) = obj.LookupTypedProperty(JSON.DXTypes.Ids.ParamRange);
                    // Change-set values are grouped by type id. The prefix returned by the lookup
                    // must go to each child parser so that the nested values resolve under the
                    // same prefix.
                    ParamRange prange = new ParamRange(prefix, range["range"]);

                    (prefix, JToken pts) = obj.LookupTypedProperty(JSON.DXTypes.Ids.Point3d);
                    Point3d pt = new Point3d(prefix, pts["center"]);

                    (prefix, JToken vec3ds) = obj.LookupTypedProperty(JSON.DXTypes.Ids.Vector3d);

                    Vector3d normal = new Vector3d(prefix, vec3ds["normal"]);
                    Vector3d majorRadius = new Vector3d(prefix, vec3ds["majorRadius"]);

                    // This indexes the Float64 group by its full id directly instead of through
                    // LookupTypedProperty. When the group or key is absent, the indexer gives null
                    // and the cast throws, which the catch turns into a parse error.
                    double radiusRatio = (double)jsonToken
                        [JSON.DXTypes.Ids.Float64.FullId]["radiusRatio"];

                    // Range is assigned after construction, so whatever range the Dx.Ellipse
                    // constructor sets is replaced by the parsed one.
                    Data = new Dx.Ellipse(pt.Data, normal.Data, majorRadius.Data, radiusRatio)
                    { Range = prange.Data };
                }
                catch (Exception e)
                {
                    // Every failure inside the try, including casts, missing keys and child parse
                    // errors, surfaces as a single JSONParseException with the cause kept as the
                    // inner exception.
                    throw new JSONParseException("Error parsing ellipse JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException(
                    $"Unknown version parsing \"{GetType().Name}\" JSON.");
            }
        }

        /// <summary>
        /// Internal method that parses a JObject and populates this 
        /// serialization object.
        /// </summary>
        /// <param name="jsonToken">A JObject derived from a parsed JSON document</param>
        /// <exception cref="JSONParseException">A serious parse error - the JSON
        /// is corrupt or invalid</exception>
        internal override void ParseAPSJSON(JToken jsonToken)
        {
            // The flat format has no version or type groups: each field sits directly on the
            // object under its own name.
            try
            {
                var prange = new ParamRange();
                prange.ParseAPSJSON(jsonToken["range"]);

                var pt = new Point3d();
                pt.ParseAPSJSON(jsonToken["center"]);

                Vector3d normal = new Vector3d();
                normal.ParseAPSJSON(jsonToken["normal"]);

                Vector3d majorRadius = new Vector3d();
                majorRadius.ParseAPSJSON(jsonToken["majorRadius"]);

                // Casting a missing "radiusRatio" (null) to double throws, so the field is
                // required here.
                double radiusRatio = (double)jsonToken["radiusRatio"];

                Data = new Dx.Ellipse(pt.Data, normal.Data, majorRadius.Data, radiusRatio)
                { Range = prange.Data };
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing ellipse JSON.", e);
            }
        }

        /// <summary>
        /// Internal method to serialize the object as JSON text
        /// </summary>
        /// <param name="includeTypeId">Flag determines whether the 
        /// type name is to be included in the JSON. i.e. "Line3d" would be the type 
        /// used in the representation {"Line3d": { ... } }.
        /// The default is false.</param>
        /// <exception cref="JSONSerializeException">The data object is null.</exception>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // Serializing needs every component of Data, so a null Data is rejected up front
            // rather than failing partway through.
            if (Data == null)
                throw new JSONSerializeException("Null data object on serialization.");

            var prange = new ParamRange() { Data = Data.Range };
            var pt = new Point3d() { Data = Data.Center };
            var normal = new Vector3d() { Data = Data.Normal };
            var majorRadius = new Vector3d() { Data = Data.MajorRadius };
            double radiusRatio = Data.RadiusRatio;

            var jobj = new JObject
            {
                [Dx.IO.JSON.DXTypes.Ids.ParamRange.FullId] = new JObject
                {
                    ["range"] = prange.ToChangeSetJSON(false)
                }
                ,
                [Dx.IO.JSON.DXTypes.Ids.Point3d.FullId] = new JObject
                {
                    ["center"] = pt.ToChangeSetJSON(false)
                }
                ,
                [Dx.IO.JSON.DXTypes.Ids.Vector3d.FullId] = new JObject
                {
                    ["normal"] = normal.ToChangeSetJSON(false)
                    ,
                    ["majorRadius"] = majorRadius.ToChangeSetJSON(false)
                }
                ,
                [Dx.IO.JSON.DXTypes.Ids.Float64.FullId] = new JObject
                {
                    ["radiusRatio"] = radiusRatio
                }
            };
            // The type-id wrapper is added only when the caller requests it. Nested children are
            // always written with false, so only the outermost object can carry the wrapper.
            return jobj.ConditionallyType(TypeId, includeTypeId);
        }

        /// <summary>
        /// Internal method to serialize the object as JSON text
        /// </summary>
        /// <param name="includeTypeId">Flag determines whether the 
        /// type name is to be included in the JSON. i.e. "Line3d" would be the type 
        /// used in the representation {"Line3d": { ... } }.
        /// The default is false.</param>
        /// <exception cref="JSONSerializeException">The data object is null.</exception>
        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
                throw new JSONSerializeException("Null data object on serialization.");

            var prange = new ParamRange() { Data = Data.Range };
            var pt = new Point3d() { Data = Data.Center };
            var normal = new Vector3d() { Data = Data.Normal };
            var majorRadius = new Vector3d() { Data = Data.MajorRadius };
            double radiusRatio = Data.RadiusRatio;

            var jobj = new JObject
            {
                ["range"] = prange.ToAPSJSON(false)
                ,
                ["center"] = pt.ToAPSJSON(false)
                ,
                ["normal"] = normal.ToAPSJSON(false)
                ,
                ["majorRadius"] = majorRadius.ToAPSJSON(false)
                ,

                ["radiusRatio"] = radiusRatio
            };
            // The flat layout uses the same field names that ParseAPSJSON reads, so the output
            // parses back into an equal ellipse.
            return jobj.ConditionallyType(TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            // The type pattern also rejects null, so Equals(null) returns false.
            if (obj is not Ellipse other)
                return false;

            // This compares with Dx.Ellipse's == operator. If that type does not overload ==, this
            // is a reference comparison. GetHashCode is not overridden here, so the base hash
            // applies.
            return Data == other.Data;
        }

        /// <summary>
        /// Throws NullReferenceException when Data has not been set.
        /// </summary>
        override public void Validate() => Data.Validate();
    }
}
