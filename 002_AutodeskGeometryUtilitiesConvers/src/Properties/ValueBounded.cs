/*
 * Holds three nested values: a lower bound, an upper bound and the current value. Each may be any
 * ValueBase type, and each is serialized recursively under its own hyphenated key inside a
 * "BOUNDED" object.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Value containing a value with bounds.
    /// </summary>
    internal class ValueBounded : ValueBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="lowerBound">Lower bound.</param>
        /// <param name="upperBound">Upper bound.</param>
        /// <param name="currentSetValue">Current set value.</param>
        public ValueBounded(ValueBase lowerBound, ValueBase upperBound, ValueBase currentSetValue)
            {
                // No check is made that the current value lies between the bounds or that the
                // three share a type.
                LowerBound = lowerBound;
                UpperBound = upperBound;
                CurrentSetValue = currentSetValue;
            }

        /// <summary>
        /// Lower bound.
        /// </summary>
        public ValueBase LowerBound { get; internal set; }

        /// <summary>
        /// Upper bound.
        /// </summary>
        public ValueBase UpperBound { get; internal set; }

        /// <summary>
        /// Current value.
        /// </summary>
        public ValueBase CurrentSetValue { get; internal set; }

        // ======= SERIALIZATION FUNCTIONS =========
        internal ValueBounded(JObject jObj)
            {
                FromJSON(jObj);
            }

        /// <summary>
        /// All three members must be non-null before serializing, since ToJSON is called on each.
        /// </summary>
        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "BOUNDED",
                ["lower-bound"] = LowerBound.ToJSON(),
                ["upper-bound"] = UpperBound.ToJSON(),
                ["current-value"] = CurrentSetValue.ToJSON()
            };
        }

        /// <summary>
        /// Each key is read on its own. A missing or non-object entry leaves that member unchanged,
        /// which for the JSON constructor means null. An object with an unrecognized type sets the
        /// member to null, because CreateFromJSON returns null for it.
        /// </summary>
        internal override void FromJSON(JObject jObj)
        {
            if (jObj == null)
                return;
            var jLowerBound = jObj["lower-bound"] as JObject;
            if (jLowerBound != null)
                LowerBound = ValueBase.CreateFromJSON(jLowerBound);
            var jUpperBound = jObj["upper-bound"] as JObject;
            if (jUpperBound != null)
                UpperBound = ValueBase.CreateFromJSON(jUpperBound);
            var jCurrentValue = jObj["current-value"] as JObject;
            if (jCurrentValue != null)
                CurrentSetValue = ValueBase.CreateFromJSON(jCurrentValue);
        }
    }
}
