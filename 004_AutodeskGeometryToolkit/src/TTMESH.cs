using Autodesk.NativeInterop;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.GeometryToolkit
{
    public class TTMESHInputOptions : InputOptions
    {
        /// <summary>
        /// The list starts out empty, not null, but the second constructor or the setter can still
        /// make it null. Both ToJSON and Validate reject that case.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();

        public TTMESHInputOptions() : base()
        {
            Type = FormatType.TTMESH;
        }

        public TTMESHInputOptions(List<Source> sources) : base()
        {
            Type = FormatType.TTMESH;
            Sources = sources;
        }

        /// <summary>
        /// When this is true, each Source Name is treated as a key into the toolkit's in-memory
        /// buffers, not as a path. The file checks are skipped.
        /// </summary>
        public bool IsBuffer { get; set; }

        public override JObject ToJSON()
        {
            // The base fields are serialized first. Sources is checked only after that, so a
            // missing source always throws JSONSerializeException, whatever the base state.
            var optionsObj = base.ToJSON();
            if (Sources == null || Sources.Count == 0)
            {
                throw new JSONSerializeException("Options must contain at least one source.");
            }
            optionsObj["sources"] = Utilities.ToJArray(Sources);
            if (IsBuffer)
            {
                // This key is written only when the flag is true.
                optionsObj["is-buffer"] = true;
            }
            return optionsObj;
        }

        public override void Validate()
        {
            if (Sources == null || Sources.Count == 0)
            {
                throw new ValidationException(
                    "TTMESHInputOptions: property \"Sources\" is required.");
            }

            if (IsBuffer)
            {
                foreach (var input in Sources)
                {
                    if (string.IsNullOrWhiteSpace(input.Name))
                    {
                        throw new ValidationException(
                            "TTMESHInputOptions: buffer source name cannot be null or empty.");
                    }
                }
                // Buffer mode stops here, so buffer sources are never checked as files or by
                // extension.
                return;
            }
            foreach (var input in Sources)
            {
                if (!File.Exists(input.Name))
                {
                    throw new ValidationException(
                        $"TTMESHInputOptions: cannot find file \"{input.Name}\"");
                }
                // Besides existing on disk, the file must be recognized as TTMESH from its name.
                if (Utilities.ToDataFormat(input.Name) != FormatType.TTMESH)
                {
                    throw new ValidationException(
                        $"TTMESHInputOptions: file \"{input.Name}\" does not appear to be an TTMESH file.");
                }
            }
        }
    }

    /// <summary>
    /// Run options specific for TTMESH.
    /// </summary>
    public class TTMESHOutputOptions : OutputOptions
    {
        public TTMESHOutputOptions() : base()
        {
            Type = FormatType.TTMESH;
        }

        /// <summary>
        /// Keep face segments for path tube "connector" mesh of primitives by having mesh added as a face consisting of
        /// a single segmented mesh component, this way we will also be able to provide the connector primitive id.
        /// Optional. Default is not set which means we will not keep the mesh segments.
        /// </summary>
        public bool? KeepFaceSegments { get; set; }

        /// <summary>
        /// Want colors (only option) to be populated for polygon. This can reduce
        /// overall export time and poly data file size. It means that polygon body colors
        /// aren't set, face colors, if present, will be the same as the setting from
        /// the meshing parameters.
        /// </summary>
        public bool? WantColorsForPolygons { get; set; }
        /// <summary>
        /// Output folder. Required.
        /// </summary>
        public string OutputFolder { get; set; }

        /// <summary>
        /// Output file name. Optional.
        /// </summary>
        public string FileName { get; set; }

        public override JObject ToJSON()
        {
            var optionsObj = base.ToJSON();
            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                throw new JSONSerializeException("Output folder is required in output options.");
            }
            optionsObj["output-folder"] = OutputFolder;

            if (!string.IsNullOrWhiteSpace(FileName))
            {
                optionsObj["file-name"] = FileName;
            }

            if (KeepFaceSegments != null)
            {
                // The nullable flag is written only when set, so the native default applies if the
                // caller leaves it null. An explicit false is still sent.
                optionsObj["keep-face-segments"] = KeepFaceSegments;
            }

            if (WantColorsForPolygons != null)
            {
                // The JSON key is the singular "want-colors-for-polygon" and does not follow the
                // property name. Its spelling has to stay as it is here.
                optionsObj["want-colors-for-polygon"] = WantColorsForPolygons;
            }

            return optionsObj;
        }

        public override void Validate()
        {
            // Only OutputFolder is checked here. It is also rechecked in ToJSON, because ToJSON
            // can run without Validate.
            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                throw new ValidationException(
                    "TTMESHOutputOptions: property \"OutputFolder\" is required.");
            }
        }
    }
}
