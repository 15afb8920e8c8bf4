using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using Autodesk.NativeInterop.Options;
using System;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Represents output options for DebugCheckSum, including the identifier of the debug output.
    /// </summary>
    /// <remarks>Use this class to specify how debug output should be generated when performing
    /// DebugCheckSum operations. All properties are optional and can be set to customize the output
    /// according to your needs.</remarks>
    public class DebugCheckSumOutputOptions : OutputOptions
    {
        public DebugCheckSumOutputOptions()
        {
            // Only the format type is set; DebugId is assigned lazily in ToJSON.
            this.Type = FormatType.DEBUGCHECKSUM;
        }
        /// <summary>
        /// Gets or sets the unique identifier associated with this debug checksum output.
        /// </summary>
        public string DebugId { get; set; }

        /// <summary>
        /// Serializes the configured DebugCheckSum output options to a JSON object.
        /// </summary>
        /// <remarks>Use this method to obtain a JSON representation of the current output options,
        /// including any custom configuration. This is typically used when passing options to external tools or for
        /// logging purposes.</remarks>
        /// <returns>A JObject containing the serialized output options, including the debug ID.</returns>
        public override JObject ToJSON()
        {
            JObject jObj = base.ToJSON();
            // A blank ID is replaced with a GUID and kept, so repeated serialization returns the
            // same debug-id.
            if (String.IsNullOrWhiteSpace(this.DebugId))
            {
                this.DebugId = Guid.NewGuid().ToString();
            }
            jObj["debug-id"] = this.DebugId;            
            return jObj;
        }

        /// <summary>
        /// Validates the current output options for DebugCheckSum.
        /// </summary>
        public override void Validate()
        {
        }
    }
}
