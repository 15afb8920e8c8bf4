/*
 * Wraps a Point3d property value as type POINT3D, with its coordinates in an [X, Y, Z] array.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates a Point3d
    /// </summary>
    public class ValuePoint3d : ValueBase
    {
        public ValuePoint3d(Point3d value)
        {
            Value = value;
        }

        internal ValuePoint3d(JObject jObj)
        {
            FromJSON(jObj);
        }

        public Point3d Value { get; internal set; }

        internal override JObject ToJSON()
        {
            return new JObject
            {
                ["type"] = "POINT3D",
                ["value"] = new JArray { Value.X, Value.Y, Value.Z }
            };
        }

        internal override void FromJSON(JObject jObj)
        {
            // An absent value, a value that is not an array, or fewer than three entries leaves
            // Value unchanged. Extra entries are ignored, so [1, 2, 3, 4] gives (1, 2, 3).
            if (jObj?["value"] is JArray arr && arr.Count >= 3)
                Value = new Point3d((double)arr[0], (double)arr[1], (double)arr[2]);
        }
    }
}
