/*
 * Converts color and style objects into Newtonsoft JObjects with hyphenated keys for the option
 * payloads. Nested values are serialized through their own ToJSON calls, so a sub-entity style map
 * nests each entry's JSON inside a wrapper object.
 */
using Newtonsoft.Json.Linq;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using System.Linq;

namespace Autodesk.GeometryToolkit
{
    public static class JSONExtensions
    {
        public static JObject ToJSON(this Color color)
        {
            return new JObject
            {
                ["red"] = color.Red,
                ["green"] = color.Green,
                ["blue"] = color.Blue,
                ["alpha"] = color.Alpha
            };
        }

        public static JObject ToJSON(this StyleIdSet styleIdSet)
        {
            JObject jObj = new JObject();
            // The set's IDs become a JSON array under a single "style-ids" key.
            jObj["style-ids"] = new JArray(styleIdSet.ToArray());
            return jObj;
        }

        public static JObject ToJSON(this SubEntityStyles subEntStyles)
        {
            JObject jObj = new JObject();
            foreach (var kvp in subEntStyles)
            {
                jObj[kvp.Key] = kvp.Value.ToJSON();
            }

            // The per-key map is wrapped under "sub-entity-styles-map" instead of being returned
            // directly.
            return new JObject
            {
                ["sub-entity-styles-map"] = jObj
            };
        }

        public static JObject ToJSON(this StyleInfo styleInfo)
        {
            // UsedFor is written as its name string through ToString, not as a number.
            JObject jObj =  new JObject
            {
                ["render-style-id"] = styleInfo.RenderStyleId,
                ["used-for"] = styleInfo.UsedFor.ToString()
            };
            // A null diffuse color omits the key entirely rather than writing a JSON null.
            if (styleInfo.DiffuseColor != null)
            {
                jObj["diffuse-color"] = styleInfo.DiffuseColor.ToJSON();
            }
            return jObj;
        }
    }
}
