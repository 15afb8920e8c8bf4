using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Consumer options for STEP output.
    /// </summary>
    public class STEPConsumerOptions : FileConsumerOptions
    {
        public enum ProtocolEnum
        {
            AP203 = 203,
            AP214 = 214,
            AP242 = 242
        };

        public ProtocolEnum? Protocol { get; set; }
        public bool? FlattenAssembly { get; set; }
        public double? Tolerance { get; set; }

        public STEPConsumerOptions() : base(FormatType.STEP) { }

        /// <summary>
        /// Serialize options as a JSON object; unset options are left out.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            var options = base.ToJSON();
            if (Protocol != null)
            {
                // Written as the protocol number, e.g. 214.
                options["protocol"] = (int)Protocol;
            }
            if (FlattenAssembly != null)
            {
                options["flatten-assembly"] = FlattenAssembly;
            }
            if (Tolerance != null)
            {
                options["tolerance"] = Tolerance;
            }
            return options;
        }
    }
}
