using Autodesk.NativeInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Wraps one native conversion run. InOptions and OutOptions must both be set before Run,
    /// Validate or ToJSON, or each of these throws.
    /// </summary>
    public class Toolkit
    {
        public Toolkit() { }

        /// <summary>
        /// Initializes an instance of the Toolkit class.
        /// Contrary to the previous toolkit JSON schema, here we represent
        /// inputs/outputs as a JSON array.
        /// </summary>
        /// <param name="inputOptions">Input options: strongly typed .NET object with settings/options for the Toolkit.</param>
        /// <param name="outputOptions">Output options: strongly typed .NET object with settings/options for the Toolkit.</param>
        public Toolkit(InputOptions inputOptions, OutputOptions outputOptions)
        {
            InOptions = inputOptions;
            OutOptions = outputOptions;
        }

        /// <summary>
        /// Returns the version number of the Toolkit library as a string. 
        /// </summary>
        public string DllVersion
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Converts the toolkit's input/output options to a JSON-serialized string and passes it to the native geometry (CAD) engine.
        /// Validates all the options before calling the kernel. Validation can be expensive, but any misconfigured
        /// parameters will result in an error by the kernel.
        /// </summary>
        /// <returns>Resulting Translation (string)</returns>
        public string Run()
        {
            // Validation runs outside the try, so a ValidationException reaches the caller as is
            // instead of being wrapped in a ToolkitException.
            Validate();

            try
            {
                var options = ToJSON().ToString(Formatting.None);
                if (OutputBuffers == null)
                {
                    // The native call gets a dictionary to fill even when the caller supplied
                    // none. Ordinal comparison makes buffer names match only when they are
                    // identical.
                    OutputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal);
                }
                // The input buffer properties and DirectOutputHandler are passed through unchanged
                // and may be null.
                return NativeToolkit.Run(options, InputBuffers, InputBufferSizes, OutputBuffers, DirectOutputHandler);
            }
            catch (ToolkitException)
            {
                // A ToolkitException is rethrown as is, so callers never see it nested inside a
                // second ToolkitException.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure during serialization or the native call is wrapped, with the
                // original kept as the inner exception.
                throw new ToolkitException("Error occurred when invoking GeometryToolkit native DLL.", ex);
            }
        }

        /// <summary>
        /// Validates input and output options on its own.
        /// Throws ValidationException if options are not valid.
        /// </summary>
        public void Validate()
        {
            if (InOptions == null)
            {
                throw new ValidationException(
                    "Toolkit: no input options have been specified."
                    );
            }
            if (OutOptions == null)
            {
                throw new ValidationException(
                    "Toolkit: no output options have been specified."
                    );
            }

            // Each side then runs its own format-specific checks. This happens only after both
            // sides are known to be non-null.
            InOptions.Validate();
            OutOptions.Validate();
        }

        /// <summary>
        /// Input options for the toolkit: each source is added in an array that
        /// we later convert to JSON array.
        /// </summary>
        public InputOptions InOptions { get; set; }

        /// <summary>
        /// Output options for the toolkit: each destination is added in an array that
        /// we later convert to JSON array.
        /// </summary>
        public OutputOptions OutOptions { get; set; }

        public IDictionary<string, byte[]> InputBuffers { get; set; }
        public IDictionary<string, int> InputBufferSizes { get; set; }
        public IDictionary<string, byte[]> OutputBuffers { get; set; }
        public Action<string, IntPtr, int> DirectOutputHandler { get; set; }

        public bool EnableADP { get; set; } = true;

        /// <summary>
        /// Product name for usage log lines. If null, we will omit usage log line.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// The host's generated random session ID (a GUID). For usage logging only. Optional.
        /// </summary>
        public string HostSessionId { get; set; }

        /// <summary>
        /// Log file path. If this field is set, native side will log to this file.
        /// </summary>
        public string LogFile { get; set; }

        /// <summary>
        /// Enable options structure coverage testing. If true, the library will generate
        /// a trace output file that contains the list of options that are used.
        /// You will need to compare the results with a static analysis of the options structure
        /// to determine coverage.
        /// </summary>
        public bool OptionsCoverageTesting { get; set; }

        /// <summary>
        /// Convert native run options struct to a JSON string.
        /// </summary>
        /// <returns>Run options in JSON format</returns>
        public JObject ToJSON()
        {
            /// Convert input and output options into JSON format then
            /// add the wrapping.
            if (InOptions == null)
            {
                // ToJSON does its own null checks because it can be called directly, without
                // Validate, for example through ToString.
                throw new JSONSerializeException(
                    "Cannot serialize a null set of input options.");
            }
            if (OutOptions == null)
            {
                throw new JSONSerializeException(
                    "Cannot serialize a null set of output options.");
            }

            JObject optionsObj = new JObject()
            {
                ["input"] = InOptions.ToJSON(),
                ["output"] = OutOptions.ToJSON(),
            };

            // The whole host-product-info block hangs on ProductName. HostSessionId and EnableADP
            // are never sent unless ProductName has visible text, and HostSessionId may still be
            // sent as null.
            if (!string.IsNullOrWhiteSpace(ProductName))
            {
                optionsObj["host-product-info"] = new JObject()
                {
                    ["product-name"] = ProductName,
                    ["host-session-id"] = HostSessionId,
                    ["enable-adp"] = EnableADP
                };
            }

            // A blank or whitespace path is left out entirely, so the native side gets no log-file
            // key.
            if (!string.IsNullOrWhiteSpace(LogFile))
            {
                optionsObj["log-file"] = LogFile;
            }

            // The key is written only when the flag is true, so a false value never appears in the
            // request.
            if (OptionsCoverageTesting)
            {
                optionsObj["options-coverage-testing"] = OptionsCoverageTesting;
            }

            return optionsObj;
        }

        public override string ToString()
        {
            // The output is indented, unlike the compact form that Run sends. It throws the same
            // way ToJSON does when options are missing.
            return ToJSON().ToString();
        }

        /// <summary>
        /// The callback receives four pointer and count pairs from the native reader, in the same
        /// order that WriteFlatArrays takes its arrays.
        /// </summary>
        public static void ReadFlatArrays(string inputPath, Action<IntPtr, int, IntPtr, int, IntPtr, int, IntPtr, int> onData)
        {
            NativeToolkit.ReadFlatArrays(inputPath, onData);
        }

        public static void WriteFlatArrays(double[] vertices, int vertexCount, int[] corners, int cornerCount,
                                           double[] normals, int normalCount, float[] colors, int colorCount,
                                           string outputPath)
        {
            NativeToolkit.WriteFlatArrays(vertices, vertexCount, corners, cornerCount, normals, normalCount, colors, colorCount, outputPath);
        }
    }
}
