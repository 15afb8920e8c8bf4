using System;
using Autodesk.NativeInterop;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Provides methods to help debug or validate geometry checksums by comparing current and base results in a specified JSON format.
    /// </summary>
    public static class DebugCheckSumHelper
    {
        /// <summary>
        /// Compares current and base checksums by calling into the native GeometryToolkit library.
        /// The method retrieves the difference string reported for the comparison.
        /// It is used to detect changes (e.g., regressions) in geometry processing across runs.
        /// </summary>
        /// <param name="stringCurrent">The current checksum string produced by the present run.</param>
        /// <param name="stringBase">The baseline checksum string to compare against.</param>
        /// <param name="diffStr">When the method returns, contains diffStr information if available.</param>
        /// <returns>true if a checksum difference string was returned by the toolkit; otherwise false.</returns>
        /// <exception cref="ToolkitException">Thrown when the native toolkit invocation fails or reports an internal error.</exception>
        public static bool DebugCheckSum(
                string stringCurrent,
                string stringBase,
                out string diffStr)
        {
            // diffStr is cleared up front so it holds an empty string whenever the method returns
            // false.
            diffStr = string.Empty;

            // The GUID suffix gives each call a distinct source name, which is later used as the
            // key to find this call's entry in the response.
            Source source = new Source
            {
                Name = "ASMCheckSum_" + Guid.NewGuid().ToString()
            };

            System.Collections.Generic.List<Source> sources = new System.Collections.Generic.List<Source>();
            sources.Add(source);

            DebugCheckSumInputOptions input = new DebugCheckSumInputOptions
            {
                Sources = sources,
                CheckSumBase = stringBase,
                CheckSumCurrent = stringCurrent
            };
            DebugCheckSumOutputOptions output = new DebugCheckSumOutputOptions();

            try
            {
                string pipeString = null;
                // RunGeometryToolkit throws rather than returning false when it fails, so this
                // check is a fallback.
                if (!RunGeometryToolkit(input, output, ref pipeString))
                {
                    throw new ToolkitException("Error in RunGeometryToolkit");
                }

                // A null or malformed response makes Parse throw; the catch below rewraps that as
                // a ToolkitException.
                var response = JObject.Parse(pipeString);
                if (response.HasValues)
                {
                    if (response.ContainsKey(source.Name))
                    {
                        JToken stat = response[source.Name];
                        if (stat != null && stat.HasValues)
                        {
                            var checksumDifference = stat["checksumDifference"];
                            // A difference is reported only when the value is a JSON string; a
                            // missing key or a value of any other type gives false.
                            if (checksumDifference != null && checksumDifference.Type == JTokenType.String)
                            {
                                diffStr = checksumDifference.Value<string>();
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                // Every failure, including ToolkitException thrown above, is wrapped again, so the
                // message can carry nested prefixes.
                throw new ToolkitException($"Error in DebugCheckSum: {e.Message}", e);
            }
        }
        private static bool RunGeometryToolkit(InputOptions inputOptions, OutputOptions outputOptions, ref string inOutPipeString)
        {
            Logger logger = new Logger();
            // The toolkit logger is disposed even when the run throws.
            using (var toolkitLogger = new ToolkitLogger(logger))
            {
                bool success = false;
                try
                {
                    var toolkit = new Toolkit()
                    {
                        InOptions = inputOptions,
                        OutOptions = outputOptions
                    };
                    if (toolkitLogger.IsLogging)
                    {
                        // A log file is passed to the toolkit only while logging is active.
                        toolkit.LogFile = toolkitLogger.LogFile;
                    }
                    logger.Log(Logger.Level.DEBUG, string.Format("Running GeometryToolkit:{0}", toolkit.DllVersion));
                    inOutPipeString = toolkit.Run();
                    if (!String.IsNullOrWhiteSpace(inOutPipeString))
                    {
                        logger.Log(Logger.Level.DEBUG, inOutPipeString);
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    logger.Log(Logger.Level.ERROR, string.Format("Failed to invoke GeometryToolkit DLL: {0}\n{1}", ex.Message, ex.StackTrace));
                    // The original exception is not passed as the inner exception; only its
                    // message is kept.
                    throw new ToolkitException("Cannot run Toolkit." + ex.Message);
                }
                return success;
            }
        }
    }
}
