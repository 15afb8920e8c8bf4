/*
 * Reads and writes a parameter range, meaning a range type plus low and high bounds, in change-set
 * and APS JSON, and stores it as a Data.ParamRange. The change-set form keeps the bounds under the
 * Float64 type id and stores the type as an integer under an enum key whose name differs between
 * schema versions. The APS form uses plain keys and writes the type by name. Ellipse and Line
 * create one of these for each range they read or write.
 */
using System;
using Newtonsoft.Json.Linq;

using Autodesk.GeometryPrimitives.IO.Components;
using Autodesk.GeometryPrimitives.IO.JSON;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    public class ParamRange : Base
    {
        #region Constructors

        public ParamRange()
        {

        }

        /// <summary>
        /// Parse the JSON to initialize the object
        /// </summary>
        /// <param name="json">A JSON string representation of an object</param>
        public ParamRange(String json)
        {
            Parse(json);
        }

        public ParamRange(string version, JToken jsonToken)
        {
            Parse(version, jsonToken);
        }

        #endregion

        #region Properties

        public new Data.ParamRange Data
        {
            get { return (Data.ParamRange)base.Data; }
            set { base.Data = value; }
        }

        public override TypeId TypeId { get { return DXTypes.Ids.ParamRange; } }

        /// <summary>
        /// False when no data is set; otherwise defers to the data object's own check.
        /// </summary>
        public Boolean IsValid { get { return Data != null && Data.IsValid; } }

        #endregion

        #region Methods

        internal override void ParseChangeSetJSON(String version, JToken jsonToken)
        {
            switch (version)
            {
                case "1.0.0":
                    try
                    {
                        Double high = (Double)jsonToken[DXTypes.Ids.Float64.FullId]["high"];
                        Double low = (Double)jsonToken[DXTypes.Ids.Float64.FullId]["low"];
                        // Version 1.0.0 stores the type under the literal key enum<Enum> as an
                        // integer that is cast straight to the enum. This cast does not reject an
                        // integer that has no named member.
                        Data.ParamRange.RangeType type = (Data.ParamRange.RangeType)(Int32)jsonToken["enum<Enum>"]["type"];
                        
                        Data = new Data.ParamRange(type,low,high);
                    }
                    catch (Exception ex) { throw new JSONParseException("Error parsing paramrange JSON.", ex); }
                    break;

                case "2.0.0":
                    try
                    {
                        Double high = (Double)jsonToken[DXTypes.Ids.Float64.FullId]["high"];
                        Double low = (Double)jsonToken[DXTypes.Ids.Float64.FullId]["low"];
                        // Version 2.0.0 embeds the ParamRangeType full id in the enum key instead.
                        // The bounds are read the same way in both versions.
                        Data.ParamRange.RangeType type = (Data.ParamRange.RangeType)(Int32)jsonToken["enum<" + DXTypes.Ids.ParamRangeType.FullId + ">"]["type"];

                        Data = new Data.ParamRange(type, low, high);
                    }
                    catch (Exception ex) { throw new JSONParseException("Error parsing paramrange JSON.", ex); }
                    break;

                default:
                    throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");

            }
        }

        internal override void ParseAPSJSON(JToken jsonToken)
        {
            try
            {
                Data.ParamRange.RangeType type;
                // The type arrives as a name, matching the ToString output written by ToAPSJSON. A
                // missing or unknown name makes TryParse fail, and the thrown error is wrapped as
                // JSONParseException.
                if (!Enum.TryParse<Data.ParamRange.RangeType>((String)jsonToken["type"], out type))
                {
                    throw new Exception("Could not parse Range Type");
                }
                Double high = (Double)jsonToken["high"];
                Double low = (Double)jsonToken["low"];
                Data = new Data.ParamRange(type, low, high);
            }
            catch (Exception ex) { throw new JSONParseException("Error parsing paramrange JSON.", ex); }
        }

        internal override JObject ToChangeSetJSON(Boolean includeTypeId = false)
        {
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            // Example: low 0 and high 1 give {Float64 id: {high: 1, low: 0}} before the type entry
            // is added.
            JObject obj = new JObject()
            {
                [DXTypes.Ids.Float64.FullId] = new JObject()
                        {
                            ["high"] = Data.High,
                            ["low"] = Data.Low
                        }
            };
            // The layout follows the global DXTypes.Schema setting, not any argument. V1 writes
            // the enum<Enum> key, V2 writes the ParamRangeType-based key, and any other value
            // writes no type entry.
            if(DXTypes.Schema == SchemaVersion.V1)
            {
                obj["enum<Enum>"] = new JObject()
                        {
                            ["type"] = (Int32)Data.Type
                        };
            }
            else if (DXTypes.Schema == SchemaVersion.V2)
            {
                obj["enum<" + DXTypes.Ids.ParamRangeType.FullId + ">"] = new JObject()
                        {
                            ["type"] = (Int32)Data.Type
                        };
            }
            return obj.ConditionallyType(TypeId, includeTypeId);
        }

        internal override JObject ToAPSJSON(Boolean includeTypeId = false)
        {
            if (Data == null) { throw new JSONSerializeException("Null data object on serialization."); }

            // Example: low 0 and high 1 serialize as high 1, low 0, and type holding the enum
            // member's name as text.
            return (new JObject()
            {
                ["high"] = Data.High,
                ["low"] = Data.Low,
                ["type"] = Data.Type.ToString(),
            }).ConditionallyType(TypeId, includeTypeId);
        }
        #endregion

        #region Overrides

        public override bool Equals(Object? obj)
        {
            // Objects that are not a ParamRange, null included, are unequal. Otherwise == decides
            // between the two Data.ParamRange values.
            if (obj is not ParamRange pr) { return false; }

            return this.Data == pr.Data;
        }
        #endregion
    }
}
