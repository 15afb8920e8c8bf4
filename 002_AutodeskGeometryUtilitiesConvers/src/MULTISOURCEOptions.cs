/*
 * Holds the originating-system string among the multi-source conversion options.
 */
namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class MULTISOURCEOptions
    {
        public string? OriginatingSystem { get; set; }
    }
}
