/*
 * Maps between FormatType values, their lowercase text and file names, and turns lists into JSON
 * arrays. ToDataFormat decides a format from a name: any http or https URL counts as DX, and
 * anything else is judged by its extension. ValidateSources uses ToDataFormat to make sure a batch
 * of sources shares one format. The Source overload of ToJArray writes only the fields that are
 * set.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Utility routines.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Static cast free text representaion.
        /// </summary>
        /// <param name="formatType"></param>
        /// <returns></returns>
        public static string ToStringRep(this Options.FormatType formatType)
        {
            // Every format has a fixed lowercase name; this is the text Options.ToJSON writes
            // under "type".
            switch (formatType)
            {
                case Options.FormatType.ATFX:
                    return "atfx";
                case Options.FormatType.DX:
                    return "dx";
                case Options.FormatType.DX_UPDATE:
                    return "dx_update";
                case Options.FormatType.GLTF:
                    return "gltf";
                case Options.FormatType.INVENTORFILE:
                    return "inventorfile";
                case Options.FormatType.IFC:
                    return "ifc";
                case Options.FormatType.MULTI:
                    return "multi";
                case Options.FormatType.OBJ:
                    return "obj";
                case Options.FormatType.SAT:
                    return "sat";
                case Options.FormatType.STEP:
                    // STEP is the one member whose text differs from its enum name: it is written
                    // as "stp", not "step".
                    return "stp"; // step spefic
                case Options.FormatType.SVF:
                    return "svf";
                case Options.FormatType.TTMESH:
                    return "ttmesh";
                case Options.FormatType.USD:
                    return "usd";
                case Options.FormatType.XML:
                    return "xml";
                // Unknown, and any value not listed, falls through to "unknown".
                case Options.FormatType.Unknown:
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Check if specified url is a valid http(s) endpoint?
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool IsUrl(string url)
        {
            // Requires an absolute URI with an http or https scheme. A Windows path such as
            // C:\a.xml parses as an absolute file URI, but its scheme is "file", so it returns
            // false.
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Convert to known data format types from filename extensions.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Options.FormatType ToDataFormat(string source)
        {
            // url is ambiguous because it could be any format being served
            // up by a web server. So limit it to design bundles only. Alter as
            // more specific requirements is known...
            if (IsUrl(source))
            {
                // Any http or https URL counts as DX whatever its extension, so a URL ending in
                // .xml is still DX, not XML.
                return Options.FormatType.DX;
            }

            // The extension is lowercased before comparison, so "PART.IPT" matches ".ipt". A name
            // with no extension gives "" and lands in the Unknown default.
            switch (Path.GetExtension(source).ToLower())
            {
                case ".atfxz":
                    return Options.FormatType.ATFX;
                case ".glb":
                case ".gltf":
                    return Options.FormatType.GLTF;
                case ".ifc":
                    return Options.FormatType.IFC;
                case ".iam":
                    return Options.FormatType.INVENTORFILE;
                case ".ipt":
                    return Options.FormatType.INVENTORFILE;
                // A .json file is treated as a multi-file design bundle.
                case ".json":
                    return Options.FormatType.MULTI;
                case ".obj":
                    return Options.FormatType.OBJ;
                case ".sab":
                case ".sat":
                case ".smt":
                case ".smb":
                    return Options.FormatType.SAT;
                case ".stp":
                case ".step":
                    return Options.FormatType.STEP;
                case ".svf":
                    return Options.FormatType.SVF;
                case ".ttmesh":
                    return Options.FormatType.TTMESH;
                case ".usd":
                case ".usda":
                case ".usdc":
                case ".usdz":
                    return Options.FormatType.USD;
                case ".xml":
                    return Options.FormatType.XML;
                default:
                    return Options.FormatType.Unknown;
            }
        }

        /// <summary>
        /// Validate a list of input sources for common format type.
        /// (avoid attempting to translte mix of different formats in one go)
        /// </summary>
        /// <param name="sources"></param>
        /// <returns></returns>
        /// <exception cref="Autodesk.DesignTranslator.ValidationException"></exception>
        public static Options.FormatType ValidateSources(List<string> sources)
        {
            // An empty list is rejected before sources[0] is read.
            if (sources.Count == 0)
            {
                throw new ValidationException("List of sources cannot be empty.");
            }

            // The first source sets the format that every other source must match.
            var type = ToDataFormat(sources[0]);
            if (type == Options.FormatType.Unknown)
            {
                throw new ValidationException("Cannot proceed with unknown format type.");
            }

            // single source design bundle
            if (type == Options.FormatType.DX && sources.Count > 1)
            {
                // A DX source is allowed only on its own, so a list with two URLs fails here
                // before the matching loop runs.
                throw new ValidationException("Translation of multuple DX sources is not supported.");
            }

            // Starts at index 1 because the first source is already classified. For example,
            // ["a.stp", "b.step"] passes as STEP, while ["a.stp", "b.obj"] fails at i = 1.
            for (var i = 1; i < sources.Count; i++)
            {
                if (ToDataFormat(sources[i]) != type)
                {
                    throw new ValidationException("All sources must be of the same format type.");
                }
            }

            // The returned format is known to be neither Unknown nor a multi-source DX.
            return type;
        }

        /// <summary>
        /// Copies the strings in list order into a JSON array.
        /// </summary>
        public static JArray ToJArray(this List<string> sources)
        {
            var jArray = new JArray();
            foreach (var source in sources)
            {
                jArray.Add(source);
            }
            return jArray;
        }

        /// <summary>
        /// Same as above for a float array, keeping element order.
        /// </summary>
        public static JArray ToJArray(this float[] values)
        {
            var jArray = new JArray();
            foreach (var value in values)
            {
                jArray.Add(value);
            }
            return jArray;
        }

        /// <summary>
        /// Turns each Source into a JSON object with only the fields that are set. The array keeps
        /// the list's order.
        /// </summary>
        public static JArray ToJArray(this List<Source> sources)
        {
            var jArray = new JArray();
            foreach (var source in sources)
            {
                // "name" is the only key written for every source, even when Name is null.
                var sobj = new JObject {
                    { "name", source.Name },
                };

                // Units is cast to int, so Meter goes out as 11. NULL leaves the key out.
                if (source.Units != UnitType.NULL)
                {
                    sobj["units"] = (int)source.Units;
                }

                // Only true is written; false leaves "override-source-units" absent.
                if (source.OverrideSourceUnits)
                {
                    sobj["override-source-units"] = source.OverrideSourceUnits;
                }

                // Null and empty strings both count as unset here and for the two style maps
                // below.
                if (!string.IsNullOrEmpty(source.Style))
                {
                    sobj["style"] = source.Style;
                }

                if (!string.IsNullOrEmpty(source.SubEntStylesMap))
                {
                    sobj["sub-entity-styles-map"] = source.SubEntStylesMap;
                }

                if (!string.IsNullOrEmpty(source.PolygonIndexStylesMap))
                {
                    sobj["polygon-index-styles-map"] = source.PolygonIndexStylesMap;
                }
                jArray.Add(sobj);
            }
            return jArray;
        }
    }
}
