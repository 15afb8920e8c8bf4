using System.Collections.Generic;
using FDX.Proto;
using Google.Protobuf.Collections;

namespace Autodesk.GeometryUtilities.SDK
{
    /// <summary>
    /// One asset given to the <see cref="Client"/>: its source (a file at Path, or a mesh in
    /// Geometry) and, once the client has run, the outcome of its translation.
    /// </summary>
    public class AssetInfo
    {
        public string Id { get; set; }
        public string Path { get; set; }
        public string DisplayAngleUnits { get; set; }
        public string DisplayLengthUnits { get; set; }
        /// <summary>Name of a ConversionAPI UnitType; others leave the units to the conversion.</summary>
        public string LengthUnits { get; set; }
        public MapField<ulong, ulong> PolygonStyleIndex { get; set; }
        public SubEntitySyles SubEntStyles { get; set; }
        public List<PrimitivesAPI.StyleInfo> Styles { get; set; }
        /// <summary>
        /// The source mesh; for InternalToGeometries, a mesh to fill from the file at Path.
        /// </summary>
        public PrimitivesAPI.Geometry Geometry { get; set; }

        public bool IsSuccessfullyTranslated { get; set; }
        public string OutputPath { get; set; }
        public string TranslationErrorMessage { get; set; }
        public List<BodyInfo> BodyInfoList { get; set; }
        public List<BodyInfo> BodyInfoListFromTarget { get; set; }
    }
}
