using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates a plain measure value without an explicitly set unit type.
    /// </summary>
    public class ValueMeasure : ValueBase
    {
        public ValueMeasure(ValueBase value)
        {
            Value = value;
        }

        internal ValueMeasure(JObject jObj)
        {
            FromJSON(jObj);
        }

        /// <summary>
        /// The primitive value backing this measure.
        /// </summary>
        public ValueBase Value { get; internal set; }

        /// <summary>
        /// Value must be set before writing, because a null Value throws here.
        /// </summary>
        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "MEASURE",
                ["value"] = Value.ToJSON()
            };
        }

        /// <summary>
        /// The nested value is rebuilt through CreateFromJSON. If "value" is absent or not an
        /// object, the current Value stays.
        /// </summary>
        internal override void FromJSON(JObject jObj)
        {
            if (jObj?["value"] is JObject jValue)
            {
                Value = CreateFromJSON(jValue);
            }
        }
    }
}
