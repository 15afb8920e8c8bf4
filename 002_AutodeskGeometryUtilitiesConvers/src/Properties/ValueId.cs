using Newtonsoft.Json.Linq;
using System;

namespace Autodesk.GeometryUtilities.ConversionAPI.Properties
{
    /// <summary>
    /// Encapsulates an id to an entity, which is ether a Property or a PropertyObject.
    /// </summary>
    /// <remarks>Valid only as the node of a single consistent tree/group.</remarks>
    public class ValueId : ValueBase
    {
        public enum TypeEnum
        {
            Unknown,
            ObjectId,
            PropertyId
        }

        /// <summary>
        /// Type defaults to PropertyId, so an id built from a plain string is taken to name a
        /// Property.
        /// </summary>
        public ValueId(string id, TypeEnum type = TypeEnum.PropertyId)
        {
            ID = id;
            Type = type;
        }

        internal ValueId(JObject jObj)
        {
            FromJSON(jObj);
        }

        /// <summary>
        /// A Propery or PropertyObject id
        /// </summary>
        public string ID { get; internal set; }

        /// <summary>
        /// Indicates the ID regers to an ObjectProperty or PropertyObject
        /// </summary>
        public TypeEnum Type { get; internal set; }

        internal override JObject ToJSON()
        {
            // The type is written upper-case, for example ObjectId becomes "OBJECTID".
            return new JObject
            {
                ["type"] = "VALUEID",
                ["value-id"] = ID,
                ["value-type"] = Type.ToString().ToUpper()
            };
        }

        /// <summary>
        /// A null object leaves the id untouched. A missing id becomes an empty string, and a
        /// missing or unparsable type keeps the current Type.
        /// </summary>
        internal override void FromJSON(JObject jObj)
        {
            if (jObj is null)
                return;

            ID = jObj["value-id"]?.ToString() ?? string.Empty;
            var valType = jObj["value-type"]?.ToString();
            // The match ignores case, so "PROPERTYID" written by ToJSON reads back as PropertyId.
            if (!string.IsNullOrWhiteSpace(valType)
                && Enum.TryParse(valType, ignoreCase: true, out TypeEnum parsed))
            {
                Type = parsed;
            }
        }
    }
}
