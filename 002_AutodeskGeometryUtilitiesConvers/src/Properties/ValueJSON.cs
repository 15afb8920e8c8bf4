/*
 * Holds a JSON document as a string property value, written as type JSON with the string under
 * value.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates a JSON string
    /// </summary>
    internal class ValueJSON : ValueBase
    {
        public ValueJSON(string jsonString)
        {
            Value = jsonString;
        }

        internal ValueJSON(JObject jObj)
        {
            FromJSON(jObj);
        }

        public string Value { get; internal set; }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "JSON",
                ["value"] = Value
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // ToString on a nested object or array yields its JSON text. A missing key leaves
            // Value unchanged.
            if (jObj?["value"] is not null)
                Value = jObj["value"].ToString();
        }
    }
}
