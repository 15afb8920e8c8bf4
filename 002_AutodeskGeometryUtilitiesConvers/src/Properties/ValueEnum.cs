using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Value representing an enumerated value.
    /// </summary>
    public class ValueEnum : ValueBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="enumSchemaTypeId">Enumerated value schema ID.</param>
        public ValueEnum(string enumSchemaTypeId)
            {
                EnumSchemaTypeId = enumSchemaTypeId;
            }

        /// <summary>
        /// Unique ID for enumerated value from Schema.
        /// </summary>
        public string EnumSchemaTypeId { get; internal set; }

        /// <summary>
        /// Add an enumerated value.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <exception cref="PropertiesDataException">Thrown when an enumerated key is being added more than once.</exception>
        public void AddValue(string value)
        {
            // Values must be unique because they are looked up by position and duplicates would be
            // ambiguous. The check is an ordinal, case-sensitive list search.
            if (_enumValues.Contains(value))
                throw new PropertiesDataException("Enum values must be unique.");
            _enumValues.Add(value);
        }

        /// <summary>
        /// Accesses the enumerated value at index i.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Enumerated value.</returns>
        /// <exception cref="PropertiesDataException">Thrown when the index is out of bounds.</exception>
        public string ValueAt(int index)
        {
            if (index < 0 || index >= _enumValues.Count)
                throw new PropertiesDataException("Enum value index out of range.");
            return _enumValues[index];
        }

        /// <summary>
        /// Access the enumerated value at index i.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Enumerated value.</returns>
        /// <exception cref="PropertiesDataException">Thrown when the index is out of bounds.</exception>
        public string this[int index] => ValueAt(index);

        /// <summary>
        /// Number of enumerated values.
        /// </summary>
        public int Count => _enumValues.Count;

        // ======= SERIALIZATION FUNCTIONS =========

        internal ValueEnum(JObject jObj)
            {
                FromJSON(jObj);
            }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "ENUM",
                ["enumSchemaTypeId"] = EnumSchemaTypeId,
                ["values"] = JArray.FromObject(_enumValues)
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            if (jObj == null)
                return;
 
            // A missing schema ID becomes an empty string, not null.
            EnumSchemaTypeId = jObj["enumSchemaTypeId"]?.ToString() ?? string.Empty;

            var jValues = jObj["values"] as JArray;
            if (jValues != null)
            {
                foreach (var jValue in jValues)
                {
                    // Null entries are read as empty strings. A repeated entry in the JSON throws
                    // from AddValue and stops loading.
                    var value = jValue?.ToString() ?? string.Empty;
                    AddValue(value);
                }
            }
        }

        /// <summary>
        /// Insertion order is kept, so an index refers to the order in which values were added or
        /// loaded.
        /// </summary>
        List<string> _enumValues = new List<string>();
    }
}
