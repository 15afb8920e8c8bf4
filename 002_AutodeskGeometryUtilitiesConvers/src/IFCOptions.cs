namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Output options to use specifically when the outputFormat is IFC
    /// These options only apply to IFC output; ignored for other formats
    /// </summary>
    public class IFCOptions
    {
        /// <summary>
        /// Selects how IFC output geometry is converted; the default, 0, is NoConversion.
        /// </summary>
        public enum GeometryConversionEnum
        {
            NoConversion = 0,
            AllToMesh,
            AllToFacetedBRep,
        }

        public bool WantOpeningsInHierarchy { get; set; }

        public bool UseRevitToIFCParameterMapping { get; set; }

        public GeometryConversionEnum GeometryConversion { get; set; }
    }
}
