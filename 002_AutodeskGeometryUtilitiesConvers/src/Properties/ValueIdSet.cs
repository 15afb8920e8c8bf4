/*
 * Stores an ordered list of ValueId items as a property value and converts it to and from JSON of
 * type VALUEIDSET with a values array. Items come in through Add or FromJSON. Indexing goes
 * through At, and enumeration yields the items in insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates a list of <see cref="ValueId"/>, each of which is ether a Property or a PropertyObject.
    /// </summary>
    public class ValueIdSet : ValueBase, IEnumerable<ValueId>
    {
        private List<ValueId> _values = new List<ValueId>();

        public ValueIdSet()
        {
        }

        internal ValueIdSet(JObject jObj)
        {
            FromJSON(jObj);
        }
        public void Add(ValueId valueId)
        {
            _values.Add(valueId);
        }

        /// <summary>
        /// Access an item at the provided index.
        /// </summary>
        /// <param name="index">The index of the element to retrieve</param>
        /// <returns>The item at <paramref name="index"/> </returns>
        public ValueId At(int index)
        {
            // Example: with 3 items, an index of 3 or -1 throws PropertiesDataException instead of
            // ArgumentOutOfRangeException.
            if (index < 0 || index >= _values.Count)
                throw new PropertiesDataException("ValueIdSet index out of range.");

            return _values[index];
        }

        public ValueId this[int index] => At(index);

        public int Count => _values.Count;

        internal override JObject ToJSON()
        {
            var obj = new JObject
            {
                ["type"] = "VALUEIDSET"
            };
            var values = new JArray();
            // Adding the converted list places each item's object in the array as its own element,
            // in list order.
            values.Add(_values.ConvertAll(valueId => valueId.ToJSON()));
            obj["values"] = values;
            return obj;
        }

        public IEnumerator<ValueId> GetEnumerator()
        {
            foreach (var valueId in _values)
                yield return valueId;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void FromJSON(JObject jObj)
        {
            if (jObj is null)
                return;

            if (jObj["values"] is JArray values)
            {
                // Non-object entries are skipped.
                foreach (var jItem in values.OfType<JObject>())
                {
                    // Entries that CreateFromJSON does not turn into a ValueId are dropped. Items
                    // are appended after any already in the list.
                    if (CreateFromJSON(jItem) is ValueId item)
                    {
                        Add(item);
                    }
                }
            }
        }
    }
}
