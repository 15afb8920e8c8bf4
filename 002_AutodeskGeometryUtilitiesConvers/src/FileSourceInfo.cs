using Autodesk.GeometryUtilities.PrimitivesAPI;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Body and style information gathered from a file source specification.
    /// </summary>
    public class FileSourceInfo
    {
        /// <summary>
        /// The bodies found in the source file.
        /// </summary>
        public IEnumerable<BodyInfo> BodyInfo { get; } = new List<BodyInfo>();

        /// <summary>
        /// The body styles found in the source file. Only filled for STEP, IFC and OBJ sources.
        /// </summary>
        public IEnumerable<StyleInfo> StyleInfo { get; } = new List<StyleInfo>();

        /// <summary>
        /// The file source specification this information belongs to.
        /// </summary>
        public FileSourceSpec SourceSpec { get; }

        /// <summary>
        /// Both lists keep their empty defaults when the spec has no body list yet, so callers can
        /// always enumerate them.
        /// </summary>
        internal FileSourceInfo(FileSourceSpec fileSpec)
        {
            SourceSpec = fileSpec;
            if (fileSpec.SourceBodyInfoList != null)
            {
                BodyInfo = fileSpec.SourceBodyInfoList;
                // Styles are only taken for STEP, IFC and OBJ sources; for any other format
                // StyleInfo stays an empty list even when bodies exist.
                if (fileSpec.SourceFormat == DataFormat.STEP || fileSpec.SourceFormat == DataFormat.IFC || fileSpec.SourceFormat == DataFormat.OBJ)
                {
                    StyleInfo = ConversionAPI.BodyInfo.GetStylesInfoFromListOfBodyInfo(fileSpec.SourceBodyInfoList);
                }
            }
        }
    }
}
