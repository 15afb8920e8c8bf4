/*
 * Wraps an int property value. ToJSON writes type INT with the number under value, and FromJSON
 * reads it back.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates an int
    /// </summary>
    public class ValueInt : ValueBase
    {
        public ValueInt(int value)
        {
            Value = value;
        }

        internal ValueInt(JObject jObj)
        {
            FromJSON(jObj);
        }

        public int Value { get; internal set; }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "INT",
                ["value"] = Value
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A missing key leaves Value unchanged. The explicit cast throws when the token cannot
            // be converted to int.
            if (jObj?["value"] is not null)
                Value = (int)jObj["value"];
        }
    }
}
