/*
 * Describes a source built from other source specs plus an optional property database. ToJSON
 * writes children only as IDs in a "sources" array. FromJSON reads those IDs into SourceIds
 * without resolving them, so a separate step must map IDs to specs and fill Sources. Validate
 * checks the target format. When the context has no multi-source JSON, it also walks the children
 * recursively, sharing one ID set to catch duplicates and cycles.
 */
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.ConversionAPI.Properties;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class MultiSourceSpec : SourceSpec
    {
        public PropertyDatabase Properties { get; } = new PropertyDatabase();

        private List<SourceSpec> _sources = new List<SourceSpec>();

        /// <summary>
        /// Temp file path for storing the derived output data.
        /// </summary>
        internal string? TempJSONFilePath { get; set; }

        public List<SourceSpec> Sources
        {
            // get will not be null by design
            get => _sources;
            // Assigning null stores a new empty list, so Sources is never null and can be
            // enumerated without checks.
            set => _sources = value ?? new List<SourceSpec>();
        }

        /// <summary>
        /// Parsed but unresolved source id strings
        /// </summary>
        internal List<string>? SourceIds { get; set; }

        internal override JObject ToJSON()
        {
            var jObj = base.ToJSON();

            jObj["type"] = (int)SourceSpecType.MULTI_SOURCE;

            // Children are written only by ID and null entries are skipped, so [A, null, B]
            // becomes ["A","B"]; the child specs must be written elsewhere for a reader to resolve
            // these IDs.
            var sourceIds = new List<string>();
            foreach (SourceSpec? source in Sources)
            {
                if (source is not null)
                {
                    sourceIds.Add(source.ID);
                }
            }

            jObj["sources"] = JArray.FromObject(sourceIds);

            // The properties key is omitted when the database is empty, and FromJSON treats that
            // the same as an empty array.
            if (Properties.Count > 0)
            {
                jObj["properties"] = Properties.ToJSON();
            }

            return jObj;
        }

        internal override void FromJSON(JObject? jObj)
        {
            // Earlier IDs and properties are cleared first so reading into a reused instance does
            // not mix old and new data.
            SourceIds?.Clear();
            Properties?.Clear();

            base.FromJSON(jObj);
            if (jObj is null)
                return;

            JArray? sourceIdArray = jObj["sources"] as JArray;
            if (sourceIdArray is not null)
            {
                SourceIds = new List<string>();
                // Null tokens become empty strings, which never match a spec ID and so are
                // reported as missing references during resolution.
                foreach (JToken? idToken in sourceIdArray)
                    SourceIds.Add(idToken?.ToString() ?? string.Empty);
            }

            JArray? propsArray = jObj["properties"] as JArray;
            if (propsArray is not null && propsArray.Count > 0)
            {
                Properties.FromJSON(propsArray);
            }
        }
        public override DataFormat SourceFormat => DataFormat.MULTI;
        internal override void Validate(FullContext context, DataFormat targetFormat, bool isMulti, SourceSpecSet idSet)
        {
            base.Validate(context, targetFormat, isMulti, idSet);

            if (!SourceFormat.SupportsConversionTo(targetFormat))
                throw new UnsupportedConversionException($"Multi-source conversion to {targetFormat} are not supported.");

            // If the context already carries multi-source JSON, only the base and format checks
            // apply and the structural checks below are skipped.
            if (string.IsNullOrEmpty(context.MultiSourceJson))
            {
                if (Sources.Count == 0)
                    throw new SourceDataException("No sources give in multi-source spec.");

                // Children are validated with isMulti true, so this units requirement applies only
                // to the spec the outer caller validates with isMulti false.
                if (!isMulti && LengthUnits == UnitType.AUTO)
                    throw new UnitsException("LengthUnits is required in multi-source spec.");

                // The shared idSet holds every spec visited in this validation; meeting this spec
                // again, such as a child listing its own parent, fails here instead of recursing
                // forever.
                if (!idSet.Add(this))
                    throw new DuplicateIdException("Duplicate id or circular reference detected in multi-source conversion.");

                foreach (var source in Sources)
                {
                    // Direct children may not be file specs; every other child is validated
                    // recursively with isMulti true and the same ID set.
                    if (source is FileSourceSpec)
                        throw new InvalidMultiSourceSpecException("File source specs cannot be added at the top level of a multi-source spec.");

                    source.Validate(context, targetFormat, true, idSet);
                }

                if (Properties.Count > 0)
                {
                    // Nested specs always arrive with isMulti true, so only the outermost spec may
                    // carry properties.
                    if (isMulti)
                        throw new PropertiesDataException("Only the top most multi-source spec may contain a properties database.");
                    Properties.Validate();
                }
            }
        }
    }
}
