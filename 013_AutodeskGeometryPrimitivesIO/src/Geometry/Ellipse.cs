/*
 * Converts an ellipse between its Data.Ellipse object and two JSON layouts: a change-set form
 * whose entries are grouped under type-id keys, and a flat APS form. Parsing builds temporary
 * ParamRange, Point3d and Vector3d components for the range, center, normal and major radius,
 * reads the radius ratio as a number, and assembles one Data.Ellipse from them. Serializing wraps
 * each part of Data in a fresh component and collects that component's JSON.
 */
using System;
using Newtonsoft.Json.Linq;

using Autodesk.GeometryPrimitives.IO.Components;
using Autodesk.GeometryPrimitives.IO.JSON;
using Autodesk.GeometryPrimitives.IO.Math;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    public class Ellipse : Curve
    {
        #region Constructors

        public Ellipse():
        base()
        {

        }

        /// <summary>
        /// Parse the JSON to initialize the object
        /// </summary>
        /// <param name="json">A JSON string representation of an object</param>
        public Ellipse(String json):
        this()
        {
            Parse(json);
        }

        public Ellipse(string version, JToken jsonToken):
        this()
        {
            Parse(version, jsonToken);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Data with a typed view. The getter casts whatever the base holds, so a
        /// data object of another type throws InvalidCastException, while null passes through.
        /// </summary>
        public new Data.Ellipse Data
        {
            get { return (Data.Ellipse)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId { get { return DXTypes.Ids.Ellipse; } }

        #endregion

        #region Methods

        internal override void ParseChangeSetJSON(String version, JToken jsonToken)
        {
            // Only these two version strings are accepted. Any other version skips the try block
            // and throws JSONVersionException directly, without wrapping.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // A non-object token, a missing key or a wrong value type below is caught and
                    // rethrown as JSONParseException, with the original as the inner exception.
                    JObject jsonObj = (JObject)jsonToken;

                    (String paramRangeId, JToken tuplerangeJson) = jsonObj.LookupTypedProperty(DXTypes.Ids.ParamRange);
                    // LookupTypedProperty returns the key text and the value of the property for
                    // the ParamRange type id. The key text becomes the component constructor's
                    // version argument, and the value's range entry becomes its token.
                    ParamRange range = new ParamRange(paramRangeId, tuplerangeJson["range"]);

                    (String pointId, JToken tuplecenterJson) = jsonObj.LookupTypedProperty(DXTypes.Ids.Point3d);
                    Point3d center = new Point3d(pointId, tuplecenterJson["center"]);

                    (String vectorId, JToken tuplenormalJson) = jsonObj.LookupTypedProperty(DXTypes.Ids.Vector3d);
                    Vector3d normal = new Vector3d(vectorId, tuplenormalJson["normal"]);
                    // Normal and major radius sit side by side in the same Vector3d-keyed object,
                    // so one lookup and one identifier serve both.
                    Vector3d majorRadius = new Vector3d(vectorId, tuplenormalJson["majorRadius"]);
                    Double radiusRatio = (Double)jsonToken[DXTypes.Ids.Float64.FullId]["radiusRatio"];

                    Data.Ellipse e = new Data.Ellipse(center.Data, normal.Data, majorRadius.Data, radiusRatio);
                    e.Range = range.Data;
                    // Data is replaced only after every part has parsed, so a failure earlier in
                    // the block leaves the previous value untouched.
                    Data = e;
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing ellipse JSON.", ex); }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }

        /// <summary>
        /// APS input is flat: each field is a direct key of the token, and each component parses
        /// its own sub-token.
        /// </summary>
        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                ParamRange range = new ParamRange();
                range.ParseAPSJSON(jsonToken["range"]);

                Point3d center = new Point3d();
                center.ParseAPSJSON(jsonToken["center"]);

                Vector3d normal = new Vector3d();
                normal.ParseAPSJSON(jsonToken["normal"]);

                Vector3d major = new Vector3d();
                major.ParseAPSJSON(jsonToken["majorRadius"]);

                Double radiusRatio = (Double)jsonToken["radiusRatio"];

                Data.Ellipse e = new Data.Ellipse(center.Data, normal.Data, major.Data, radiusRatio);
                e.Range = range.Data;
                this.Data = e;
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing ellipse JSON.", ex); }
        }

        /// <summary>
        /// Example shape: the ParamRange key maps to {range}, the Point3d key to {center}, the
        /// Vector3d key to {normal, majorRadius} and the Float64 key to {radiusRatio}, the same
        /// grouping that ParseChangeSetJSON reads.
        /// </summary>
        internal override JObject ToChangeSetJSON(Boolean includeTypeId = false)
        {
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            ParamRange range = new ParamRange();
            range.Data = Data.Range;

            Point3d center = new Point3d();
            center.Data = Data.Center;

            Vector3d normal = new Vector3d();
            normal.Data = Data.Normal;

            Vector3d major = new Vector3d() { Data = Data.MajorRadius };

            Double radiusRatio = Data.RadiusRatio;

            JObject output = new JObject();
            output[DXTypes.Ids.ParamRange.FullId] = new JObject() { ["range"] = range.ToChangeSetJSON() };
            output[DXTypes.Ids.Point3d.FullId] = new JObject() { ["center"] = center.ToChangeSetJSON() };
            output[DXTypes.Ids.Vector3d.FullId] = new JObject() { ["normal"] = normal.ToChangeSetJSON(), ["majorRadius"] = major.ToChangeSetJSON() };
            output[DXTypes.Ids.Float64.FullId] = new JObject() { ["radiusRatio"] = radiusRatio };

            return output.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(Boolean includeTypeId = false)
        {
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            ParamRange range = new ParamRange();
            range.Data = Data.Range;

            Point3d center = new Point3d();
            center.Data = Data.Center;

            Vector3d normal = new Vector3d();
            normal.Data = Data.Normal;

            Vector3d major = new Vector3d() { Data = Data.MajorRadius };

            Double radiusRatio = Data.RadiusRatio;

            return (new JObject()
            {
                ["range"] = range.ToAPSJSON(),
                ["center"] = center.ToAPSJSON(),
                ["normal"] = normal.ToAPSJSON(),
                ["majorRadius"] = major.ToAPSJSON(),
                ["radiusRatio"] = radiusRatio,
            }).ConditionallyType(TypeId, includeTypeId);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Any object that is not an Ellipse, including null, is unequal. Otherwise the result is
        /// whatever the == operator gives for the two Data.Ellipse values.
        /// </summary>
        public override bool Equals(Object? obj)
        {
            if (obj is not Ellipse e) { return false; }

            return this.Data == e.Data;
        }

        /// <summary>
        /// Validation is delegated to the data object, so Data must be set before this is called.
        /// </summary>
        public override void Validate()
        {
            this.Data.Validate();
        }
        #endregion
    }
}
