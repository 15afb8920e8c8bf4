/*
 * Defines a property that groups value IDs. It keeps a ValueIdSet, writes and reads it under the
 * "values" key with a "SET" type tag, and during database validation checks that each property-ID
 * entry names a property present in the database. After construction the label cannot be changed
 * through the setter, because the override throws.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Represent a property set.
    /// </summary>
    public class PropertySet : Property
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">ID of the property.</param>
        /// <param name="label">User visible string.</param>
        /// <param name="values">Value IDs contained in set.</param>
        public PropertySet(string id, string label, ValueIdSet values) : base(id, label)
        {
            Values = values;
        }

        /// <summary>
        /// User visible string for the property.
        /// Overrides base method.
        /// </summary>
        public override string Label
        {
            get
            {
                return base.Label;
            }
            set
            {
                // Throwing here fixes the label after construction. The constructor and base
                // FromJSON write the backing field directly, so building and loading still set it.
                throw new ReadOnlyPropertyException("Label on property set is read-only.");
            }
        }

        /// <summary>
        /// Value IDs contained in set.
        /// </summary>
        public ValueIdSet Values { get; internal set; } = new ValueIdSet();

        // ======= SERIALIZATION FUNCTIONS =========
        internal PropertySet(JObject jObj)
        {
            // The parameterless base constructor runs first, so if the JSON has no "id" the
            // property keeps the random GUID ID from the base initializer.
            FromJSON(jObj);
        }

        internal override void FromJSON(JObject jObj)
        {
            base.FromJSON(jObj);
            var jValues = jObj?["values"] as JObject;
            // If "values" is missing or not an object, the empty initial set stays. If it parses
            // to another value type or an unknown type, an empty set is used instead.
            if (jValues != null)
                Values = (ValueBase.CreateFromJSON(jValues) as ValueIdSet) ?? new ValueIdSet();
        }

        internal override JObject ToJSON()
        {
            var jObj = base.ToJSON();
            // Property.CreateFromJSON matches this tag, ignoring case, to rebuild a PropertySet.
            jObj["type"] = "SET";
            jObj["values"] = Values.ToJSON();
            return jObj;    
        }

        internal override void Validate(PropertyDatabase database)
        {
            base.Validate(database);

            if (string.IsNullOrWhiteSpace(Label))
                throw new PropertiesDataException("PropertySet label cannot be null or empty.");

            // JSON loading can produce an empty set, and validation rejects it here.
            if(Values.Count == 0)
            {
                throw new PropertiesDataException("PropertySet cannot be empty.");
            }

            // Only entries typed as property IDs are checked against the database, and other
            // entries pass. Validation stops at the first missing ID.
            foreach (ValueId item in Values)
            {
                if(item.Type == ValueId.TypeEnum.PropertyId)
                {
                    if( !database.Contains(item.ID))
                        throw new PropertyDefinitionException($"The id '{item.ID}' that does not exist in the property database.");
                }
            }

        }
    }
}
