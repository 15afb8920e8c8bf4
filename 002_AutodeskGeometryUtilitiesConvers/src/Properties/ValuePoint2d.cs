/*
 * Wraps a Point2d property value as type POINT2D, with its coordinates in an [X, Y] array.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates a Point2d
    /// </summary>
    public class ValuePoint2d : ValueBase
    {
        public ValuePoint2d(Point2d value)
        {
            Value = value;
        }

        internal ValuePoint2d(JObject jObj)
        {
            FromJSON(jObj);
        }

        public Point2d Value { get; internal set; }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "POINT2D",
                ["value"] = new JArray { Value.X, Value.Y }
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // An absent value, a value that is not an array, or fewer than two entries leaves
            // Value unchanged. Extra entries are ignored, so [1, 2, 3] gives (1, 2).
            if (jObj?["value"] is JArray arr && arr.Count >= 2)
                Value = new Point2d((double)arr[0], (double)arr[1]);
        }
    }
}
