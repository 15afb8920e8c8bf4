using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using Autodesk.NativeInterop.Options;
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Specifies input options for MESH API operations, including the target geometry format and sources.
    /// </summary>
    /// <remarks>Use this class to configure how MESH API processing is performed, such as specifying the
    /// input geometry format and providing the required sources. Validation ensures that all required source data is
    /// present before processing begins.</remarks>
    public class MESHAPIInputOptions : InputOptions
    {
        /// <summary>
        /// Gets or sets the list of source objects used in the MESH API operation.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();

        /// <summary>
        /// Initializes a new instance of the MESHAPIInputOptions class with default settings.
        /// </summary>
        public MESHAPIInputOptions()
        {
            this.Type = FormatType.MESHAPI;
        }

        /// <summary>
        /// Initializes a new instance of the MESHAPIInputOptions class with the specified source data.
        /// </summary>
        /// <param name="sources">The list of source objects containing MESH data to be processed. Cannot be null.</param>
        public MESHAPIInputOptions(List<Source> sources)
        {
            this.Type = FormatType.MESHAPI;
            // The list is stored by reference; a null argument is only caught later by Validate or
            // ToJSON.
            this.Sources = sources;
        }

        /// <summary>
        /// Serializes the configured input options to a JSON object for use in API requests.
        /// </summary>
        /// <returns>A JObject representing the serialized input options, including the source settings.</returns>
        public override JObject ToJSON()
        {
            JObject jObj = base.ToJSON();
            
            // Sources are required at serialization as well, so ToJSON throws even when Validate
            // was skipped.
            if (this.Sources == null || this.Sources.Count == 0)
            {
                throw new JSONSerializeException("Options must contain at least one source.");
            }
            jObj["sources"] = this.Sources.ToJArray();
            return jObj;
        }

        /// <summary>
        /// Validates the current input options and throws a ValidationException if any required sources are missing.
        /// </summary>
        public override void Validate()
        {
            if (this.Sources == null || this.Sources.Count == 0)
            {
                throw new ValidationException("MESHAPIInputOptions: property \"Sources\" is required.");
            }
            // A null entry would throw NullReferenceException here rather than
            // ValidationException.
            foreach (Source source in this.Sources)
            {
                if (String.IsNullOrWhiteSpace(source.Name))
                {
                    throw new ValidationException("MESHAPIInputOptions: buffer source name cannot be null or empty.");
                }
            }
        }
    }
}
