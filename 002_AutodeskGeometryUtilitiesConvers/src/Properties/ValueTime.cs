using System;
using System.Globalization;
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
            // The time is written in the round-trip format, which keeps its ticks and kind and
            // reads back the same under any culture.
            return new JObject
            {
                ["type"] = "TIME",
                ["value"] = Value.ToString("o", CultureInfo.InvariantCulture)
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // A value that cannot be parsed leaves Value unchanged. No Kind is forced on the
            // result. The JSON reader may already have read the text as a date.
            if (jObj?["value"]?.Type == JTokenType.Date)
                Value = (DateTime)jObj["value"];
            else if (jObj?["value"] is not null && DateTime.TryParse(jObj["value"].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dateTime))
                Value = dateTime;
        }
    }
}
