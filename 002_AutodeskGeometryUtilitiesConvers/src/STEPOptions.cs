/*
 * Holds STEP settings, defaulting to protocol AP214, an unflattened assembly and a tolerance of
 * 0.001.
 */
namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class STEPOptions
    {
        public STEPOptions()
            { }

        public enum ProtocolEnum
        {
            /// <summary>
            /// Each member's numeric value equals its protocol number.
            /// </summary>
            AP203 = 203,
            AP214 = 214,
            AP242 = 242
        };

        public ProtocolEnum Protocol { get; set; } = ProtocolEnum.AP214;

        public bool FlattenAssembly { get; set; } = false;

        public double Tolerance { get; set; } = 0.001;
    }

}
