/*
 * Wraps one double, serialized as a "DOUBLE"-typed object with the value under "value".
 */
using System;

using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Value containing a double value.
    /// </summary>
    public class ValueDouble : ValueBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">Double value.</param>
        public ValueDouble(double value)
            {
                Value = value;
            }

        /// <summary>
        /// Double value.
        /// </summary>
        public double Value { get; internal set; }

        // ======= SERIALIZATION FUNCTIONS =========
        internal ValueDouble(JObject jObj)
            {
                FromJSON(jObj);
            }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "DOUBLE",
                ["value"] = Value
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A missing "value" leaves 0. Integer JSON numbers convert as well, so 3 becomes 3.0,
            // but a present token that cannot convert makes the cast throw.
            if (jObj?["value"] != null)
                Value = (double)jObj["value"];
        }
    }
}
