using System.Collections.Generic;
using Autodesk.GeometryUtilities.ConversionAPI;
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Newtonsoft.Json.Linq;

namespace GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Specifies a group of model instances to add to the output.
    /// </summary>
    public class GroupSpec : SourceSpec
    {
        /// <summary>
        /// The description of the group. 
        /// </summary>
        /// <remarks>
        /// This is required; validation fails if it is missing or blank.
        /// </remarks>
        public string Description { get; set; }

        private List<SourceSpec> _items=new List<SourceSpec>();

        /// <summary>
        /// The items of the group. A group can only contain model instances.
        /// </summary>
        /// <value>A list of model instance specs.</value>
        public List<SourceSpec> Items
        {
            get { return _items; }
            // A null assignment becomes an empty list, so ToJSON and Validate can always enumerate
            // Items.
            set { _items = value ?? new List<SourceSpec>(); }
        }

        /// <summary>
        /// Returns the format type the SourceSpec represents.
        /// </summary>
        /// <value>
        /// Returns <see cref="DataFormat.Unknown">DataFormat.Unknown</see> to indicate no 
        /// direct file input.
        /// </value>
        public override DataFormat SourceFormat
        {
            // Groups have no file behind them; they only reference other specs by ID.
            get { return DataFormat.Unknown; }
        }

        /// <summary>
        /// Serializes the group with its type tag, optional description and the IDs of its items.
        /// </summary>
        internal override JObject ToJSON()
        {
            JObject jOutSpec = base.ToJSON();
            jOutSpec["type"] = (int)ItemType.Group;
            if (!string.IsNullOrWhiteSpace(Description))
            {
                jOutSpec["description"] = Description;
            }

            List<string> items = new List<string>();
            // Null entries are skipped here, so the "items" array can be shorter than Items.
            foreach (SourceSpec sourceSpec in Items)
            {
                if (null != sourceSpec)
                {
                    items.Add(sourceSpec.ID);
                }
            }

            jOutSpec["items"] = JArray.FromObject(items);

            return jOutSpec;
        }

        /// <summary>
        /// Requires a non-blank Description and that every item is an InstanceSpec.
        /// </summary>
        internal override void Validate(
            FullContext context,
            DataFormat targetFormat,
            bool isMulti,
            HashSet<SourceSpec> idSet)
        {
            if (string.IsNullOrWhiteSpace(Description))
            {
                throw new ValidationException("GroupSpec: property 'Description' is required.");
            }

            foreach (SourceSpec spec in Items)
            {
                // A null item also fails this check, because null is not an InstanceSpec.
                if (!(spec is InstanceSpec))
                {
                    throw new UnsupportedConversionException("Instance Spec only allowed In Groups.");
                }
            }
        }
    }
}
