/*
 * Wraps an unsigned int property value. ToJSON writes type UINT with the number under value, and
 * FromJSON reads it back.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates an unsigned int
    /// </summary>
    public class ValueUInt : ValueBase
    {
        public ValueUInt(uint value)
        {
            Value = value;
        }

        internal ValueUInt(JObject jObj)
        {
            FromJSON(jObj);
        }

        public uint Value { get; internal set; }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "UINT",
                ["value"] = Value
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A missing key leaves Value unchanged. A negative or too-large number cannot be
            // converted to uint, and the cast throws.
            if (jObj?["value"] is not null)
                Value = (uint)jObj["value"];
        }
    }
}
