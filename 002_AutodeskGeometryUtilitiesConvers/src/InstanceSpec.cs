using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Conversion source specification to use an existing source to produce a new instance.
    /// Requires InstanceOf be populated with the source instance intended for re-use and any
    /// specific transforms used to orient the instance to it's intieded posiiton.  Also requires 
    /// a valid id used in any multi source operation.
    /// </summary>
    public class InstanceSpec : SourceSpec
    {
        /// <summary>
        /// The file or multi-source specification to re-use in the instanced operation.
        /// </summary>
        public SourceSpec InstanceOf { get; set; } = null;

        /// <summary>
        /// Property ids that must each be defined in the top spec's property database, as checked
        /// in Validate.
        /// </summary>
        public List<string> Properties { get; } = new List<string>();

        /// <summary>
        /// Returns Unknown.  The concept of a format doesn't really apply to groups
        /// </summary>
        public override DataFormat SourceFormat => DataFormat.Unknown;

        /// <summary>
        /// The ID of the source to be instanced. This is what you're instancing - cube1 or cylinder
        /// </summary>
        internal string InstanceOfId { get; set; } = null;

        internal override JObject ToJSON()
        {
            var jSource = base.ToJSON();

            jSource["type"] = (int)SourceSpecType.Instance;
            // Throws if InstanceOf is null; a spec read from JSON only has InstanceOfId until that
            // is resolved.
            jSource["source-id"] = InstanceOf.ID;
            if (Properties.Count > 0)
            {
                jSource["properties"] = JArray.FromObject(Properties);
            }
            return jSource;
        }

        internal override void FromJSON(JObject? jObj)
        {
            base.FromJSON(jObj);
            if (jObj == null)
                return;

            InstanceOfId = jObj["source-id"]?.ToString();

            // Checked here so that a spec read from JSON always names its source.
            if (string.IsNullOrWhiteSpace(InstanceOfId))
                throw new GeometryConversionException($"Instance spec \"{ID}\" must have a \"source-id\".");

            if (jObj["properties"] is JArray arr)
            {
                // Existing entries are replaced only when "properties" is present; otherwise they
                // are kept.
                Properties.Clear();
                foreach (JToken token in arr)
                {
                    Properties.Add(token?.ToString() ?? string.Empty);
                }
            }
        }

        internal override void Validate(FullContext context, DataFormat targetFormat, bool isMulti, SourceSpecSet idSet)
        {
            base.Validate(context, targetFormat, isMulti, idSet);
            if (InstanceOf == null )
                throw new InvalidInstanceSpecException("Instance spec must have a non-null InstanceOf property.");

            if (!(InstanceOf is FileSourceSpec || InstanceOf is MultiSourceSpec))
                throw new InvalidInstanceSpecException("Instance spec must represent an instance of a FileSourceSpec or a MultiSourceSpec.");

            if (isMulti && !idSet.Add(this))
                throw new DuplicateIdException("Duplicate id detected in multi-source conversion.");

            // An already registered source must be the same item; otherwise validate it now
            SourceSpec source;
            // A different object already registered under the same id counts as a duplicate. An
            // unregistered source is validated here, which also registers it in multi mode.
            if (idSet.TryGetValue(InstanceOf, out source))
            {
                if (source != InstanceOf)
                    throw new DuplicateIdException("Duplicate id detected in multi-source conversion.");
            }
            else
            {
                InstanceOf.Validate(context, targetFormat, isMulti, idSet);
            }

            // Check for circular references now
            HashSet<InstanceSpec> visitedInstances = new HashSet<InstanceSpec>();
            // This runs on every validation, with a fresh visited set starting at this instance.
            FindCircularReference(visitedInstances);

            // Properties are checked only when a top spec exists.
            if (Properties.Count > 0 && idSet.TopSpec != null)
            {
                // Every referenced property must be defined in the top spec's property database
                foreach (var propertyId in Properties)
                {
                    if (!idSet.TopSpec.Properties.Contains(propertyId))
                        throw new PropertyDefinitionException($"Property id '{propertyId}' specified in instance spec not found in multi-source property database.");
                }
            }
        }


        private void FindCircularReference(HashSet<InstanceSpec> visitedInstances)
        {
            // Cycle detected when trying to add this node (already been visited)
            if (!visitedInstances.Add(this))
                throw new CircularReferenceException("Circular reference detected in multi-source conversion.");

            // if we are pointing to a multi source, we need to recursively search used sources as well
            if (InstanceOf is MultiSourceSpec multi)
            {
                // Only direct InstanceSpec members of a MultiSourceSpec are followed; any instance
                // inside them is searched in turn. The set holds only the current path, so an
                // instance reached twice by two separate paths is not reported as circular.
                foreach (var source in multi.Sources)
                {
                    if (source is InstanceSpec inst)
                    {
                        inst.FindCircularReference(visitedInstances);
                    }
                }
            }

            visitedInstances.Remove(this);
        }
    }
}
