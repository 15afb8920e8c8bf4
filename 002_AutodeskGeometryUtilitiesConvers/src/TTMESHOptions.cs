/*
 * Holds one mesh option, whether color is added, true by default.
 */
namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class TTMESHOptions
    {
        public TTMESHOptions()
            { }


        public bool AddColorToTritonMesh { get; set; } = true;
    }
}
