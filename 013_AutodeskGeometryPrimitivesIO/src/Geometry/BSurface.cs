using System;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    using Data;
    using JSON;

    /// <summary>
    /// Reads and writes a B-spline surface in the flat format only; this class has no change-set
    /// override.
    /// </summary>
    public class BSurface : Surface
    {
        public BSurface()
        {
        }

        public BSurface(string json)
        {
            Parse(json);
        }

        public BSurface(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        public new Data.BSurface Data
        {
            get { return (Data.BSurface)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId
        {
            get { return DXTypes.Ids.BSurface; }
        }

        /// <summary>
        /// Any failure, including a missing key or a value that won't cast, is rethrown as
        /// JSONParseException with the original as inner exception.
        /// </summary>
        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                var uRange = new ParamRange();
                uRange.ParseAPSJSON(jsonToken["uRange"]);

                var vRange = new ParamRange();
                vRange.ParseAPSJSON(jsonToken["vRange"]);

                var uDegree = (int)jsonToken["uDegree"];
                var vDegree = (int)jsonToken["vDegree"];

                // Data is replaced before the knots and points are appended, so the lists start
                // from whatever the new object holds.
                Data = new()
                {
                    URange = uRange.Data,
                    VRange = vRange.Data,
                    UDegree = uDegree,
                    VDegree = vDegree,
                };

                JArray jArray = (JArray)jsonToken["uKnots"];
                foreach (var k in jArray)
                {
                    double knot = (double)k;
                    Data.UKnots.Add(knot);
                }

                jArray = (JArray)jsonToken["vKnots"];
                foreach (var k in jArray)
                {
                    double knot = (double)k;
                    Data.VKnots.Add(knot);
                }

                // Control points arrive flattened as x,y,z triples.
                Data.ControlPoints.Clear();
                jArray = (JArray)jsonToken["controlPoints"];
                // The bound Count - 2 drops a trailing partial triple: with 7 numbers, points are
                // read at 0 and 3 and the last value is ignored.
                for (int i = 0; i < jArray.Count - 2; i += 3)
                {
                    Data.ControlPoints.Add(new((double)jArray[i], (double)jArray[i+1], (double)jArray[i+2]));
                }

                // Weights are optional; when absent the list stays empty.
                if (jsonToken["weights"] is JArray weightsArray)
                {
                    foreach (var w in weightsArray)
                    {
                        double wVal = (double)w;
                        Data.Weights.Add(wVal);
                    }
                }

                // A range counts as user-set only when it differs from the default range.
                Data.UserURange = !Data.IsDefaultURange;
                Data.UserVRange = !Data.IsDefaultVRange;
            }
            catch(Exception e)
            {
                throw new JSONParseException("Error parsing B-spline surface JSON.", e);
            }
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }
            var uRange = new ParamRange()
            {
                Data = Data.URange
            };
            var vRange = new ParamRange()
            {
                Data = Data.VRange
            };

            JArray uKnotsArray = new();
            foreach (var k in Data.UKnots)
            {
                uKnotsArray.Add(k);
            }

            JArray vKnotsArray = new();
            foreach (var k in Data.VKnots)
            {
                vKnotsArray.Add(k);
            }

            JArray cpsArray = new();
            foreach (var cp in Data.ControlPoints)
            {
                cpsArray.Add(cp.X);
                cpsArray.Add(cp.Y);
                cpsArray.Add(cp.Z);
            }

            JArray wArray = new();
            foreach (var wt in Data.Weights)
            {
                wArray.Add(wt);
            }

            JObject jObject = new()
            {
                ["uRange"] = uRange.ToAPSJSON(false),
                ["vRange"] = vRange.ToAPSJSON(false),
                ["uDegree"] = Data.UDegree,
                ["vDegree"] = Data.VDegree,
                ["uKnots"] = uKnotsArray,
                ["vKnots"] = vKnotsArray,
                ["controlPoints"] = cpsArray
            };
            // Weights are written only when present, matching the optional read above.
            if (wArray.Count > 0)
            {
                jObject["weights"] = wArray;
            }

            return jObject.ConditionallyType(TypeId, includeTypeId);
        }

        public override bool Equals(object? obj)
        {
            if (obj is not BSurface bSurface)
            {
                return false;
            }

            // Uses the == operator of the data type, so equality follows that type's definition.
            return this.Data == bSurface.Data;
        }

        public override void Validate()
        {
            Data.Validate();
        }
    }
}
