using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Conversion target specification for geometry output defining the output mesh and/or BRep
    /// resulting from the conversion.
    /// </summary>
    public class GeometryTargetSpec : TargetSpec
    {
        /// <summary>
        /// Geometry data container resulting from a conversion.
        /// </summary>
        public Geometry GeometryData { get; internal set; }

        /// <summary>
        /// Nothing is set here; GeometryData is filled after the conversion runs.
        /// </summary>
        internal GeometryTargetSpec(ConversionSpec conversion, FullContext context) : base(conversion, context.OutputDirectory)
        {
        }
    }
}
