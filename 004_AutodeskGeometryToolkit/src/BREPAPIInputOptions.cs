using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using Autodesk.NativeInterop.Options;
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Specifies input options for BREP API operations, including the target geometry format and sources.
    /// </summary>
    /// <remarks>Use this class to configure how BREP API processing is performed, such as specifying the
    /// input geometry format and providing the required sources. Validation ensures that all required source data is
    /// present before processing begins.</remarks>
    public class BREPAPIInputOptions : InputOptions
    {
        /// <summary>
        /// Gets or sets the list of source objects used in the BREP API operation.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();

        /// <summary>
        /// Gets or sets the options for converting BREP data to a mesh representation.
        /// </summary>
        /// <remarks>Set this property to configure how BREP data is tessellated or converted into a mesh.
        /// If not set, default conversion behavior will be used. The options can affect the quality, level of detail, and
        /// performance characteristics of the resulting mesh.</remarks>
        public BRepToMeshOptions BRepToMeshOptions { get; set; }

        /// <summary>
        /// Initializes a new instance of the BREPAPIInputOptions class with default settings.
        /// </summary>
        public BREPAPIInputOptions()
        {
            // Sources starts as an empty list, so an object built this way fails both Validate and
            // ToJSON until at least one source is added.
            this.Type = FormatType.BREPAPI;
        }

        /// <summary>
        /// Initializes a new instance of the BREPAPIInputOptions class with the specified source data.
        /// </summary>
        /// <param name="sources">The list of source objects containing BREP data to be processed. Cannot be null.</param>
        public BREPAPIInputOptions(List<Source> sources)
        {
            this.Type = FormatType.BREPAPI;
            // The list is stored by reference, so later changes the caller makes to it show up
            // here; a null argument is accepted now and only rejected by Validate or ToJSON.
            this.Sources = sources;
        }

        /// <summary>
        /// Serializes the configured input options to a JSON object for use in API requests.
        /// </summary>
        /// <returns>A JObject representing the serialized input options, including all configured tessellation and source settings.</returns>
        public override JObject ToJSON()
        {
            var jObj = base.ToJSON();
            // Mesh options are optional and are left out entirely when not set.
            if (this.BRepToMeshOptions != null)
            {
                jObj["brep-to-mesh-options"] = this.BRepToMeshOptions.ToJSON();
            }
            // Serialization enforces the same non-empty rule as Validate, so ToJSON throws even if
            // Validate was never called.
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
                throw new ValidationException("BREPAPIInputOptions: property \"Sources\" is required.");
            }
            // A null entry in the list would throw NullReferenceException here rather than
            // ValidationException.
            foreach (Source source in this.Sources)
            {
                if (String.IsNullOrWhiteSpace(source.Name))
                {
                    throw new ValidationException("BREPAPIInputOptions: buffer source name cannot be null or empty.");
                }
            }
        }
    }
}
