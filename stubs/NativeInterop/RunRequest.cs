// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.NativeInterop.Options
{
    /// <summary>
    /// The engine's reading of the request JSON that Toolkit.Run sends:
    /// {"input": {"type", "sources": [{"name", "output-file-name"}], ...}, "output": {"type", ...},
    /// "log-file"}.
    /// </summary>
    internal sealed class RunRequest
    {
        public JObject Input { get; private set; }
        public JObject Output { get; private set; }
        public string InputType { get; private set; }
        public string OutputType { get; private set; }
        public List<JObject> Sources { get; private set; }
        public string LogFile { get; private set; }

        public static RunRequest Parse(string optionsJson)
        {
            var request = JObject.Parse(optionsJson);
            var input = (JObject)request["input"];
            var output = (JObject)request["output"];
            return new RunRequest
            {
                Input = input,
                Output = output,
                InputType = (string)input["type"],
                OutputType = (string)output["type"],
                Sources = (input["sources"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>(),
                LogFile = (string)request["log-file"]
            };
        }

        /// <summary>
        /// Sources are buffers for the in-memory formats, and for any input marked "is-buffer".
        /// </summary>
        public bool SourcesAreBuffers =>
            InputType == "meshapi" || InputType == "meshapi15" || InputType == "brepapi" || (bool?)Input["is-buffer"] == true;
    }
}
