using WJT = Newtonsoft.Json.Linq.JToken;
using WJO = Newtonsoft.Json.Linq.JObject;
using Ids = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes.Ids;

using Extensions = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.Extensions;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.Extensions;
using JSONParseException = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.JSONParseException;
using JSONSerializeException = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.JSONSerializeException;
using JSONVersionException = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.JSONVersionException;

using Data = Autodesk.GeometryUtilities.PrimitivesAPI;
using TypeId = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.TypeId;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    /// <summary>
    /// Axis-aligned 3D box with min and max corners, readable and writable as ChangeSet or APS
    /// JSON.
    /// </summary>
    public class BoundingBox3d : Components.Base
    {
        public BoundingBox3d() : base() { }
        /// <summary>
        /// A constructor that takes a JSON string as input.
        /// </summary>
        /// <param name="json">A JSON string to Parse().</param>
        public BoundingBox3d(string json) { Parse(json); }
        /// <summary>
        /// A constructor that takes a version and a JToken as input.
        /// </summary>
        /// <param name="version">A Version.</param>
        /// <param name="jsonToken">A JToken to Parse().</param>
        public BoundingBox3d(string version, WJT jsonToken) { Parse(version, jsonToken); }

        /// <summary>
        /// BoundingBox3d Data object accessor (casts and type-checks parent's object).
        /// </summary>
        public new Data.BoundingBox3d Data
        {
            // The cast throws InvalidCastException if the base object holds another data type.
            get => (Data.BoundingBox3d)base.Data;
            set => base.Data = value;
        }


        // IJsonTyped.
        /// <summary>
        /// boundingbox3d TypeId.
        /// </summary>
        public override TypeId TypeId => Ids.BoundingBox3d;


        // ParseChangeSetJSON
        /// <summary>
        /// A method to parse a BoundingBox3d from ChangeSet JSON.
        /// </summary>
        /// <param name="version">A JSON version.</param>
        /// <param name="jsonToken">A JToken to Parse().</param>
        /// <exception>Parse may throw exceptions.</exception>
        internal override void ParseChangeSetJSON(string version, WJT jsonToken)
        {
            // Only versions 1.0.0 and 2.0.0 are accepted. Any other version throws
            // JSONVersionException.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // The cast throws when the token is not an object, and that error surfaces as
                    // JSONParseException.
                    WJO jsonObject = (WJO)jsonToken;

                    // min: typed Point3d.
                    (string minType, WJT jBoundsMin) = jsonObject.LookupTypedProperty(Ids.Point3d);
                    var min = new Math.Point3d(minType, jBoundsMin["min"]);
                    (string maxType, WJT jBoundsMax) = jsonObject.LookupTypedProperty(Ids.Point3d);
                    // Both corners live under the same Point3d type key, so the second lookup
                    // returns the same object as the first, and the two corners are then told
                    // apart by the min and max names.
                    var max = new Math.Point3d(maxType, jBoundsMax["max"]);

                    // Both corners must parse before the data object is replaced, so a failure
                    // leaves the previous Data untouched.
                    Data = new Data.BoundingBox3d(min.Data, max.Data);
                }
                catch (Exception e)
                {
                    throw new JSONParseException("Error parsing boundingbox3d JSON.", e);
                }
            }
            else { throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON."); }
        }


        // ParseAPSJSON
        /// <summary>
        /// A method to parse a BoundingBox3d from untyped, lightweight JSON (e.g. APS's GetElements aggregation service).
        /// </summary>
        /// <param name="jsonToken">A JToken to Parse().</param>
        /// <exception>Parse may throw exceptions.</exception>
        internal override void ParseAPSJSON(WJT jsonToken)
        {
            // Failures, such as a missing min or max, are wrapped in JSONParseException. This form
            // has no version check.
            try
            {
                // min and max: untyped Point3d.
                var min = new Math.Point3d();
                min.ParseAPSJSON(jsonToken["min"]);

                var max = new Math.Point3d();
                max.ParseAPSJSON(jsonToken["max"]);

                Data = new Data.BoundingBox3d(min.Data, max.Data);
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing boundingbox3d JSON.", e);
            }
        }


        // ToChangeSetJSON
        /// <summary>
        /// A method to produce ChangeSet WJT from this BoundingBox3d.
        /// </summary>
        /// <param name="includeTypeId">Typed JSON wrapper requested (if not already present on stack).</param>
        /// <returns>The ChangeSet JSON object.</returns>
        /// <exception>May throw exceptions.</exception>
        internal override WJO ToChangeSetJSON(bool includeTypeId = false)
        {
            if (Data == null)
            { throw new JSONSerializeException("Null data object on serialization."); }

            Math.Point3d min = new Math.Point3d() { Data = Data.Min };
            Math.Point3d max = new Math.Point3d() { Data = Data.Max };

            // Both corners are written under one Point3d type key, which is the layout
            // ParseChangeSetJSON expects.
            var wjo = new WJO
            {
                [Ids.Point3d.FullId] = new WJO { ["min"] = min.ToChangeSetJSON(), ["max"] = max.ToChangeSetJSON() }
            };

            return wjo.ConditionallyType(TypeId, includeTypeId);
        }


        // ToAPSJSON
        /// <summary>
        /// A method to produce lightweight APS WJT from this BoundingBox3d.
        /// </summary>
        /// <param name="includeTypeId">Typed JSON wrapper requested (if not already present on stack).</param>
        /// <returns>The APS JSON object.</returns>
        /// <exception>May throw exceptions.</exception>
        internal override WJO ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            { throw new JSONSerializeException("Null data object on serialization."); }
            Math.Point3d min = new Math.Point3d() { Data = Data.Min };
            Math.Point3d max = new Math.Point3d() { Data = Data.Max };

            var wjo = new WJO
            {
                ["min"] = min.ToAPSJSON(),
                ["max"] = max.ToAPSJSON()
            };

            return wjo.ConditionallyType(TypeId, includeTypeId);
        }

        /// <summary>
        /// An Equals() method to check object equality.
        /// </summary>
        /// <param name="obj">A BoundingBox3d to check for equality.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Returns false for null and for other types. Matching instances are compared through
            // Data's == operator.
            BoundingBox3d boundingbox3d = obj as BoundingBox3d;
            if (boundingbox3d == null)
            { return false; }
            return Data == boundingbox3d.Data; // checks allowances for errors and wrapping.
        }
    }
}
