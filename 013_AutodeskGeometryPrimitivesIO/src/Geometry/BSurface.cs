/*
 * Converts a B-spline surface between its data object and two JSON layouts: a change-set layout
 * whose values are grouped by type id, and a flat layout with plain named properties. Each parser
 * builds both ranges through ParamRange and creates a fresh data object holding the ranges and
 * degrees. It then appends the knots, the control points and any weights into that object's lists.
 * Each writer reverses this and writes weights only when there are some, so an empty weights list
 * and an absent one read back the same. The user-range flags are never written; both parsers
 * recompute them from the loaded ranges.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    using Data = Autodesk.GeometryUtilities.PrimitivesAPI;
    using JSON;

    /// <summary>
    /// Reads and writes a B-spline surface in the change-set and the flat format.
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

        /// <summary>
        /// Shadows the base Data with the surface data type; the getter casts base.Data, so it
        /// throws InvalidCastException if base.Data was set to some other geometry type through the
        /// base property.
        /// </summary>
        public new Data.BSurface Data
        {
            get { return (Data.BSurface)base.Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Type id that ConditionallyType adds when a writer is called with includeTypeId set.
        /// </summary>
        public override TypeId TypeId
        {
            get { return DXTypes.Ids.BSurface; }
        }

        /// <summary>
        /// Change-set layout, grouped by type id as in the B-spline curve: both ranges under the
        /// ParamRange id, both degrees under Uint32, and knots, control points and weights as
        /// arrays under the Float64 array id.
        /// </summary>
        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            // Only these two version strings are accepted, and both share one layout. The version
            // exception is raised outside the try, so it reaches callers unwrapped. Every failure
            // inside the try, such as a missing key or a bad cast, becomes a JSONParseException
            // that holds the original error.
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    // The range group is found by type id and comes back with its own version, so
                    // each ParamRange is parsed with the version stored for that group.
                    var (rangeVersion, rangeToken) = ((JObject)jsonToken).LookupTypedProperty(DXTypes.Ids.ParamRange);
                    var uRange = new ParamRange(rangeVersion, rangeToken["uRange"]);
                    var vRange = new ParamRange(rangeVersion, rangeToken["vRange"]);

                    // Data is assigned before the loops below because they append straight into
                    // its knot, control-point and weight lists.
                    Data = new()
                    {
                        URange = uRange.Data,
                        VRange = vRange.Data,
                        UDegree = (int)jsonToken[DXTypes.Ids.Uint32.FullId]["uDegree"],
                        VDegree = (int)jsonToken[DXTypes.Ids.Uint32.FullId]["vDegree"],
                    };

                    foreach (var k in jsonToken.FromArrayObject("uKnots", DXTypes.Ids.Float64))
                    {
                        Data.UKnots.Add((double)k);
                    }

                    foreach (var k in jsonToken.FromArrayObject("vKnots", DXTypes.Ids.Float64))
                    {
                        Data.VKnots.Add((double)k);
                    }

                    JArray jArray = jsonToken.FromArrayObject("controlPoints", DXTypes.Ids.Float64);
                    // Control points are a flat x,y,z sequence. The bound Count - 2 reads whole
                    // triples only: with 7 numbers, i takes 0 and 3, giving two points, and the
                    // seventh value is ignored. An empty array gives no points.
                    for (int i = 0; i < jArray.Count - 2; i += 3)
                    {
                        Data.ControlPoints.Add(new((double)jArray[i], (double)jArray[i + 1], (double)jArray[i + 2]));
                    }

                    // Weights are optional: they are read only when the Float64 array group exists
                    // and holds a weights entry; otherwise the list stays empty.
                    if (jsonToken[DXTypes.Ids.Float64.FullArrayId] is JObject arrays && arrays.ContainsKey("weights"))
                    {
                        foreach (var w in jsonToken.FromArrayObject("weights", DXTypes.Ids.Float64))
                        {
                            Data.Weights.Add((double)w);
                        }
                    }

                    // Each flag is true when its range differs from the default, so the flags
                    // follow the stored ranges and are not part of the JSON.
                    Data.UserURange = !Data.IsDefaultURange;
                    Data.UserVRange = !Data.IsDefaultVRange;
                }
                catch (Exception e)
                {
                    throw new JSONParseException("Error parsing B-spline surface JSON.", e);
                }
            }
            else
            {
                throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }

            JArray cpsArray = new();
            foreach (var cp in Data.ControlPoints)
            {
                cpsArray.Add(cp.X);
                cpsArray.Add(cp.Y);
                cpsArray.Add(cp.Z);
            }

            var arrays = new JObject()
            {
                ["uKnots"] = new JArray(Data.UKnots).ToHFDMArray(),
                ["vKnots"] = new JArray(Data.VKnots).ToHFDMArray(),
                ["controlPoints"] = cpsArray.ToHFDMArray()
            };
            // An empty weights list is left out, matching the optional read in ParseChangeSetJSON.
            if (Data.Weights.Count > 0)
            {
                arrays["weights"] = new JArray(Data.Weights).ToHFDMArray();
            }

            // These three groups mirror what ParseChangeSetJSON looks up. ParamRange holds uRange
            // and vRange, Uint32 holds both degrees, and the Float64 array group holds the knots,
            // the control points and any weights.
            return new JObject()
            {
                [DXTypes.Ids.ParamRange.FullId] = new JObject()
                {
                    ["uRange"] = new ParamRange() { Data = Data.URange }.ToChangeSetJSON(false),
                    ["vRange"] = new ParamRange() { Data = Data.VRange }.ToChangeSetJSON(false)
                },
                [DXTypes.Ids.Uint32.FullId] = new JObject()
                {
                    ["uDegree"] = Data.UDegree,
                    ["vDegree"] = Data.VDegree
                },
                [DXTypes.Ids.Float64.FullArrayId] = arrays
            }.ConditionallyType(TypeId, includeTypeId);
        }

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

                Data = new()
                {
                    URange = uRange.Data,
                    VRange = vRange.Data,
                    UDegree = uDegree,
                    VDegree = vDegree,
                };

                // A missing knot property casts to null and the foreach then throws, so uKnots and
                // vKnots are required, unlike weights.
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

                Data.ControlPoints.Clear();
                jArray = (JArray)jsonToken["controlPoints"];
                // This uses the same triple grouping as the change-set parser: trailing values
                // that do not complete a point are dropped.
                for (int i = 0; i < jArray.Count - 2; i += 3)
                {
                    Data.ControlPoints.Add(new((double)jArray[i], (double)jArray[i+1], (double)jArray[i+2]));
                }

                // The pattern match skips weights when the key is absent or is not an array, which
                // leaves the list empty.
                if (jsonToken["weights"] is JArray weightsArray)
                {
                    foreach (var w in weightsArray)
                    {
                        double wVal = (double)w;
                        Data.Weights.Add(wVal);
                    }
                }

                Data.UserURange = !Data.IsDefaultURange;
                Data.UserVRange = !Data.IsDefaultVRange;
            }
            catch(Exception e)
            {
                throw new JSONParseException("Error parsing B-spline surface JSON.", e);
            }
        }

        /// <summary>
        /// Writes the flat layout: each list is copied element by element into a new JArray, and
        /// control points are flattened to x,y,z triples in list order.
        /// </summary>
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
            if (wArray.Count > 0)
            {
                jObject["weights"] = wArray;
            }

            return jObject.ConditionallyType(TypeId, includeTypeId);
        }

        /// <summary>
        /// Equal only to another BSurface whose Data compares equal with ==; any other object,
        /// including null, gives false.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not BSurface bSurface)
            {
                return false;
            }

            return this.Data == bSurface.Data;
        }

        /// <summary>
        /// Delegates to the data object's own checks; if Data is unset, the call throws
        /// NullReferenceException.
        /// </summary>
        public override void Validate()
        {
            Data.Validate();
        }
    }
}
