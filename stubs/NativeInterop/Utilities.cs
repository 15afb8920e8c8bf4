// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using FormatType = Autodesk.GeometryToolkit.Options.FormatType;

namespace Autodesk.NativeInterop
{
    /// <summary>
    /// Helpers the option classes use to write sources and to tell formats from file names.
    /// </summary>
    public static class Utilities
    {
        public static JArray ToJArray(this List<Source> sources)
        {
            var jArray = new JArray();
            foreach (var source in sources)
            {
                var sobj = new JObject { { "name", source.Name } };
                if (!string.IsNullOrEmpty(source.OutputFileName))
                {
                    sobj["output-file-name"] = source.OutputFileName;
                }
                jArray.Add(sobj);
            }
            return jArray;
        }

        /// <summary>
        /// Data format from a file name extension, ignoring case; Unknown when none matches.
        /// </summary>
        public static FormatType ToDataFormat(string source)
        {
            switch (Path.GetExtension(source).ToLowerInvariant())
            {
                case ".ttmesh":
                    return FormatType.TTMESH;
                default:
                    return FormatType.Unknown;
            }
        }
    }
}
