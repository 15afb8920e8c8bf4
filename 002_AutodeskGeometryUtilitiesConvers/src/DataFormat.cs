using System;
using System.IO;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Formats a conversion reads or writes. The pascal-cased names stand for the same values as
    /// the upper-cased ones.
    /// </summary>
    public enum DataFormat
    {
        Undefined = 0,
        Unknown,
        /// <summary>
        /// Not applicable: the source has no format of its own.
        /// </summary>
        NA,
        STEP,
        IFC,
        OBJ,
        SVF,
        SMB,
        TTMESH,
        /// <summary>
        /// Multi-source specification (JSON).
        /// </summary>
        MULTI,
        /// <summary>
        /// In-memory MeshAPI.Mesh.
        /// </summary>
        Mesh,
        /// <summary>
        /// In-memory BRepAPI.Body.
        /// </summary>
        BRep,
        MeshBin,
        FBX,

        Step = STEP,
        Ifc = IFC,
        Obj = OBJ,
        Svf = SVF,
        Smb = SMB,
        Ttmesh = TTMESH,
    }

    /// <summary>
    /// Suffixes of the formats and the conversions GeometryConverter has a route for.
    /// </summary>
    public static class DataFormatExtensions
    {
        /// <summary>
        /// The file suffix (with its dot) of a file format; empty for in-memory and unknown formats.
        /// </summary>
        public static string FileSuffixFromFormat(this DataFormat format)
        {
            switch (format)
            {
                case DataFormat.STEP: return ".stp";
                case DataFormat.IFC: return ".ifc";
                case DataFormat.OBJ: return ".obj";
                case DataFormat.SVF: return ".svf";
                case DataFormat.SMB: return ".smb";
                case DataFormat.TTMESH: return ".ttmesh";
                case DataFormat.MULTI: return ".json";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The format of a file, from its extension (any case); Unknown when not recognised.
        /// </summary>
        public static DataFormat FormatFromFile(this string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return DataFormat.Unknown;

            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".stp":
                case ".step": return DataFormat.STEP;
                case ".ifc": return DataFormat.IFC;
                case ".obj": return DataFormat.OBJ;
                case ".svf": return DataFormat.SVF;
                case ".smb": return DataFormat.SMB;
                case ".ttmesh": return DataFormat.TTMESH;
                case ".json": return DataFormat.MULTI;
                default: return DataFormat.Unknown;
            }
        }

        /// <summary>
        /// The target a source is converted to when only its file info (bodies, styles, units) is
        /// wanted: the translator's BRep output for STEP and IFC, its mesh output for the others.
        /// </summary>
        public static DataFormat InferTargetFormat(this DataFormat sourceFormat)
        {
            switch (sourceFormat)
            {
                case DataFormat.STEP:
                case DataFormat.IFC:
                    return DataFormat.SMB;
                case DataFormat.OBJ:
                case DataFormat.SMB:
                case DataFormat.TTMESH:
                    return DataFormat.TTMESH;
                default:
                    return DataFormat.Unknown;
            }
        }

        /// <summary>
        /// Whether GeometryConverter has a route from this source format to the target: an
        /// in-memory Mesh or BRep to any file the translator writes (TTMESH and SMB directly, the
        /// others through them); a file or multi-source to any file the translator writes, or to
        /// an in-memory Mesh or BRep (through TTMESH or SMB).
        /// </summary>
        public static bool SupportsConversionTo(this DataFormat sourceFormat, DataFormat targetFormat)
        {
            bool fileTarget = targetFormat == DataFormat.STEP || targetFormat == DataFormat.IFC ||
                targetFormat == DataFormat.OBJ || targetFormat == DataFormat.SVF ||
                targetFormat == DataFormat.SMB || targetFormat == DataFormat.TTMESH;
            bool geometryTarget = targetFormat == DataFormat.Mesh || targetFormat == DataFormat.BRep;

            switch (sourceFormat)
            {
                case DataFormat.Mesh:
                case DataFormat.BRep:
                    return fileTarget;
                case DataFormat.STEP:
                case DataFormat.IFC:
                case DataFormat.OBJ:
                case DataFormat.SMB:
                case DataFormat.TTMESH:
                case DataFormat.MULTI:
                    return fileTarget || geometryTarget;
                default:
                    return false;
            }
        }
    }
}
