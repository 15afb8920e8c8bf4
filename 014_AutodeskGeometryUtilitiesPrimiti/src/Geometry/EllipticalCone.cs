using System;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Newtonsoft.Json.Linq;

using JSON = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Dx = Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    // Declared here to win over the core type of this name in the enclosing namespace.
    using Point3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Point3d;
    using Vector3d = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math.Vector3d;

    /// <summary>
    /// A serialization object for the EllipticalCone class.
    /// <seealso cref="Autodesk.GeometryUtilities.PrimitivesAPI.EllipticalCone"/>
    /// </summary>
    public class EllipticalCone : Surface
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public EllipticalCone() : base() { }

        /// <summary>
        /// Construct a serializing EllipticalCone serialization object from a JSON input.
        /// </summary>
        /// <param name="json">A JSON string of a serialized EllipticalCone</param>
        /// <exception cref="JSONParseException">A serious parse error - the JSON
        /// is corrupt or invalid.</exception>
        public EllipticalCone(string json) { Parse(json); }
        

        /// <summary>
        /// Constructor that takes a version string and a JSON object as input.
        /// </summary>
        /// <param name="version">Version of the JSON schema</param>
        /// <param name="jsonToken">A parsed JToken</param>
        /// <exception cref="JSONParseException">A serious parse error - the JSON
        /// is corrupt or invalid.</exception>
        public EllipticalCone(string version, JToken jsonToken) { Parse(version, jsonToken); }
        

        /// <summary>
        /// The Data property gets or sets the object within the
        /// serialization object.
        /// </summary>
        new public Dx.EllipticalCone Data
        {
            get => (Dx.EllipticalCone)base.Data;
            set => base.Data = value;

        }

        /// <summary>
        /// Returns the TypeId associated with this serialization object.
        /// <seealso cref="JSON.TypeId"/>
        /// </summary>
        override public JSON.TypeId TypeId => JSON.DXTypes.Ids.EllipticalCone;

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
            // Both versions are accepted, but they name the generator scale differently (see
            // below). Any other version throws JSONVersionException.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    // Non-object tokens fail this cast, and the catch below rethrows the failure
                    // as JSONParseException.
                    JObject obj = (JObject)jsonToken;
                    (string prefix, JToken range) = obj.LookupTypedProperty(JSON.DXTypes.Ids.ParamRange);
                    // Both ranges live in the same ParamRange group and share one prefix. A
                    // missing "uRange" or "vRange" passes null to the constructor.
                    ParamRange uRange = new ParamRange(prefix, range["uRange"]);
                    ParamRange vRange = new ParamRange(prefix, range["vRange"]);

                    (prefix, JToken pts) = obj.LookupTypedProperty(JSON.DXTypes.Ids.Point3d);
                    Point3d pt = new Point3d(prefix, pts["center"]);

                    (prefix, JToken vec3ds) = obj.LookupTypedProperty(JSON.DXTypes.Ids.Vector3d);

                    Vector3d axis = new Vector3d(prefix, vec3ds["axis"]);
                    Vector3d majorRadius = new Vector3d(prefix, vec3ds["majorRadius"]);

                    // These read the Float64 group directly by its full id. A missing group or key
                    // gives null, and the double cast then throws.
                    double radiusRatio = (double)jsonToken
                        [JSON.DXTypes.Ids.Float64.FullId]["radiusRatio"];

                    double angle = (double)jsonToken
                        [JSON.DXTypes.Ids.Float64.FullId]["angle"];

                    // Version 1.0.0 stores this value as "uCoordScale" and 2.0.0 as
                    // "genCoordScale". Each version reads only its own key, so a document whose
                    // key does not match its version fails to parse.
                    double genCoordScale = version == VERSION_1_0_0
                        ? (double)jsonToken[JSON.DXTypes.Ids.Float64.FullId]["uCoordScale"]
                        : (double)jsonToken[JSON.DXTypes.Ids.Float64.FullId]["genCoordScale"];


                    // URange and VRange are set after construction, so they replace whatever
                    // ranges the constructor sets.
                    Data = new Dx.EllipticalCone(pt.Data, axis.Data, majorRadius.Data, radiusRatio, angle, genCoordScale)
                    { 
                        URange = uRange.Data,
                        VRange = vRange.Data 
                    };
                }
                catch (Exception e)
                {
                    // All failures in the try are wrapped in one JSONParseException, with the
                    // original exception kept as the inner exception.
                    throw new JSONParseException("Error parsing elliptical cone JSON.", e);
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
            // The flat format has a single layout: it always uses "genCoordScale" and has no
            // version branch.
            try
            {

                var uRange = new ParamRange();
                uRange.ParseAPSJSON(jsonToken["uRange"]);

                var vRange = new ParamRange();
                vRange.ParseAPSJSON(jsonToken["vRange"]);

                var pt = new Point3d();
                pt.ParseAPSJSON(jsonToken["center"]);

                Vector3d axis = new Vector3d();
                axis.ParseAPSJSON(jsonToken["axis"]);

                Vector3d majorRadius = new Vector3d();
                majorRadius.ParseAPSJSON(jsonToken["majorRadius"]);

                double radiusRatio = (double)jsonToken["radiusRatio"];

                double angle = (double)jsonToken["angle"];

                // Required: a missing key casts null to double and throws, which is reported as a
                // parse error.
                double genCoordScale = (double)jsonToken["genCoordScale"];

                Data = new Dx.EllipticalCone(pt.Data, axis.Data, majorRadius.Data, radiusRatio, angle, genCoordScale)
                {
                    URange = uRange.Data,
                    VRange = vRange.Data
                };
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing elliptical cone JSON.", e);
            }
        }

        /// <summary>
        /// Internal method to serialize the object as a JSON string
        /// </summary>
        /// <param name="includeTypeId">Flag determines whether the 
        /// type name is to be included in the JSON. i.e. "Line3d" would be the type 
        /// used in the representation {"Line3d": { ... } }
        /// Default (when called from base API) is false.</param>
        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // A null Data is rejected before any component is read.
            if (Data == null)
                throw new JSONSerializeException("Null data object on serialization.");

            var uRange = new ParamRange() { Data = Data.URange };
            var vRange = new ParamRange() { Data = Data.VRange };
            var pt = new Point3d() { Data = Data.Center };
            var axis = new Vector3d() { Data = Data.Axis };
            var majorRadius = new Vector3d() { Data = Data.MajorRadius };
            double radiusRatio = Data.RadiusRatio;
            double angle = Data.Angle;
            double genCoordScale = Data.GenCoordScale;

            var jobj = new JObject
            {
                [JSON.DXTypes.Ids.ParamRange.FullId] = new JObject
                {
                    ["uRange"] = uRange.ToChangeSetJSON(false),
                    ["vRange"] = vRange.ToChangeSetJSON(false)
                }
                ,
                [JSON.DXTypes.Ids.Point3d.FullId] = new JObject
                {
                    ["center"] = pt.ToChangeSetJSON(false)
                }
                ,
                [JSON.DXTypes.Ids.Vector3d.FullId] = new JObject
                {
                    ["axis"] = axis.ToChangeSetJSON(false)
                    ,
                    ["majorRadius"] = majorRadius.ToChangeSetJSON(false)                    
                }
                ,
                [JSON.DXTypes.Ids.Float64.FullId] = new JObject
                {
                    ["radiusRatio"] = radiusRatio
                    ,
                    ["angle"] = angle

                }
            };

            // The generator scale key depends on the global schema setting, not on any argument:
            // V1 writes "uCoordScale" and V2 writes "genCoordScale". For any other schema value
            // neither branch runs and the scale is left out.
            if (JSON.DXTypes.Schema == JSON.SchemaVersion.V1)
                jobj[JSON.DXTypes.Ids.Float64.FullId]["uCoordScale"] = genCoordScale;

            // These two checks are independent ifs on exclusive values, so at most one key is
            // written.
            if (JSON.DXTypes.Schema == JSON.SchemaVersion.V2)
                jobj[JSON.DXTypes.Ids.Float64.FullId]["genCoordScale"] = genCoordScale;

            // Only the outermost object may be wrapped in the type id. Children are serialized
            // with false.
            return jobj.ConditionallyType(TypeId, includeTypeId);
        }

        /// <summary>
        /// Internal method to serialize the object as a JSON string
        /// </summary>
        /// <param name="includeTypeId">Flag determines whether the 
        /// type name is to be included in the JSON. i.e. "Line3d" would be the type 
        /// used in the representation {"Line3d": { ... } }
        /// Default (when called from base API) is false.</param>
        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            // A null Data is rejected before any component is read.
            if (Data == null)
                throw new JSONSerializeException("Null data object on serialization.");

            var uRange = new ParamRange() { Data = Data.URange };
            var vRange = new ParamRange() { Data = Data.VRange };
            var pt = new Point3d() { Data = Data.Center };
            var axis = new Vector3d() { Data = Data.Axis };
            var majorRadius = new Vector3d() { Data = Data.MajorRadius };

            double radiusRatio = Data.RadiusRatio;
            double angle = Data.Angle;
            double genCoordScale = Data.GenCoordScale;

            var jobj = new JObject
            {
                ["uRange"] = uRange.ToAPSJSON(false)
                ,
                ["vRange"] = vRange.ToAPSJSON(false)
                ,
                ["center"] = pt.ToAPSJSON(false)
                ,
                ["axis"] = axis.ToAPSJSON(false)
                ,
                ["majorRadius"] = majorRadius.ToAPSJSON(false)
                ,
                ["radiusRatio"] = radiusRatio
                ,
                ["angle"] = angle
                ,
                ["genCoordScale"] = genCoordScale
            };
            
            // The field names match what ParseAPSJSON reads, so the output parses back into an
            // equal cone.
            return jobj.ConditionallyType(TypeId, includeTypeId );
        }

        /// <summary>
        /// The type pattern rejects null and other types, so both make Equals return false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is not EllipticalCone other )
                return false;

            // The comparison uses Dx.EllipticalCone's == operator, which is a reference comparison
            // unless that type overloads it.
            return Data == other.Data;
        }

        /// <summary>
        /// Throws NullReferenceException when Data has not been set.
        /// </summary>
        override public void Validate() => Data.Validate();

        public override int GetHashCode()
        {
            // When Data is null the hash is 0, which matches Equals treating two null-Data
            // instances as equal.
            return Data?.GetHashCode() ?? 0;
        }
    }
}
