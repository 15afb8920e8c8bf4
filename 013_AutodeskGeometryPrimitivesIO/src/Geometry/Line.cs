/*
 * Converts a line between its Data.Line object and two JSON layouts: a change-set form grouped
 * under type-id keys and a flat APS form. Parsing builds temporary ParamRange, Point3d and
 * Vector3d components for the range, position and direction, then combines their data into one
 * Data.Line and sets the range after construction. Serializing wraps each part of Data in a new
 * component and gathers that component's JSON.
 */
using System;
using Newtonsoft.Json.Linq;

using Autodesk.GeometryPrimitives.IO.Components;
using Autodesk.GeometryPrimitives.IO.JSON;
using Autodesk.GeometryPrimitives.IO.Math;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    public class Line : Curve
    {
        #region Constructors

        public Line():
        base()
        {

        }

        /// <summary>
        /// Parse the JSON to initialize the object
        /// </summary>
        /// <param name="json">A JSON string representation of an object</param>
        public Line(String json):
        this()
        {
            Parse(json);
        }

        public Line(string version, JToken jsonToken):
        this()
        {
            Parse(version, jsonToken);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Typed view of the base Data. The getter casts, so a data object of another type throws
        /// InvalidCastException, while null is returned as is.
        /// </summary>
        public new Data.Line Data
        {
            get { return (Data.Line)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId { get { return DXTypes.Ids.Line; } }

        #endregion

        #region Methods

        internal override void ParseChangeSetJSON(String version, JToken jsonToken)
        {
            // Only these two version strings are accepted. Other versions throw
            // JSONVersionException outside the try block, so that exception is not wrapped.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    JObject jsonObj = (JObject)jsonToken;

                    (String paramRangeId, JToken tuplerangeJson) = jsonObj.LookupTypedProperty(DXTypes.Ids.ParamRange);
                    // LookupTypedProperty yields the key text and the value for the ParamRange
                    // type id. The key text is passed as the component's version argument, and the
                    // value's range entry as its token.
                    ParamRange range = new ParamRange(paramRangeId, tuplerangeJson["range"]);

                    (String pointId, JToken tuplepositionJson) = jsonObj.LookupTypedProperty(DXTypes.Ids.Point3d);
                    Point3d position = new Point3d(pointId, tuplepositionJson["position"]);

                    (String vectorId, JToken tupledirectionJson) = jsonObj.LookupTypedProperty(DXTypes.Ids.Vector3d);
                    Vector3d direction = new Vector3d(vectorId, tupledirectionJson["direction"]);

                    // Range is not a constructor argument, so it is assigned afterward. Data is
                    // replaced only once every part has parsed, which leaves the old value in
                    // place on failure.
                    Data.Line l = new Data.Line(position.Data, direction.Data);
                    l.Range = range.Data;
                    Data = l;
                }
                catch (Exception ex) { throw new JSONParseException("Error parsing point JSON.", ex); }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }

        /// <summary>
        /// APS input uses the same field names directly on the token. Each component parses its own
        /// sub-token, and any failure is rethrown as JSONParseException.
        /// </summary>
        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                ParamRange range = new ParamRange();
                range.ParseAPSJSON(jsonToken["range"]);

                Point3d position = new Point3d();
                position.ParseAPSJSON(jsonToken["position"]);

                Vector3d direction = new Vector3d();
                direction.ParseAPSJSON(jsonToken["direction"]);

                Data.Line line = new Data.Line(position.Data, direction.Data);
                line.Range = range.Data;
                this.Data = line;
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing point JSON.", ex); }
        }

        internal override JObject ToChangeSetJSON(Boolean includeTypeId = false)
        {
            // Serializing with no data throws before any component is built.
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            ParamRange range = new ParamRange();
            range.Data = Data.Range;

            Point3d position = new Point3d();
            position.Data = Data.Position;

            Vector3d direction = new Vector3d();
            direction.Data = Data.Direction;

            // Example shape: the ParamRange key holds {range}, the Point3d key holds {position}
            // and the Vector3d key holds {direction}, the same grouping that ParseChangeSetJSON
            // looks up.
            JObject output = new JObject();
            output[DXTypes.Ids.ParamRange.FullId] = new JObject() { ["range"] = range.ToChangeSetJSON() };
            output[DXTypes.Ids.Point3d.FullId] = new JObject() { ["position"] = position.ToChangeSetJSON() };
            output[DXTypes.Ids.Vector3d.FullId] = new JObject() { ["direction"] = direction.ToChangeSetJSON() };

            return output.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(Boolean includeTypeId = false)
        {
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            ParamRange range = new ParamRange();
            range.Data = Data.Range;

            Point3d position = new Point3d();
            position.Data = Data.Position;

            Vector3d direction = new Vector3d();
            direction.Data = Data.Direction;

            // Plain keys range, position and direction each hold that component's APS JSON. The
            // object is then passed with the flag and TypeId to ConditionallyType.
            return (new JObject()
            {
                ["range"] = range.ToAPSJSON(),
                ["position"] = position.ToAPSJSON(),
                ["direction"] = direction.ToAPSJSON()
            }).ConditionallyType(TypeId, includeTypeId);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Objects that are not a Line, null included, are unequal. Otherwise the answer is the ==
        /// operator applied to the two Data.Line values.
        /// </summary>
        public override bool Equals(Object? obj)
        {
            if (obj is not Line l) { return false; }

            return this.Data == l.Data;
        }

        /// <summary>
        /// Delegates to the data object's Validate, so Data must be set first.
        /// </summary>
        public override void Validate()
        {
            this.Data.Validate();
        }
        #endregion
    }
}
