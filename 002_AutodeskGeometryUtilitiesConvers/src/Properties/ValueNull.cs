/*
 * Represents an empty property value. It serializes to an object holding only type NULL, and
 * reading JSON sets nothing because there is no payload.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    public class ValueNull : ValueBase
    {
        public ValueNull()
        {
        }

        internal ValueNull(JObject jObj)
        {
            FromJSON(jObj);
        }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "NULL"
            };
        }

        internal override void FromJSON(JObject jObj)
        {
        }
    }
}
