using Newtonsoft.Json.Linq;
using Autodesk.NativeInterop;
using System;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Output options for writing the input bodies to one SAT-family file.
    /// </summary>
    public class SATOutputOptions : OutputOptions
    {
        public SATOutputOptions()
        {
            this.Type = FormatType.SAT;
        }

        /// <summary>
        /// Full path of the file to write. Required.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Whether the file is written in the text variant of the format.
        /// </summary>
        public bool IsText { get; set; }

        public override JObject ToJSON()
        {
            var jObj = base.ToJSON();
            if (String.IsNullOrWhiteSpace(this.FilePath))
            {
                throw new JSONSerializeException("File path is required in output options.");
            }
            jObj["file-path"] = this.FilePath;
            jObj["is-text"] = this.IsText;
            return jObj;
        }

        public override void Validate()
        {
            if (String.IsNullOrWhiteSpace(this.FilePath))
            {
                throw new ValidationException("SATOutputOptions: property \"FilePath\" is required.");
            }
        }
    }
}
