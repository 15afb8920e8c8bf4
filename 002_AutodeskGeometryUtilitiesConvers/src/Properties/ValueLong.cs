/*
 * Wraps a long property value. ToJSON writes type LONG with the number under value, and FromJSON
 * reads it back.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates an long
    /// </summary>
    public class ValueLong : ValueBase
    {
        public ValueLong(long value)
        {
            Value = value;
        }

        internal ValueLong(JObject jObj)
        {
            FromJSON(jObj);
        }

        public long Value { get; internal set; }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "LONG",
                ["value"] = Value
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A missing key leaves Value unchanged. The explicit cast throws when the token cannot
            // be converted to long.
            if (jObj?["value"] is not null)
                Value = (long)jObj["value"];
        }
    }

}
