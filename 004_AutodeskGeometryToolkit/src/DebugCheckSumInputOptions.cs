using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using Autodesk.NativeInterop.Options;
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Represents input options for debugging checksum operations, including source definitions and checksum calculation settings.
    /// </summary>
    /// <remarks>Use this class to configure the sources and parameters for checksum debugging. All properties
    /// must be set as required before serializing or passing to related methods. The class supports explicit JSON
    /// serialization and validation to ensure all required options are present.</remarks>
    public class DebugCheckSumInputOptions : InputOptions
    {
        /// <summary>
        /// Gets or sets the list of source objects used to define where data or files are obtained from.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();
        /// <summary>
        /// These three checks are on by default; ParameterisationCheck defaults to false.
        /// </summary>
        public bool MassPropsCheck { get; set; } = true;
        public bool ShapeCheck { get; set; } = true;
        public bool TolModCheck { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the DebugCheckSumInputOptions class using the default format type.
        /// </summary>
        public DebugCheckSumInputOptions()
        {
            this.Type = FormatType.DEBUGCHECKSUM;
        }

        /// <summary>
        /// Initializes a new instance of the DebugCheckSumInputOptions class with the specified sources.
        /// </summary>
        /// <param name="sources">The collection of Source objects to be associated with this debug checksum configuration. Cannot be null.</param>
        public DebugCheckSumInputOptions(List<Source> sources)
        {
            this.Type = FormatType.DEBUGCHECKSUM;
            // The list is stored by reference and a null is accepted here; Validate and ToJSON
            // reject it later.
            this.Sources = sources;
        }

        /// <summary>
        /// Gets or sets the CheckSum String of the Base state of teh AsmHeader.
        /// </summary>
        public string CheckSumBase { get; set; }
        /// <summary>
        /// Gets or sets the CheckSum String of the Current state of teh AsmHeader.
        /// </summary>
        public string CheckSumCurrent { get; set; }

        /// <summary>
        /// Indicates whether parameterization checks are enabled. If true, parameterization checks are performed.
        /// </summary>
        public bool ParameterisationCheck { get; set; }

        /// <summary>
        /// Serializes the input options to a JSON object, including source information, checksums and check flags.
        /// </summary>
        /// <returns>A JObject representing the serialized input options, including a collection of source JSON objects, the checksums and the check flags.</returns>
        public override JObject ToJSON()
        {
            JObject jObj = base.ToJSON();
            // The checks run in order, so when several values are missing the exception names the
            // first: sources, then base checksum, then current checksum.
            if (this.Sources == null || this.Sources.Count == 0)
            {
                throw new JSONSerializeException("Options must contain at least one source string.");
            }
            jObj["sources"] = this.Sources.ToJArray();
            
            if (String.IsNullOrWhiteSpace(this.CheckSumBase))
            {
                throw new JSONSerializeException("Options must contain CheckSumBase string.");
            }
            jObj["checksum-base"] = this.CheckSumBase;

            if (String.IsNullOrWhiteSpace(this.CheckSumCurrent))
            {
                throw new JSONSerializeException("Options must contain CheckSumCurrent string.");
            }
            jObj["checksum-current"] = this.CheckSumCurrent;

            // The check flags are always written, including when false, so the native side
            // receives explicit values.
            jObj["check-mass-prop"] = this.MassPropsCheck;
            jObj["check-parameterisation"] = this.ParameterisationCheck;
            jObj["check-shape"] = this.ShapeCheck;
            jObj["check-tol-mod"] = this.TolModCheck;

            return jObj;
        }

        /// <summary>
        /// Validates the configuration of the DebugCheckSumInputOptions instance, ensuring all required properties are set
        /// and no source entry contains a null or empty Input string.
        /// </summary>
        public override void Validate()
        {
            if (this.Sources == null || this.Sources.Count == 0)
            {
                throw new ValidationException("DebugCheckSumInputOptions: property \"Sources\" is required.");
            }
            // Only source names are checked here, even though the message mentions input strings;
            // a null entry would throw NullReferenceException.
            foreach (Source source in this.Sources)
            {
                if (String.IsNullOrWhiteSpace(source.Name))
                {
                    throw new ValidationException("DebugCheckSumInputOptions: Input strings for compare cannot be null or empty.");
                }
            }

            // Whitespace-only checksums are rejected the same way as null.
            if (String.IsNullOrWhiteSpace(this.CheckSumBase))
            {
                throw new ValidationException("DebugCheckSumInputOptions: property \"CheckSumBase\" is required.");
            }

            if (String.IsNullOrWhiteSpace(this.CheckSumCurrent))
            {
                throw new ValidationException("DebugCheckSumInputOptions: property \"CheckSumCurrent\" is required.");
            }
        }       
    }
}
