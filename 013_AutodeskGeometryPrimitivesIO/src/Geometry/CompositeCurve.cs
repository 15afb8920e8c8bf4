/*
 * Converts a curve made of other curves between its data object and two JSON layouts.
 * ObjectFactory turns each child curve into its own reader/writer object, which serializes it, so
 * the composite handles only its parameter range and the ordered list of children. The change-set
 * layout holds the range under the ParamRange group and the children in a CurveArray. The flat
 * layout uses a plain range property and a curves array whose elements each carry their type id.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
    using Data = Autodesk.GeometryUtilities.PrimitivesAPI;
    using JSON;

    public class CompositeCurve : Curve
    {

        public CompositeCurve()
        {
        }

        public CompositeCurve(string json)
        {
            Parse(json);
        }

        public CompositeCurve(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        public new Data.CompositeCurve Data
        {
            get { return (Data.CompositeCurve)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId
        {
            get { return DXTypes.Ids.CompositeCurve; }
        }

        internal override void ParseChangeSetJSON(string version, JToken jsonToken)
        {
            if (version == "1.0.0" || version == "2.0.0")
            {
                try
                {
                    var (rangeVersion, rangeToken) = ((JObject)jsonToken).LookupTypedProperty(DXTypes.Ids.ParamRange);
                    var uRange = new ParamRange(rangeVersion, rangeToken["range"]);

                    // The top level composite (only!) MUST contain ONLY the CurveArray.
                    // It is the designated wrapper for the curves containment hierarchy.
                    var curveArray = new CurveArray(jsonToken[CurveArray.PropertyName], "curves");

                    Data = new()
                    {
                        Range = uRange.Data
                    };
                    // Children are appended in array order, so the composite keeps the sequence in
                    // which the children were stored.
                    foreach (Curve curve in curveArray)
                    {
                        Data.Curves.Add(curve.Data);
                    }
                }
                catch (Exception e)
                {
                    throw new JSONParseException("Error parsing composite curve JSON.", e);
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
                var uRange = new ParamRange();
                uRange.ParseAPSJSON(jsonToken["range"]);

                Data = new()
                {
                    Range = uRange.Data
                };
                // A missing curves property casts to null and the foreach throws, which surfaces
                // as JSONParseException; an empty array gives a composite with no children.
                foreach (var curve in (JArray?)jsonToken["curves"])
                {
                    // Each element's concrete curve type is chosen by ObjectFactory from the
                    // element itself.
                    var iCurve = JSON.ObjectFactory.FromObjectTypeId<Curve>(curve);
                    Data.Curves.Add(iCurve.Data);
                }
            }
            catch (Exception e)
            {
                throw new JSONParseException("Error parsing CompositeCurve curve JSON.", e);
            }
        }

        internal override JObject ToChangeSetJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }
            var uRange = new ParamRange()
            {
                Data = Data.Range
            };

            // The top level composite (only!) MUST contain ONLY the CurveArray.
            // It is the designated wrapper for the curves containment hierarchy.
            CurveArray curveArray = new();
            (from crv in Data.Curves
            select (Curve)ObjectFactory.ToIOObject(crv)).ToList().ForEach(crv => curveArray.Add(crv));

            // The children were mapped through ObjectFactory.ToIOObject and cast to Curve above,
            // so a factory result that is not a Curve throws InvalidCastException; children keep
            // their list order.
            JObject jObject = new();
            jObject[DXTypes.Ids.ParamRange.FullId] = new JObject()
            {
                ["range"] = uRange.ToChangeSetJSON(false)
            };

            // Children are written under CurveArray.PropertyName with the name curves, the same
            // pair ParseChangeSetJSON passes when rebuilding the CurveArray.
            jObject[CurveArray.PropertyName] = curveArray.ToHFDMArray("curves");

            return jObject.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(bool includeTypeId = false)
        {
            if (Data == null)
            {
                throw new JSONSerializeException("Null data object on serialization.");
            }
            var uRange = new ParamRange()
            {
                Data = Data.Range
            };

            var curvesArray = new JArray();
            Data.Curves.ForEach(crv =>
            {
                // Each child is written with includeTypeId set, so its element carries the type id
                // that ParseAPSJSON hands to ObjectFactory.FromObjectTypeId.
                curvesArray.Add(JSON.ObjectFactory.ToIOObject(crv).ToAPSJSON(true));
            });
            return new JObject()
            {
                ["range"] = uRange.ToAPSJSON(false),
                ["curves"] = curvesArray
            }.ConditionallyType(TypeId, includeTypeId);
        }

        /// <summary>
        /// True only for another CompositeCurve whose Data compares equal with ==.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not CompositeCurve compCrv)
            {
                return false;
            }

            return this.Data == compCrv.Data;
        }

        public override void Validate()
        {
            this.Data.Validate();
        }
    }
}
