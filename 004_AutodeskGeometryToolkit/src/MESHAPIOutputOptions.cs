using Autodesk.NativeInterop;
using Autodesk.NativeInterop.Options;
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Represents configuration options for generating output from the MESH API, including the mesh identifier, polygon options and specification of the output folder.
    /// </summary>
    /// <remarks>Use this class to customize how MESH API output is produced, such as whether face segments are kept
    /// and where the resulting files should be saved. After configuring the options, call
    /// <see cref="ToJSON"/> to serialize them for use in subsequent processing steps. All properties are optional, so
    /// you can set only those relevant to your use case. Validation logic can be extended to ensure required options
    /// are set before processing.</remarks>
    public class MESHAPIOutputOptions : OutputOptions
    {
        /// <summary>
        /// Null means no ID has been assigned yet; the getter fills it on first read.
        /// </summary>
        private string _mesh_id;

        /// <summary>
        /// Initializes a new instance of the MESHAPIOutputOptions class with default settings.
        /// </summary>
        public MESHAPIOutputOptions()
        {
            this.Type = FormatType.MESHAPI;
        }

        /// <summary>
        /// Gets or sets whether face segments are kept in the resulting mesh.
        /// </summary>
        public bool? KeepFaceSegments { get; set; }

        public bool? WantColorsForPolygons { get; set; }

        public string OutputFolder { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the mesh.
        /// </summary>
        /// <remarks>The identifier can be used to distinguish this mesh from others in scene graphs, remote buffers, file
        /// names, or serialized formats. Ensure the value is unique within the relevant context to avoid conflicts.</remarks>
        public string MeshId
        {
            get
            {
                // Reading MeshId assigns a GUID once, so every later read returns the same value.
                if (_mesh_id == null)
                {
                    _mesh_id = Guid.NewGuid().ToString();
                }
                return _mesh_id;
            }
            set
            {
                // Assigning null or whitespace makes a new GUID instead of clearing the ID, so the
                // property never reads back as blank.
                if (String.IsNullOrWhiteSpace(value))
                {
                    _mesh_id = Guid.NewGuid().ToString();
                }
                else
                {
                    _mesh_id = value;
                }
            }
        }

        /// <summary>
        /// Serializes the configured options to a JSON object represent legal JSON params for 
        /// MESH API use, including the output folder if specified.
        /// </summary>
        /// <remarks>The returned JSON includes all relevant configuration values. This method is typically
        /// used to persist or transmit the options as a JSON file for MESH API configuration.</remarks>
        /// <returns>A JObject containing the serialized representation of the current options.</returns>
        public override Newtonsoft.Json.Linq.JObject ToJSON()
        {
            var jObj = base.ToJSON();
            if (!String.IsNullOrWhiteSpace(OutputFolder))
            {
                jObj["output-folder"] = OutputFolder;
            }
            // Because of the getter, MeshId is never blank, so this check never throws.
            if (String.IsNullOrWhiteSpace(MeshId))
            {
                throw new JSONSerializeException("ID is required in output options.");
            }
            jObj["mesh-id"] = MeshId;
            
            // The nullable flags are written only when set, which lets the native default apply
            // when they are left null.
            if (KeepFaceSegments.HasValue)
            {
                jObj["keep-face-segments"] = KeepFaceSegments;
            }

            if(WantColorsForPolygons.HasValue)
            {
                // The JSON key is singular ("polygon") even though the property name is plural.
                jObj["want-colors-for-polygon"] = WantColorsForPolygons.GetValueOrDefault();
            }
            return jObj;
        }

        /// <summary>
        /// Validates the current output options for completeness and correctness.
        /// </summary>
        public override void Validate()
        {
        }
    }
}
