/*
 * Converts a polyline between its data object and two JSON forms; the data object holds a
 * parameter range, a closed flag and a list of 3D points. In both forms the points travel as one
 * flat array of numbers, three per point in X, Y, Z order. The changeset form places range, closed
 * flag and that array under the ParamRange, Bool and Float64 array type ids, while the APS form
 * uses plain range, closed and points keys. Parsers rebuild Data first and then append the points
 * to it.
 */
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;
using DXDataType = Autodesk.GeometryPrimitives.Data.Polyline;
using JConverted = Autodesk.GeometryPrimitives.Data.Point3d;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    public class Polyline : Curve
    {
        public Polyline()
        {
        }

        public Polyline(string json)
        {
            Parse(json);
        }

        public Polyline(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        new public DXDataType Data
        {
            get { return (DXDataType)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId => DXTypes.Ids.Polyline;

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // The range is found by type id lookup, but the closed flag is read by
                    // indexing straight into the Bool type id key.
                    var prJSON = ((JObject)jsonToken).LookupTypedProperty(DXTypes.Ids.ParamRange);
                    var uRange = new ParamRange(prJSON.propertyName, prJSON.jToken["range"]);
                    bool openStatus = (bool)jsonToken[DXTypes.Ids.Bool.FullId]["closed"];

                    Data = new DXDataType()
                    {
                        Range = uRange.Data,
                        Closed = openStatus
                    };

                    var coords = jsonToken.FromArrayObject("points", DXTypes.Ids.Float64);
                    // Groups values in threes and stops once fewer than three remain: 7 values
                    // give points from indices 0-2 and 3-5 and the seventh is ignored, and an
                    // empty array gives no points.
                    for (int i = 0; i < coords.Count - 2; i += 3)
                    {
                        Data.Points.Add(new JConverted((double)coords[i], (double)coords[i + 1], (double)coords[i + 2]));
                    }
                }
                catch (Exception e)
                {
                    // Every exception, including a missing key or a non-numeric coordinate,
                    // becomes JSONParseException.
                    throw new JSONParseException("Error parsing polyline JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }

        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                var prJSON = new ParamRange();
                prJSON.ParseAPSJSON(jsonToken["range"]);
                var closed = (bool)jsonToken["closed"];

                Data = new DXDataType()
                {
                    Range = prJSON.Data,
                    Closed = closed
                };

                // Here the points are a plain JSON array; a value that is not an array fails the
                // cast and ends in the catch.
                var coords = (JArray)jsonToken["points"];
                for (int i = 0; i < coords.Count - 2; i += 3)
                {
                    Data.Points.Add(new JConverted((double)coords[i], (double)coords[i + 1], (double)coords[i + 2]));
                }
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing Polyline curve JSON.", e);
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // Serializing without data throws JSONSerializeException.
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            var Range = new ParamRange() { Data = Data.Range };
            var Closed = Data.Closed;
            // Flattens each point to X, Y, Z, so points (1,2,3) and (4,5,6) become [1,2,3,4,5,6],
            // the layout both parsers split back into threes.
            var Points = new JArray();
            foreach (var point in Data.Points)
            {
                Points.Add(point.X);
                Points.Add(point.Y);
                Points.Add(point.Z);
            }
            JObject changeSetJSON = new JObject();
            string prID = DXTypes.Ids.ParamRange.FullId;
            changeSetJSON[prID] = new JObject() { ["range"] = Range.ToChangeSetJSON() };
            string boolID = DXTypes.Ids.Bool.FullId;
            changeSetJSON[boolID] = new JObject() { ["closed"] = Closed };
            string arrayID = DXTypes.Ids.Float64.FullArrayId;
            // The changeset form passes the array through ToHFDMArray under the Float64 array id,
            // whereas ToAPSJSON puts the raw array under "points".
            changeSetJSON[arrayID] = new JObject() { ["points"] = Points.ToHFDMArray() };
            return changeSetJSON.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            var Range = new ParamRange() { Data = Data.Range };
            var Closed = Data.Closed;
            var Points = new JArray();
            foreach (var point in Data.Points)
            {
                Points.Add(point.X);
                Points.Add(point.Y);
                Points.Add(point.Z);
            }
            var polylineJson = new JObject()
            {
                ["range"] = Range.ToAPSJSON(),
                ["closed"] = Closed,
                ["points"] = Points
            };
            return polylineJson.ConditionallyType(TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            var polyline = obj as Polyline;

            if (polyline == null)
            {
                return false;
            }

            return Data == polyline.Data;
        }

        public override void Validate()
        {
            // Delegates to the data object; null Data gives NullReferenceException.
            Data.Validate();
        }
    }
}
