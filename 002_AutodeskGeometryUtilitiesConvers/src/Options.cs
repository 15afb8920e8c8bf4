/*
 * Groups the conversion options, with one options object per format. Each object is created along
 * with the Options instance and exposed read-only, so callers change its settings instead of
 * replacing it.
 */
using Autodesk.GeometryUtilities.ConversionAPI;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    public class Options
    {
        public IFCOptions IFC { get; } = new IFCOptions();
        public TTMESHOptions TTMESH { get; } = new TTMESHOptions();
        public SMBOptions SMB { get; } = new SMBOptions();
        public STEPOptions STEP { get; } = new STEPOptions();
        public SVFOptions SVF { get; } = new SVFOptions();
        public MULTISOURCEOptions MULTISOURCE { get; } = new MULTISOURCEOptions();
        public ExchangeOptions Exchange { get; } = new ExchangeOptions();
    }
}
