/*
 * A target spec whose results are a list of geometry objects; the internal constructor passes the
 * context's output directory to the base and starts with an empty list.
 */
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class MultiGeometryTargetSpec : TargetSpec
    {
        internal MultiGeometryTargetSpec(ConversionSpec conversion, FullContext context) : base(conversion, context.OutputDirectory)
        {
            GeometryDataList = new List<Geometry>();
        }

        public IList<Geometry> GeometryDataList { get; internal set; }
    }
}
