/*
 * Wraps a string property value. ToJSON writes type STRING with the text under value, and FromJSON
 * reads it back.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates a string
    /// </summary>
    public class ValueString : ValueBase
    {
        public ValueString(string value)
        {
            Value = value;
        }

        internal ValueString(JObject jObj)
        {
            FromJSON(jObj);
        }

        public string Value { get; internal set; }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "STRING",
                ["value"] = Value
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A token that is not a string is kept as its text, so the number 5 becomes "5". A
            // missing key leaves Value unchanged.
            if (jObj?["value"] is not null)
                Value = jObj["value"].ToString();
        }
    }
}
