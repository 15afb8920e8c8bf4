using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Value containing binary value.
    /// </summary>
    internal class ValueBinary : ValueBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">Binary value.</param>
        public ValueBinary(byte[] value)
            {
                // The array is stored as given, not copied.
                Value = value;
            }

        /// <summary>
        /// Binary value.
        /// </summary>
        public byte[] Value { get; internal set; }

        // ======= SERIALIZATION FUNCTIONS =========
        internal ValueBinary(JObject jObj)
            {
                FromJSON(jObj);
            }

        /// <summary>
        /// Only the type tag is written, and the bytes are not stored.
        /// </summary>
        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "BINARY"
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            Value = new byte[0];
        }
    }
}
