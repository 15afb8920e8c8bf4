using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// A source spec that properly groups together other source items.  Group spec must define a unique
    /// description that can be looked up by the resultant target spec.  Group spec also encapsulates additional
    /// coordinate transformations of the items that comprise the group
    /// </summary>
    public class GroupSpec : SourceSpec
    {
        /// <summary>
        /// A valid set of InstanceSpecs
        /// </summary>
        public List<SourceSpec> Items
        {
            get => _items;
            // Assigning null stores an empty list, so Items is never null.
            set => _items = value ?? new List<SourceSpec>();
        }

        /// <summary>
        /// A valid string uniquely definining what the source specification group holds.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Returns Unknown.  The concept of a format doesn't really apply to groups
        /// </summary>
        public override DataFormat SourceFormat => DataFormat.Unknown;

        internal List<string> ItemIds { get; set; }

        internal override JObject ToJSON()
        {
            var jSource = base.ToJSON();

            jSource["type"] = (int)SourceSpecType.Group;

            if (!string.IsNullOrWhiteSpace(Description))
            {
                jSource["description"] = Description;
            }

            List<string> itemIds = new List<string>();
            // Null items are left out, so the id list can be shorter than Items.
            foreach (var item in Items)
            {
                if (item != null)
                {
                    itemIds.Add(item.ID);
                }
            }

            jSource["items"] = JArray.FromObject(itemIds);

            return jSource;
        }

        internal override void FromJSON(JObject? jObj)
        {
            base.FromJSON(jObj);
            if (jObj == null)
                return;

            Description = jObj["description"]?.ToString() ?? string.Empty;

            if (jObj["items"] is JArray itemsArr)
            {
                // Only ids are read back. Items stays as it was, and ItemIds stays null when
                // "items" is missing.
                ItemIds = new List<string>();
                foreach (var itemToken in itemsArr)
                {
                    ItemIds.Add(itemToken?.ToString() ?? string.Empty);
                }
            }
        }

        internal override void Validate(FullContext context, DataFormat targetFormat, bool isMulti, SourceSpecSet idSet)
        {
            // Base validation is not called here, and the group registers nothing in idSet.
            if (string.IsNullOrWhiteSpace(Description))
                throw new ValidationException("GroupSpec: property 'Description' is required.");

            foreach (var item in Items)
            {
                // Items are only type-checked; they are not validated themselves.
                if (item is not InstanceSpec)
                    throw new UnsupportedConversionException("Instance Spec only allowed In Groups.");
            }
        }

        private List<SourceSpec> _items = new List<SourceSpec>();
    }
}
