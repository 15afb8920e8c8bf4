/*
 * Wraps one boolean, serialized as a "BOOL"-typed object with the value under "value".
 */
using System;

using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Value contianing boolean value.
    /// </summary>
    public class ValueBool : ValueBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">Boolean value.</param>
        public ValueBool(bool value)
            {
                Value = value;
            }

        /// <summary>
        /// Boolean value.
        /// </summary>
        public bool Value { get; internal set; }

        // ======= SERIALIZATION FUNCTIONS =========
        internal ValueBool(JObject jObj)
            {
                FromJSON(jObj);
            }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "BOOL",
                ["value"] = Value
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A missing "value" leaves the default false. A present token that cannot convert to
            // bool makes the explicit cast throw.
            if (jObj?["value"] != null)
                Value = (bool)jObj["value"];
        }
    }
}
