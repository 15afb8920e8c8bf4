using WJT = Newtonsoft.Json.Linq.JToken;
using WJA = Newtonsoft.Json.Linq.JArray;
using WJO = Newtonsoft.Json.Linq.JObject;
using IJT = Autodesk.GeometryPrimitives.IO.JSON.IJsonTyped;
using Ids = Autodesk.GeometryPrimitives.IO.JSON.DXTypes.Ids;

using Extensions = Autodesk.GeometryPrimitives.IO.JSON.Extensions;
using JSONParseException = Autodesk.GeometryPrimitives.IO.JSON.JSONParseException;
using JSONSerializeException = Autodesk.GeometryPrimitives.IO.JSON.JSONSerializeException; 
using JSONVersionException = Autodesk.GeometryPrimitives.IO.JSON.JSONVersionException;

using Data = Autodesk.GeometryPrimitives.Data;
using TypeId = Autodesk.GeometryPrimitives.IO.JSON.TypeId;


namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    /// <summary>
    /// B-spline curve that reads and writes two shapes of JSON: the typed ChangeSet form, whose
    /// values are grouped under type-id keys, and the untyped APS form, whose values are plain
    /// named properties.
    /// </summary>
    public class BCurve : Curve
    {
        public BCurve() : base() { } 
        /// <summary>
        /// A constructor that takes a JSON string as input.
        /// </summary>
        /// <param name="json">A JSON string to Parse().</param>
        public BCurve(string json) { Parse(json); }
        /// <summary>
        /// A constructor that takes a version and a JToken as input.
        /// </summary>
        /// <param name="version">A Version.</param>
        /// <param name="jsonToken">A JToken to Parse().</param>
        public BCurve(string version, WJT jsonToken) { Parse(version, jsonToken); }


        /// <summary>
        /// BCurve Data object accessor (casts and type-checks parent's object).
        /// </summary>
        public new Data.BCurve Data
        {
            // The cast throws InvalidCastException if the base object holds some other data type.
            get => (Data.BCurve)base.Data;
            set => base.Data = value;
        }


        // IJsonTyped.
        /// <summary>
        /// bcurve TypeId.
        /// </summary>
        public override TypeId TypeId => Ids.BCurve;

        // ParseChangeSetJSON
        /// <summary>
        /// A method to parse this BCurve from ChangeSet JSON.
        /// </summary>
        /// <param name="version">A JSON version.</param>
        /// <param name="jsonToken">A JToken to Parse().</param>
        /// <exception>Parse may throw exceptions.</exception>
        internal override void ParseChangeSetJSON(string version, WJT jsonToken)
        {
            // Only versions 1.0.0 and 2.0.0 are accepted. Any other version throws
            // JSONVersionException before any data is touched.
            if (version == "1.0.0" || version == "2.0.0")
            {
                // Any failure inside, including a missing key or a bad cast, is rethrown as
                // JSONParseException with the original as its inner exception.
                try
                {
                    // ParamRange: null, or paramrange-1.0.0 TypedJSON.
                    (string paramRangeType, WJT rangeJson) = ((WJO)jsonToken).LookupTypedProperty(Ids.ParamRange);
                    var paramRange = new ParamRange(paramRangeType, rangeJson["range"]) { };

                    // A new data object is created here, so values from an earlier parse do not
                    // carry over. Range is set first because UserRange is derived from it at the
                    // end.
                    Data = new Data.BCurve { Range = paramRange.Data }; // Zeroed null.

                    // Degree: uint32
                    Data.Degree = (int)jsonToken[Ids.Uint32.FullId]["degree"];

                    WJA array;

                    // Knots: array of float64.
                    Data.Knots.Clear();
                    array = jsonToken.FromArrayObject("knots", Ids.Float64);  
                    foreach (WJT wjt in array)
                    {
                        var knot = (double)wjt;
                        Data.Knots.Add(knot);
                    }

                    // ControlPoints: array of float64, flattened out as x,y,z,x,y,z...
                    Data.ControlPoints.Clear();
                    array = jsonToken.FromArrayObject("controlPoints", Ids.Float64);  
                    // Points are read three values at a time, and trailing values that do not fill
                    // a whole point are dropped. For example, 7 values give 2 points and the 7th
                    // value is ignored.
                    for (int i = 0; i < array.Count - 2; i += 3)
                    {
                        Data.ControlPoints.Add(new Data.Point3d(
                            (double)array[i], (double)array[i + 1], (double)array[i + 2]
                        ));
                    }

                    // Weight: optional, test for presence in json object.
                    Data.Weights.Clear();

                    // Weights share the Float64 array object with knots and controlPoints. The
                    // presence check on that object lets a curve without weights parse as
                    // non-rational.
                    WJO typedJson = jsonToken[Ids.Float64.FullArrayId] as WJO;
                    if ((typedJson != null) && typedJson.ContainsKey("weights"))
                    {
                        array = jsonToken.FromArrayObject("weights", Ids.Float64);  
                        foreach (WJT wjt in array)
                        {
                            var weight = (double)wjt;
                            Data.Weights.Add(weight);
                        }
                    }

                    // optional: set before final - do not reset.
                    Data.UserRange = !Data.IsDefaultRange;
                }
                catch (Exception e)
                {
                    throw new JSONParseException("Error parsing B-spline curve JSON.", e);
                }
            }
            else { throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON."); }
        }


        // ParseAPSJSON
        /// <summary>
        /// A method to parse this BCurve from untyped, lightweight JSON (e.g. APS's GetElements aggregation service).
        /// </summary>
        /// <param name="jsonToken">A JToken to Parse().</param>
        /// <exception>Parse may throw exceptions.</exception>
        internal override void ParseAPSJSON(WJT jsonToken)
        {
            // Failures are wrapped in JSONParseException, as in the ChangeSet parser. This form
            // has no version check.
            try
            {
                // ParamRange: untyped range.
                var paramRange = new ParamRange();
                paramRange.ParseAPSJSON(jsonToken["range"]);

                // Range is assigned first, because UserRange at the end is computed from it.
                Data = new Data.BCurve { Range = paramRange.Data }; // Zeroed null.

                // Degree: uint32
                Data.Degree = (int)jsonToken["degree"];

                WJA array;

                // Knots: array of float64.
                Data.Knots.Clear();
                array = (WJA)jsonToken["knots"];
                foreach (WJT wjt in array)
                {
                    var knot = (double)wjt;
                    Data.Knots.Add(knot);
                }

                // ControlPoints: array of float64, flattened out as x,y,z,x,y,z...
                Data.ControlPoints.Clear();
                array = (WJA)jsonToken["controlPoints"];
                // Any leftover one or two values that do not make a full x,y,z triple are ignored.
                for (int i = 0; i < array.Count - 2; i += 3)
                {
                    Data.ControlPoints.Add(new Data.Point3d(
                        (double)array[i], (double)array[i + 1], (double)array[i + 2]
                    ));
                }

                // Weight: optional, test for presence in json object.
                Data.Weights.Clear();
                // The as-cast yields null both when weights are absent and when they are not an
                // array, so both cases leave Weights empty.
                array = jsonToken["weights"] as WJA;
                if (array != null)
                {
                    foreach (WJT wjt in array)
                    {
                        var weight = (double)wjt;
                        Data.Weights.Add(weight);
                    }
                }

                // optional: set before final - do not reset.
                Data.UserRange = !Data.IsDefaultRange;
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing B-spline curve JSON.", e);
            }
        }


        // ToChangeSetJSON
        /// <summary>
        /// A method to produce ChangeSet WJT from this BCurve.
        /// </summary>
        /// <param name="includeTypeId">Typed JSON wrapper requested (if not already present on stack).</param>
        /// <returns>The ChangeSet JSON object.</returns>
        /// <exception>May throw exceptions.</exception>
        internal override WJO ToChangeSetJSON(bool includeTypeId = false)
        {
            // Data is required here, because the range, knots and control points are all read from
            // it below.
            if (Data == null)
            { throw new JSONSerializeException("Null data object on serialization."); }
            ParamRange paramRange = new ParamRange { Data = Data.Range };

            WJA knots = new WJA();
            foreach (double knot in Data.Knots)
            {
                knots.Add(knot);
            }

            WJA controlPoints = new WJA();
            foreach (Data.Point3d point3d in Data.ControlPoints)
            {
                // Each point is written flattened as x, y, z, which matches the triple-wise
                // reading done by the parsers.
                controlPoints.Add(point3d.X);
                controlPoints.Add(point3d.Y);
                controlPoints.Add(point3d.Z);
            }

            WJA weights = new WJA();
            foreach (double weight in Data.Weights)
            {
                weights.Add(weight);
            }

            WJO wjo = new WJO
            {
                [Ids.ParamRange.FullId] = new WJO { ["range"] = paramRange.ToChangeSetJSON()},

                [Ids.Uint32.FullId] = new WJO { ["degree"] = Data.Degree },

                [Ids.Float64.FullArrayId] = new WJO { ["knots"] = knots.ToHFDMArray(), ["controlPoints"] = controlPoints.ToHFDMArray() }
            };

            // Weights are written only when present, so an empty weight list round-trips as an
            // absent key rather than an empty array.
            if (weights.Count > 0) { wjo[Ids.Float64.FullArrayId]["weights"] = weights.ToHFDMArray(); }

            // A TypeId wrapper is added only when includeTypeId requests it.
            return wjo.ConditionallyType(TypeId, includeTypeId);
        }


        // ToAPSJSON
        /// <summary>
        /// A method to produce lightweight APS WJT from this BCurve.
        /// </summary>
        /// <param name="includeTypeId">Typed JSON wrapper requested (if not already present on stack).</param>
        /// <returns>The APS JSON object.</returns>
        /// <exception>May throw exceptions.</exception>
        internal override WJO ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            { throw new JSONSerializeException("Null data object on serialization."); }
            ParamRange paramRange = new ParamRange { Data = Data.Range };

            WJA knots = new WJA();
            foreach (double knot in Data.Knots)
            {
                knots.Add(knot);
            }

            WJA controlPoints = new WJA();
            foreach (Data.Point3d point3d in Data.ControlPoints)
            {
                controlPoints.Add(point3d.X);
                controlPoints.Add(point3d.Y);
                controlPoints.Add(point3d.Z);
            }

            WJA weights = new WJA();
            foreach (double weight in Data.Weights)
            {
                weights.Add(weight);
            }

            WJO wjo = new WJO
            {
                ["range"] = paramRange.ToAPSJSON(),

                ["degree"] = Data.Degree,

                ["knots"] = knots,
                ["controlPoints"] = controlPoints
            };

            // Weights are omitted when empty, matching ParseAPSJSON, which treats an absent key as
            // no weights.
            if (weights.Count > 0) { wjo["weights"] = weights; }

            return wjo.ConditionallyType(TypeId, includeTypeId);
        }

        /// <summary>
        /// An Equals() method to handle BCurve object.
        /// </summary>
        /// <param name="obj">A BCurve to check for equality.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Returns false for null and for objects of any other type. Matching instances are
            // compared through Data's == operator.
            BCurve bCurve = obj as BCurve;
            if (bCurve == null)
            { return false; }
            return Data == bCurve.Data; // checks allowances for errors and wrapping.
        }

        // Validate.
        /// <summary>
        /// A method to validate the components in this BCurve.
        /// </summary>
        public override void Validate()
        {
            // Throws NullReferenceException if Data has not been set.
            Data.Validate();
        }
    }
}
