/*
 * Extends a measure with a UnitType and serializes it as MEASUREWITHUNIT, holding the inner
 * value's JSON and the unit's string form from UnitTypeSchemaMap. The JSON constructor passes a
 * null value to the base and lets FromJSON fill both fields.
 */
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates a measure value together with its unit type.
    /// </summary>
    public class ValueMeasureWithUnit : ValueMeasure
    {
        public ValueMeasureWithUnit(ValueBase value, UnitType units) : base(value)
        {
            Units = units;
        }

        /// <summary>
        /// The cast selects the ValueBase base constructor, because a bare null would be ambiguous
        /// with the JObject overload.
        /// </summary>
        internal ValueMeasureWithUnit(JObject jObj) : base((ValueBase)null)
        {
            FromJSON(jObj);
        }
        public UnitType Units { get; internal set; }

        internal override JObject ToJSON()
        {
            var unitString = UnitTypeSchemaMap.ToStringRepresentation(Units);
            // Only units whose string form starts with autodesk.unit can be written. Any other
            // unit throws SchemaException, so nothing is emitted.
            if (!unitString.StartsWith("autodesk.unit"))
            {
                throw new SchemaException("Unsupported units specified to MeasureWithUnits");
            }

            return new JObject
            {
                ["type"] = "MEASUREWITHUNIT",
                ["value"] = Value.ToJSON(),
                ["units"] = unitString
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            if (jObj is null)
                return;

            if (jObj["value"] is JObject jValue)
            {
                Value = CreateFromJSON(jValue);
            }
            var unitString = jObj["units"]?.ToString();
            // A missing or blank units string reads back as UnitType.Undefined without going
            // through the map.
            Units = string.IsNullOrWhiteSpace(unitString)
                ? UnitType.Undefined
                : UnitTypeSchemaMap.FromStringRepresentation(unitString);
        }
    }
}
