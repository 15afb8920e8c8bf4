using Newtonsoft.Json.Linq;
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Represents a single property.
    /// </summary>
    public class PropertySingle : Property
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">ID of the property.</param>
        /// <param name="label">User visible string.</param>
        /// <param name="value">Value of the property.</param>
        public PropertySingle(string id, string label, ValueBase value) : base(id, label)
        {
            // The value can be null here. Validate rejects that.
            Value = value;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">ID of the property.</param>
        /// <param name="label">User visible string.</param>
        /// <param name="value">Value of the property.</param>
        /// <param name="sourceType">Describes how this property was derived.</param>
        public PropertySingle(string id, string label, ValueBase value, string sourceType) : base(id, label)
        {
            Value = value;
            SourceType = sourceType;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">ID of the property.</param>
        /// <param name="label">User visible string.</param>
        /// <param name="value">Value of the property.</param>
        /// <param name="sourceType">Describes how this property was derived.</param>
        /// <param name="visible">If true, the property will be visible in the browser.</param>
        public PropertySingle(string id, string label, ValueBase value, string sourceType, bool visible) : base(id, label)
        {
            Value = value;
            SourceType = sourceType;
            // Only this overload sets Visible. Otherwise it stays null and is left out of the
            // JSON.
            Visible = visible;
        }

        /// <summary>
        /// User visible string for the property.
        /// </summary>
        public override string Label
        {
            get
            {
                return base.Label;
            }
            set
            {
                // The label can only be given through the constructor.
                throw new ReadOnlyPropertyException("Label on property single is read-only.");
            }
        }

        /// <summary>
        /// Value of the property.
        /// </summary>
        public ValueBase Value { get; internal set; }

        // ======= SERIALIZATION FUNCTIONS =========

        internal PropertySingle(JObject jObj)
        {
            FromJSON(jObj);
        }

        internal override void FromJSON(JObject jObj)
        {
            base.FromJSON(jObj);
            var jValue = jObj?["value"] as JObject;
            // A missing or unrecognized "value" leaves Value null, which Validate then rejects.
            if (jValue != null)
                Value = ValueBase.CreateFromJSON(jValue);
        }

        internal override JObject ToJSON()
        {
            var jObj = base.ToJSON();
            jObj["type"] = "SINGLE";
            // Throws when Value is null, so validate before serializing.
            jObj["value"] = Value.ToJSON();
            return jObj;
        }

        internal override void Validate(PropertyDatabase database)
        {
            base.Validate(database);

            if (string.IsNullOrWhiteSpace(Label))
                throw new PropertiesDataException("PropertySingle label cannot be null or empty.");

            if (Value == null)
                throw new PropertiesDataException("PropertySingle value cannot be null.");
        }
    }
}
