/*
 * Converts a B-spline curve between its in-memory PrimitivesAPI.BCurve data and two JSON layouts.
 * In the ChangeSet layout, values sit under type-id keys such as the Float64 array id. In the APS
 * layout, they sit under plain keys. Each parse method builds a new Data object and fills it with
 * the range, degree, knots, control points (stored as flat x/y/z triples) and optional weights. It
 * then derives UserRange. The two serializers write the same fields back in the matching layout,
 * so a curve without weights round-trips with no weights key.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;
using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    public class BCurve : Curve
    {
        public BCurve() : base() { }
        public BCurve(string json) => Parse(json);
        public BCurve(string version, JToken jsonToken) => Parse(version, jsonToken);
        /// <summary>
        /// Hides the base Data with a typed view; the getter's explicit cast throws if the base
        /// holds a different primitive type.
        /// </summary>
        new public PrimitivesAPI.BCurve Data { get => (PrimitivesAPI.BCurve)base.Data; set => base.Data = value; }

        public override TypeId TypeId => DXTypes.Ids.BCurve;

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Any other version goes to the else branch, whose JSONVersionException is outside the
            // try and so is not wrapped in JSONParseException.
            if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
            {
                try
                {
                    // Pass along the declared Type value in the ChangeSet format.
                    var (paramRangeType, paramRangeToken) = ((JObject)jsonToken).LookupTypedProperty(DXTypes.Ids.ParamRange);

                    // Create ParamRange object.
                    ParamRange paramRange = new ParamRange(paramRangeType, paramRangeToken["range"]);

                    // Create empty BPrimitivesAPI.BCurve
                    Data = new PrimitivesAPI.BCurve()
                    {
                        Range = paramRange.Data
                    };

                    // Parse degree
                    Data.Degree = (int)jsonToken[DXTypes.Ids.Uint32.FullId]["degree"];

                    Data.Knots.Clear();
                    // Parse knots
                    JArray arrayObject;
                    // Knots are read from the Float64 array group that FromArrayObject resolves;
                    // each token is cast to double, so a non-numeric entry throws and is wrapped
                    // below.
                    arrayObject = jsonToken.FromArrayObject("knots", DXTypes.Ids.Float64);
                    foreach (JToken knotToken in arrayObject)
                    {
                        double knotVal = (double)knotToken;
                        Data.Knots.Add(knotVal);
                    }

                    Data.ControlPoints.Clear();
                    // Parse control points
                    arrayObject = jsonToken.FromArrayObject("controlPoints", DXTypes.Ids.Float64);
                    // Coordinates arrive as one flat list, three per point; stopping at Count - 2
                    // drops a trailing partial triple. For example, with 7 values, i takes 0 and
                    // 3, giving two points, and the value at index 6 is ignored.
                    for (int i = 0; i < arrayObject.Count - 2; i += 3)
                    {
                        Data.ControlPoints.Add(new Point3d((double)arrayObject[i], (double)arrayObject[i + 1], (double)arrayObject[i + 2]));
                    }

                    Data.Weights.Clear();
                    // Parse weights
                    if (jsonToken[DXTypes.Ids.Float64.FullArrayId] is JObject testWeightsObj && testWeightsObj.ContainsKey("weights"))
                    {
                        arrayObject = jsonToken.FromArrayObject("weights", DXTypes.Ids.Float64);
                        foreach (JToken weightToken in arrayObject)
                        {
                            double weightVal = (double)weightToken;
                            Data.Weights.Add(weightVal);
                        }
                    }

                    // Computed after every field is filled in, so it reflects the parsed range and
                    // knots rather than the empty object's defaults.
                    Data.UserRange = !Data.IsDefaultRange;
                }
                catch (Exception ex)
                {
                    // Missing keys, bad casts and nested parser errors all surface as this one
                    // exception type, with the cause kept as the inner exception.
                    throw new JSONParseException("Error parsing B-spline curve JSON.", ex);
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
                // Create ParamRange object.
                ParamRange paramRange = new ParamRange();
                // The APS layout keeps the range directly under "range", with no typed-property
                // lookup as in the ChangeSet path.
                paramRange.ParseAPSJSON(jsonToken["range"]);

                // Create empty BPrimitivesAPI.BCurve
                Data = new PrimitivesAPI.BCurve()
                {
                    Range = paramRange.Data
                };

                // Parse degree
                Data.Degree = (int)jsonToken["degree"];

                Data.Knots.Clear();
                // Parse knots
                JArray valueArray = (JArray)jsonToken["knots"];
                foreach (JToken knotToken in valueArray)
                {
                    double knotVal = (double)knotToken;
                    Data.Knots.Add(knotVal);
                }

                Data.ControlPoints.Clear();
                // Parse control points
                valueArray = (JArray)jsonToken["controlPoints"];
                // Same triple grouping as the ChangeSet path; for example, 6 values give points
                // (0,1,2) and (3,4,5).
                for (int i = 0; i < valueArray.Count - 2; i += 3)
                {
                    Data.ControlPoints.Add(new Point3d((double)valueArray[i], (double)valueArray[i + 1], (double)valueArray[i + 2]));
                }

                Data.Weights.Clear();
                // Parse weights
                if (jsonToken["weights"] is JArray weightArray)
                {
                    foreach (JToken weightToken in weightArray)
                    {
                        double weightVal = (double)weightToken;
                        Data.Weights.Add(weightVal);
                    }
                }

                Data.UserRange = !Data.IsDefaultRange;
            }
            catch (Exception ex)
            {
                throw new JSONParseException("Error parsing B-spline curve JSON.", ex);
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            // A null Data throws instead of producing an empty object.
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            ParamRange paramRange = new ParamRange()
            {
                Data = Data.Range
            };

            var knotArray = new JArray();
            var pointsArray = new JArray();
            var weightsArray = new JArray();

            foreach (var knot in Data.Knots)
                knotArray.Add(knot);

            foreach (var cp3d in Data.ControlPoints)
            {
                pointsArray.Add(cp3d.X);
                pointsArray.Add(cp3d.Y);
                pointsArray.Add(cp3d.Z);
            }

            foreach (var weight in Data.Weights)
                weightsArray.Add(weight);

            // ChangeSet groups each value under the type id of its kind: the range under
            // ParamRange, the degree under Uint32, and the arrays under the Float64 array id, each
            // converted with ToHFDMArray.
            var result = new JObject
            {
                [DXTypes.Ids.ParamRange.FullId] = new JObject
                {
                    ["range"] = paramRange.ToChangeSetJSON(false)
                },
                [DXTypes.Ids.Uint32.FullId] = new JObject
                {
                    ["degree"] = Data.Degree
                },
                [DXTypes.Ids.Float64.FullArrayId] = new JObject
                {
                    ["knots"] = knotArray.ToHFDMArray(),
                    ["controlPoints"] = pointsArray.ToHFDMArray()
                }
            };

            // Weights are written only when present, which matches the parsers treating a missing
            // key as an empty list.
            if (weightsArray.Count > 0)
                result[DXTypes.Ids.Float64.FullArrayId]["weights"] = weightsArray.ToHFDMArray();

            return result.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            ParamRange paramRange = new ParamRange()
            {
                Data = Data.Range
            };

            var knotArray = new JArray();
            var pointsArray = new JArray();
            var weightsArray = new JArray();

            foreach (var knot in Data.Knots)
                knotArray.Add(knot);

            foreach (var cp3d in Data.ControlPoints)
            {
                pointsArray.Add(cp3d.X);
                pointsArray.Add(cp3d.Y);
                pointsArray.Add(cp3d.Z);
            }

            foreach (var weight in Data.Weights)
                weightsArray.Add(weight);

            // The APS form uses plain keys and raw JArrays, with no type-id grouping or HFDM
            // conversion.
            var result = new JObject
            {
                ["range"] = paramRange.ToAPSJSON(false),
                ["degree"] = Data.Degree,
                ["knots"] = knotArray,
                ["controlPoints"] = pointsArray
            };

            if (weightsArray.Count > 0)
                result["weights"] = weightsArray;

            return result.ConditionallyType(TypeId, includeTypeId);
        }

        public override bool Equals(object obj)
        {
            // Equality delegates to == on the two Data objects, so the result follows whatever
            // that operator does for PrimitivesAPI.BCurve.
            if (!(obj is BCurve geomObj))
                return false;

            return (Data == geomObj.Data);
        }

        public override void Validate()
        {
            // Delegates to the data's own checks; Data must be set first, because a null Data
            // makes this call throw.
            Data.Validate();
        }
    }


}
