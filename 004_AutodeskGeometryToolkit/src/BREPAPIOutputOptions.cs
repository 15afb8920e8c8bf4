using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using Autodesk.NativeInterop.Options;
using System;


namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Represents configuration options for generating output from the BREP API.
    /// </summary>
    /// <remarks>After configuring the options, call <see cref="ToJSON"/> to serialize them for use in
    /// subsequent processing steps. Validation logic can be extended to ensure required options
    /// are set before processing.</remarks>
    public class BREPAPIOutputOptions : OutputOptions
    {
        /// <summary>
        /// Initializes a new instance of the BREPAPIOutputOptions class with default settings.
        /// </summary>
        public BREPAPIOutputOptions()
        {
            // Only the format type is set; this class adds no fields of its own.
            this.Type = FormatType.BREPAPI;
        }

        /// <summary>
        /// Serializes the configured options to a JSON object represent legal JSON params for 
        /// BREP API use.
        /// </summary>
        /// <remarks>The returned JSON includes all relevant configuration values. This method is typically
        /// used to persist or transmit the options as a JSON file for BREP API configuration.</remarks>
        /// <returns>A JObject containing the serialized representation of the current options.</returns>
        public override JObject ToJSON()
        {
            // Nothing is added beyond the base fields, so the output is exactly what
            // OutputOptions.ToJSON produces.
            return base.ToJSON();
        }

        /// <summary>
        /// Validates the current output options for completeness and correctness.
        /// </summary>
        public override void Validate()
        {
        }
    }
}
