/*
 * Holds SVF options: a float array of view data, null until set.
 */
namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class SVFOptions
    {
        public SVFOptions()
            { }


        public float[] ViewData { get; set; }
    }

}
