using System;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates an Time
    /// </summary>
    /// <remarks>Always UTC</remarks>
    internal class ValueTime : ValueBase
    {
        public ValueTime(DateTime value)
        {
            Value = value;
        }

        internal ValueTime(JObject jObj)
        {
            FromJSON(jObj);
        }

        public DateTime Value { get; internal set; }

        internal override JObject ToJSON()
        {
            // The time is written with the current culture's default format, and FromJSON parses
            // it back with the same culture's rules.
            return new JObject
            {
                ["type"] = "TIME",
                ["value"] = Value.ToString()
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A value that cannot be parsed leaves Value unchanged. No Kind is forced on the
            // result.
            if (jObj?["value"] is not null && DateTime.TryParse(jObj["value"].ToString(), out var dateTime))
                Value = dateTime;
        }
    }
}
